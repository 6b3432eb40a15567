/*
 * Runs the start screen's notice and login flow. On Start with no popup list, or when the exit
 * button is pressed, it checks the Facebook login. A logged-in user's info is loaded, gender and
 * age range are requested, and the scene changes to the tutorial or the game. Otherwise the
 * Facebook and guest buttons appear. OnNotice downloads the image of each notice whose PlayerPrefs
 * flag is not set into a single RawImage, and the Graph API answers are saved to PlayerPrefs as
 * age and gender strings.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UniRx;
using Facebook.Unity;
using System.Collections.Generic;
using System;

public class UINotice : MonoBehaviour
{
    public Button _todayCheckOffBtn;
    public Button _exitBtn;
    public Button _btnFacebook;
    public Button _btnGuest;
    public RawImage _rawImage;
    public GameObject _todayCheckOn;
    public bool _todayCheck;
    public UILauncher _uiLauncher; 
    private string _url;
    private string _webUrl;
    private int _count;

    public void Awake()
    {
    }

    /// <summary>
    /// With no popup list loaded, the login check starts at once.
    /// </summary>
    public void Start()
    {
        if (LocalData._popupInfo._popupDataList == null)
        {
            FacebookLogin(OnFacebook);
        }
    }

    private IEnumerator GetImage()
    {
        // Starting a coroutine by name runs it up to its first yield immediately, so this request
        // is built from _url before a later GetNoticeImage call overwrites that field.
        WWW www = new WWW(_url);

        UIIndigator.ShowIndigator();

        yield return www;

        UIIndigator.HideIndigator();

        // These lines run after every download, whether it failed or not, and hide the check mark
        // that GetNoticeImage may have shown.
        _todayCheckOn.SetActive(false);
        _uiLauncher._today = false;

        if (null == www.error)
        {
            _rawImage.texture = www.texture;
        }
        else
        {
            Debug.Log(www.error);
        }
        www.Dispose();
    }

    public void OnNotice()
    {
        //notice off condition check
        if (LocalData._popupInfo._popupDataList == null)
            return;

        if (LocalData._popupInfo._popupDataList != null)
        {
            for (int i = 0; i < LocalData._popupInfo._popupDataList.Count; i++)
            {
                // GetInt returns 0 for a missing key, so a notice is shown unless its "Notice"
                // plus index key holds a nonzero value; _count counts the downloads started.
                if (PlayerPrefs.GetInt("Notice" + i.ToString()) == 0)
                {
                    GetNoticeImage(i);

                    _count++;
                }
            }
        }
    }

    /// <summary>
    /// noticeNumber must be a valid index into the popup list. A notice that lacks either link is
    /// skipped, and each call starts its own download into the same RawImage.
    /// </summary>
    public void GetNoticeImage(int noticeNumber)
    {
        //if image link, link doesn"t exist
        if (LocalData._popupInfo._popupDataList[noticeNumber]._imageLink == null) return;
        if (LocalData._popupInfo._popupDataList[noticeNumber]._webLink == null) return;

        _url = LocalData._popupInfo._popupDataList[noticeNumber]._imageLink;
        _webUrl = LocalData._popupInfo._popupDataList[noticeNumber]._webLink;

        if (_todayCheck)
        {
            _todayCheckOn.SetActive(true);
        }
        else
        {
            _todayCheckOn.SetActive(false);
        }

        StartCoroutine("GetImage");
    }

    public void OnTodayCheckBtn()
    {
    }

    public void OnTodayCheck(bool check)
    {
        if (check)
        {
            _todayCheck = true;
        }
        else
        {
            _todayCheck = false;
        }
    }

    public void OnExitBtn()
    {
        FacebookLogin(OnFacebook);
    }

    /// <summary>
    /// Opens the web link stored by the most recent GetNoticeImage call.
    /// </summary>
    public void OnImageBtn()
    {
        Application.OpenURL(_webUrl);
    }

    private void FacebookLogin(System.Action<IResult> callback)
    {
        // For a user who is already logged in, the gender and age requests are sent once LocalData
        // has the user info, and the scene changes without waiting for their answers.
        if (FB.IsLoggedIn)
        {
            LocalData.SetUserInfo(() =>
            {
                FB.API("/me?fields=gender", HttpMethod.GET, GetUserGender);
                FB.API("/me?fields=age_range", HttpMethod.GET, GetUserAge);
                LocalData.SetAdditionalInfo(null);
                Next();
            }
            );
        }
        else
        {
            // When the user is not logged in, the two login choice buttons are shown instead.
            _btnFacebook.gameObject.SetActive(true);
            _btnGuest.gameObject.SetActive(true);
        }
    }

    private void Next()
    {
        // A missing "@tutorial" key reads as 0, so the tutorial scene comes first until UITutorial
        // stores 1.
        bool isFirst = PlayerPrefs.GetInt("@tutorial", 0) == 0;

        if (isFirst)
        {
            SoltaVio.SceneMgr.ChangeScene("tutorial");
        }
        else
        {
            SoltaVio.SceneMgr.ChangeScene("game");
        }
    }

    /// <summary>
    /// A non-null result re-enables and shows both login buttons. Only a null result loads the user
    /// info, logs the Facebook login event and moves on to the next scene.
    /// </summary>
    private void OnFacebook(IResult result)
    {
        if (null != result)
        {
            _btnFacebook.enabled = true;
            _btnGuest.enabled = true;
            _btnFacebook.gameObject.SetActive(true);
            _btnGuest.gameObject.SetActive(true);
        }
        else
        {
            LocalData.SetUserInfo(() =>
            {
                if (CGoogleMgr._instance != null)
                    CGoogleMgr._instance._googleAnalystics.LogEvent("Start", "Login", "Facebook", 1);

                Next();
            });

            // Gender and age are requested only when the Facebook manager exists, the user is
            // logged in and the user ID is not empty.
            if (CFacebookMgr.instance != null)
            {
                if (FB.IsLoggedIn)
                {
                    string id = CFacebookMgr.UserID;

                    if (string.IsNullOrEmpty(id) == false)
                    {
                        FB.API("/me?fields=gender", HttpMethod.GET, GetUserGender);
                        FB.API("/me?fields=age_range", HttpMethod.GET, GetUserAge);
                        LocalData.SetAdditionalInfo(null);
                    }

                }
            }
        }
    }

    private void GetUserAge(IResult result)
    {
        string age;

        IDictionary<string, object> responseGroup = result.ResultDictionary;

        Debug.Log(result.RawResult);

        // Returns without saving when the answer has no age_range entry, which leaves any earlier
        // "@Age" value in place.
        if (responseGroup == null || !responseGroup.ContainsKey("age_range")) return;
        var ageRange = responseGroup["age_range"] as Dictionary<string, object>;

        foreach (KeyValuePair<string, object> vPair in ageRange)
        {
            Debug.Log(vPair.Key + " : " + vPair.Value);
        }

        string max = string.Empty;
        string min = string.Empty;

        if (ageRange.ContainsKey("max"))
        {
            max = Facebook.Unity.Utilities.ToStringNullOk(ageRange["max"]);
        }

        if (ageRange.ContainsKey("min"))
        {
            min = Facebook.Unity.Utilities.ToStringNullOk(ageRange["min"]);
        }

        Debug.Log("Max : " + max);
        Debug.Log("Min : " + min);

        // Example: min 18 and max 20 give "18 - 20"; only min 21 gives "Over 21"; only max 17
        // gives "Under 17"; neither gives "Unknown".
        if (max == string.Empty && min != string.Empty)
        {
            age = "Over " + min;
        }
        else if (max != string.Empty && min != string.Empty)
        {
            age = min + " - " + max;
        }
        else if (max != string.Empty && min == string.Empty)
        {
            age = "Under " + max;
        }
        else
        {
            age = "Unknown";
        }

        Debug.Log(age);

        PlayerPrefs.SetString("@Age", age);
    }

    private void GetUserGender(IResult result)
    {
        IDictionary<string, object> dictionary = result.ResultDictionary;
        if (dictionary == null || !dictionary.ContainsKey("gender")) return;
        // Stores the gender text as returned; a missing key leaves the previous "@Gender" value.
        string gender = dictionary["gender"].ToString();

        PlayerPrefs.SetString("@Gender", gender);
    }
}
