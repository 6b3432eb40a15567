/*
 * Runs the launcher scene: it requests the terms and popup lists, starts the Facebook SDK, and
 * after the first touch shows the Facebook and guest login buttons. On a first run the agreement
 * page appears. After agreement, or on later runs, notices are shown one at a time, skipping any
 * the player hid for today. When the notice sequence ends, FacebookLogin continues an existing
 * session or leaves the buttons up. The guest and Facebook login paths call SetUserInfo and then
 * Next, which picks the tutorial or the game scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using SoltaVio;
using System;
using System.Runtime.CompilerServices;
using Facebook.Unity;

[Scene("launcher")]
public class UILauncher : SceneWithMonoBehaviour<UILauncher>
{
    public Button _todayCheckOffBtn;
    public Button _btnFacebook;
    public Button _btnGuest;
    public Button _btnTouchStart;
    public GameObject _agreementPage;
    public GameObject _notice;
    public GameObject _todayCheckOn;
    public bool _today;
    /// <summary>
    /// Index of the notice on screen; it only grows, through the back button and OnNoticePopup's
    /// skipping.
    /// </summary>
    int _noticeIndex;

    void Awake()
    {
        _today = false;
        _noticeIndex = 0;
        LocalData.GetTermsList();
        LocalData.GetPopupList();   
    }

    void Start()
    {
        _btnFacebook.gameObject.SetActive(false);
        _btnGuest.gameObject.SetActive(false);
        _agreementPage.SetActive(false);
        _notice.SetActive(false);

        // FB.Init on first use; when the SDK is already initialized, ActivateApp is called
        // instead.
        if (!FB.IsInitialized)
        {
            FB.Init();
        }
        else
        {
            FB.ActivateApp();
        }
    }

    void StartGPSPlugin()
    {
        // Talks to Android Java classes through AndroidJavaClass: ClearGPSArea with 1, then four
        // SetGPSArea points of type T_AREA_SUDDEN at indices 0 to 3, then StartGPSActivity.
        // AndroidJavaClass works only on an Android device.
        AndroidJavaClass GPSInit = new AndroidJavaClass("soltavio.com.gpslib.GPSService");

        GPSInit.CallStatic("ClearGPSArea", 1);

        GPSInit.CallStatic("SetGPSArea", (int)eAreaType.T_AREA_SUDDEN, 0, 37.517822f, 126.90469f);
        GPSInit.CallStatic("SetGPSArea", (int)eAreaType.T_AREA_SUDDEN, 1, 37.517845f, 126.90389f);
        GPSInit.CallStatic("SetGPSArea", (int)eAreaType.T_AREA_SUDDEN, 2, 37.517536f, 126.90196f);
        GPSInit.CallStatic("SetGPSArea", (int)eAreaType.T_AREA_SUDDEN, 3, 37.516094f, 126.90254f);

        AndroidJavaClass GPSAPI = new AndroidJavaClass("soltavio.com.gpslib.GPSActivity");
        GPSAPI.CallStatic("StartGPSActivity");
    }


    public void OnTouchStart()
    {
        if (CGoogleMgr._instance != null)
        {
            CGoogleMgr._instance._googleAnalystics.LogScreen("LoginScreen");
        }

        _btnTouchStart.gameObject.SetActive(false);
        _btnFacebook.gameObject.SetActive(true);
        _btnGuest.gameObject.SetActive(true);

        // GetInt returns 0 for a missing key, so the first run shows the agreement page and the
        // notices wait for OnAgreementBtn.
        if( PlayerPrefs.GetInt("@Permission") == 0)
        {
            OnPermission();            
        }
        else if(CheckNotice())
        {
            // Called with isBtn = false, so the notice search starts at notice 0.
            OnNoticeBackBtn(false);
        }  

    }

    public bool CheckNotice()
    {
        if( LocalData._popupInfo._popupDataList == null || LocalData._popupInfo._popupDataList.Count <= 0)
        {
            return false;
        }

        return true;
    }
    public bool CheckPermissionInfo()
    {
        if( LocalData._termsInfo._termsDataList == null)
        {
            return false;
        }

        return true;
    }

    public void OnNoticeBackBtn(bool isBtn= true)
    {
        // Only a real button press records the today choice on UINotice and steps past the current
        // notice. Then OnNoticePopup finds the next notice to show. When none is left, the notice
        // closes and FacebookLogin decides how to go on.
        if( isBtn)
        {
            if (_today)
            {

                _notice.GetComponent<UINotice>()._todayCheck = true;
            }
            else
            {
                _notice.GetComponent<UINotice>()._todayCheck = false;
            }

            _noticeIndex++;
        }
        if (!OnNoticePopup())
        {
            _notice.SetActive(false);

            FacebookLogin(OnFacebook);
            return;
        }
        _notice.SetActive(true);
        _notice.GetComponent<UINotice>().GetNoticeImage(_noticeIndex);
        MonoSingleton<CSoundEffectMgr>.instance.PlayEffectSound(eEffectSound.IDLEUI);
    }

    public void OnNoticeTodayCheckBtn()
    {
        _today = true;
        // The date goes under the current index, e.g. "Notice2", so OnNoticePopup skips notice 2
        // until DateTime.Today changes.
        PlayerPrefs.SetString("Notice" + _noticeIndex, DateTime.Today.ToString());
        OnNoticeBackBtn();
    }

    public void OnFBLogin()
    {
        CFacebookMgr.instance.Login(OnFacebook);
        Debug.Log("OnFBLogin");
        // Only the Button component is disabled, so it cannot be pressed again until OnFacebook
        // gets a non-null result.
        _btnFacebook.enabled = false;
    }

    public bool OnNoticePopup()
    {
        string openTime;

        // Returns true with _noticeIndex on the first notice that has no saved date or a date
        // other than today, and false at the end. Example: with notice 0 hidden today and notice 1
        // never hidden, it returns true with _noticeIndex 1.
        int count = LocalData._popupInfo._popupDataList.Count;
        if(_noticeIndex >= count)
        {
            return false;
        }

        // i and _noticeIndex advance together, so the index left behind is the notice to show, or
        // the count when all are skipped.
        for(int i = _noticeIndex; i < count; _noticeIndex++,i++)
        {

            openTime = PlayerPrefs.GetString("Notice" + _noticeIndex);
            if (!string.IsNullOrEmpty(openTime))
            {
                if (openTime != DateTime.Today.ToString())
                {
                    return true;
                }
            }
            else
                return true;
        }
    
        return false;
    }

    public void OnAgreementBtn()
    {
        PlayerPrefs.SetInt("@Permission", 1);
        _agreementPage.SetActive(false);
        if (CheckNotice())
        {
            OnNoticeBackBtn(false);
        }
    }

    public void OnBtnGuest()
    {
        string str = "게스트 로그인 시 어플 삭제, 기기 변경 등의 이유로 데이터가 보존되지 않을 수 있습니다. 계속 하시겠습니까?";
        // Only the OK handler proceeds: SetUserInfo runs and its callback moves on through Next;
        // the cancel handler does nothing else.
        UIPopup.Push("Notice", str, UIPopup.TYPE.OK | UIPopup.TYPE.CANCEL, "예",
           () =>
           {
               LocalData.SetUserInfo( ()=>
                {
                    Next();
                });

               if (CGoogleMgr._instance != null)
               {
                   CGoogleMgr._instance._googleAnalystics.LogEvent("Start", "Login", "Guest",0);
               }
               return true;
           }
       , "아니오",
           () =>
           {
               
               return true;
           });
    }
    /// <summary>
    /// 페이스북 로그인 핸들러
    /// </summary>	
    private void OnFacebook(IResult result)
    {
        // A non-null result puts both login buttons back up for another try. A null result leads
        // to SetUserInfo, whose callback calls Next and, when a session with a user ID exists,
        // requests gender and age range.
        if(result != null)
        {
            _btnFacebook.enabled  = true;
            _btnGuest.enabled     = true;
            _btnFacebook.gameObject.SetActive(true);
            _btnGuest.gameObject.SetActive(true);
        }
        else
        {
            LocalData.SetUserInfo( () =>
            {
                Next();

                if (CFacebookMgr.instance != null &&
                     FB.IsLoggedIn)
                {
                    string userID = CFacebookMgr.UserID;
                
                    if (!string.IsNullOrEmpty(userID))
                    {

                        FB.API("/me?fields=gender", Facebook.Unity.HttpMethod.GET, GetUserGender);
                        FB.API("/me?fields=age_range", Facebook.Unity.HttpMethod.GET, GetUserAge);
                        LocalData.SetAdditionalInfo(null);
                    }
                }
            });
            if (CGoogleMgr._instance != null)
            {
                CGoogleMgr._instance._googleAnalystics.LogEvent("Start", "Login", "Facebook",1);
            }
        }

    }

    void OnPermission()
    {

        bool needsAgreement = PlayerPrefs.GetInt("@Permission", 0) == 0;
        if (needsAgreement)
        {
            _agreementPage.SetActive(true);
            Debug.Log(_agreementPage.activeSelf.ToString());
            if (_agreementPage.activeSelf == false) Debug.Log(_agreementPage.activeSelf.ToString()+"After");
        }
    }

    void FacebookLogin(System.Action<IResult> callback)
    {
        // With a live session, the user is registered, the next scene chosen, and gender and age
        // range requested; without one, the login buttons stay up for the player.
        if (FB.IsLoggedIn)
        {
            LocalData.SetUserInfo(()=> {
                if (CGoogleMgr._instance != null)
                {
                    CGoogleMgr._instance._googleAnalystics.LogEvent("Start", "Login", "Facebook",1);
                }
                Next();
                FB.API("/me?fields=gender", Facebook.Unity.HttpMethod.GET, GetUserGender);
                FB.API("/me?fields=age_range", Facebook.Unity.HttpMethod.GET, GetUserAge);
                LocalData.SetAdditionalInfo(null);

            });
        }
        else
        {
            _btnFacebook.gameObject.SetActive(true);
            _btnGuest.gameObject.SetActive(true);

        }
    }

    void Next()
    {
        // A missing or 0 "@tutorial" flag sends the player to the tutorial, otherwise to the game.
        bool isFirst = PlayerPrefs.GetInt("@tutorial", 0) == 0;
        if( isFirst)
        {
            SceneMgr.ChangeScene("tutorial");
        }
        else
        {
            SceneMgr.ChangeScene("game");
        }
    }

    void GetUserAge(IResult result)
    {
        // Same label rules as the info scene's GetUserAge: min 18 alone gives "Over 18", both give
        // "min - max", max alone gives "Under max", none gives "Unknown".
        IDictionary<string, object> responseGroup = result.ResultDictionary;

        if (responseGroup == null || !responseGroup.ContainsKey("age_range")) return;
        Dictionary<string, object> ageRange = responseGroup["age_range"] as Dictionary<string, object>;

        foreach (KeyValuePair<string, object> entry in ageRange)
        {
            Debug.Log(entry.Key + " : " + entry.Value);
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

        string age;
        if( max == string.Empty && min != string.Empty)
        {
            age = "Over " + min;
        }
        else if( max != string.Empty && min != string.Empty)
        {
            age = min +" - " +max;
        }
        else if( max != string.Empty && min == string.Empty)
        {
            age = "Under " + max;
        }
        else
        {
            age = "Unknown";
        }
        PlayerPrefs.SetString("@Age", age);
    }

    void GetUserGender(IResult result)
    {
        IDictionary<string, object> responseGroup = result.ResultDictionary;
        if (responseGroup == null || !responseGroup.ContainsKey("gender")) return;
        string gender = responseGroup["gender"].ToString();
        PlayerPrefs.SetString("@Gender", gender);
    }
}
