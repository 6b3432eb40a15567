/*
 * Runs the "info" scene: a coupon list, a detail page for one coupon, and the Facebook login state
 * with the profile picture. Awake hides the list. OnEnable either fetches coupons and calls
 * RefreshCoupon when they arrive, or shows the coupon passed in UserData straight away.
 * RefreshCoupon hands GetItemCount and UpdateItem to the list view, which calls them to build
 * rows. Each row's click opens the detail page through OnBtnCoupon. Graph requests fill the
 * picture and, after login, store gender and age range in PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using SoltaVio;
using Facebook.Unity;

[Scene("info")]
public class UIInfo : SceneWithMonoBehaviour<UIInfo>
{
    [SerializeField]
    UIListView                          _listView   = null;
    [SerializeField]
    GameObject                          _couponList = null;

    public Coupon                       _prefabCoupon          = null;
    public RectTransform                _content               = null;
    public float                        _margin                = 10.0f; // 여백 Offset
    public Button                       _btnFacebookLogin      = null;         // 페이스북 로그인 버튼
    public Button                       _btnFacebookLogout     = null;         // 페이스북 로그아웃 버튼
    public Button                       _btnTutorial           = null;         // 튜토리얼 버튼
    public UICouponPage                 _couponPage            = null;
    public RawImage                     _rawImage              = null;
    public Text                         _textCouponInfo        = null;
    public Animation                    _myPageAnim            = null; 
    public bool                         _showDebug             = true;         // 디버그 출력 유무


    void Awake()
    {
        // Hidden from the start so nothing shows until RefreshCoupon has looked at the loaded
        // data.
        _couponList.SetActive(false);
    }
    private void cg()
    {
        RefreshCoupon();
    }
 
    void Start()
    {
        _myPageAnim.Play("GO_mypage");
        // If the clip is not playing right after Play, the rest of Start is skipped: no analytics,
        // scroll reset or button setup.
        if (!_myPageAnim.IsPlaying("GO_mypage"))
        {
            return;
        }

        if (CGoogleMgr._instance != null)
        {
            CGoogleMgr._instance._googleAnalystics.LogScreen("MyinfoScreen");
        }

        Vector3 vecPosition    = _content.localPosition;
        vecPosition.y          = 0;
        _content.localPosition = vecPosition;

        RectTransform rectTransform = _content.parent.GetComponent<RectTransform>();
        // Setting anchorMax to (1, 1) stretches the content's parent to the top-right corner of
        // its own parent.
        rectTransform.anchorMax     = Vector2.one;

        // Login state picks which of the two Facebook buttons is visible; the picture is revealed
        // later by ChangeFacebookPicture once a texture arrives.
        if (FB.IsLoggedIn)
        {
            string userID = CFacebookMgr.UserID;

            if (!string.IsNullOrEmpty(userID))
            {
                // Both Graph requests are asynchronous; their callbacks fill the picture and read
                // the email when the responses come back.
                FB.API("/" + userID + "/picture", HttpMethod.GET, ChangeFacebookPicture);
                FB.API("/me?fields=email", Facebook.Unity.HttpMethod.GET, ChangeFacebookEmail);
            }

            _btnFacebookLogin.gameObject .SetActive(false);
            _btnFacebookLogout.gameObject.SetActive(true);
        }
        else
        {
            _btnFacebookLogin.gameObject .SetActive(true);
            _btnFacebookLogout.gameObject.SetActive(false);
            _rawImage                   .enabled    = false;
        }

        Debug.Log(PlayerPrefs.GetString("@Age"));
        LocalData.GetPopupList(null);
    }


    void OnEnable()
    {
        _couponPage.gameObject.SetActive(false);
        // With no UserData, the coupon list is fetched and RefreshCoupon runs in its callback.
        // Otherwise UserData is unboxed as a CCouponInfoSingle and opened in the detail page,
        // which makes OnBtnBack leave the scene.
        if (UserData == null)
        {
            LocalData.GetCouponList( () => {RefreshCoupon();});
        }
        else
        {
            CCouponInfoSingle? coupon = (CCouponInfoSingle)UserData;
            _couponPage.gameObject.SetActive(true);
            if (coupon.HasValue)
            {
                Coupon.CouponData couponData = new Coupon.CouponData(coupon.Value._couponData);

                _couponPage.SetCoupon(couponData);
            }
        }
    }

    int GetItemCount()
    {
        // Assumes CouponInfo has a value; RefreshCoupon checks that before registering this
        // callback.
        return LocalData.CouponInfo.Value._couponDataList.Count;
    }
    void UpdateItem(int index, GameObject obj)
    {
        // Called by the list view for each row. It re-toggles the list against the no-coupon
        // message, binds the coupon at index to the row, and adds a click listener that opens it.
        CCouponInfo couponinfo = LocalData.CouponInfo.Value;

        if (couponinfo._couponDataList.Count == 0)
        {
            _couponList.SetActive(false);
            _textCouponInfo.gameObject.SetActive(true); 
            return;
        }
        else
        {
            _textCouponInfo.gameObject.SetActive(false);
            _couponList.SetActive(true);
        }

        Coupon couponInstance       = obj.GetComponent<Coupon>();
        couponInstance.SetCouponData(LocalData.CouponInfo.Value._couponDataList[index]);
        obj.GetComponent<Button>().onClick.AddListener(() => OnBtnCoupon(couponInstance));
        return;
    }

    void ChangeFacebookPicture(IGraphResult result)
    {
        if( result.Texture != null)
        {
            _rawImage.texture   = result.Texture;
            _rawImage.enabled   = true;
        }
    }

    void ChangeFacebookEmail(IGraphResult result)
    {
        IDictionary<string, object> responseGroup = result.ResultDictionary;

        if (responseGroup.ContainsKey("email"))
        {
            string email = (string)responseGroup["email"];
        }

        if (responseGroup.ContainsKey("user_id"))
        {
            string user_id = (string)responseGroup["user_id"];
        }
    }


    public void RefreshCoupon()
    {
        // Returns quietly when CouponInfo or its list is null, so the list stays hidden as Awake
        // left it; only the non-empty path registers callbacks and calls Init.
        if (LocalData.CouponInfo == null) return;
        
        if( LocalData.CouponInfo.Value._couponDataList != null)
        {
            // An empty list, like a first entry named "0", means no coupons.
            if (LocalData.CouponInfo.Value._couponDataList.Count == 0 || LocalData.CouponInfo.Value._couponDataList[0]._simpleName == "0")
            {
                _couponList.SetActive(false);
                _textCouponInfo.gameObject.SetActive(true);     
            }
            else
            {
                _couponList.SetActive(true);
                _listView._updateItem = UpdateItem;
                _listView._getItemCount = GetItemCount;
                _listView.Init();
                Debug.Log("CouponList : More than 1");
            }
        }
    }

    /// <summary>
    /// 페이스북 버튼 이벤트
    /// </summary>
    public void OnBtnFacebook()
    {

        // Login is asynchronous: the buttons switch to logout at once, and OnFacebook switches
        // them back if FB.IsLoggedIn is false when the result arrives.
        CFacebookMgr.instance.Login(OnFacebook);

        _btnFacebookLogin.gameObject.SetActive(false);
        _btnFacebookLogout.gameObject.SetActive(true);
    }

    /// <summary>
    /// 페이스북 로그아웃 버튼 이벤트
    /// </summary>
    public void OnBtnFacebookLogout()
    {
        // Only an active session is logged out and the picture hidden; otherwise nothing changes.
        if (FB.IsLoggedIn)
        {
            FB.LogOut();
            Debug.Log("Logout");

            _btnFacebookLogin.gameObject.SetActive(true);
            _btnFacebookLogout.gameObject.SetActive(false);
            _rawImage.enabled = false;
        }

        else return;
    }

    public void OnBtnBack()
    {
        // Back leaves for the game scene when no detail page is open, or when the scene was opened
        // for a single coupon via UserData; otherwise it only closes the detail page.
        if (!_couponPage.gameObject.activeSelf||UserData != null)
        {
            SceneMgr.ChangeScene("game");
        }
        else
        {
            _couponPage.gameObject.SetActive(false);
        }
    }

    public void OnBtnTutorial()
    {
        SceneMgr.PushScene("tutorial");
    }

    /// <summary>
    /// 페이스북 로그인 핸들러
    /// </summary>	
    public void OnFacebook(IResult result)
    {
        // Success is judged by FB.IsLoggedIn, not by the result object. With a user ID it logs an
        // event and requests the picture, email, gender and age range. SetUserInfo and
        // SetAdditionalInfo get no callbacks, so nothing here waits for those replies.
        if (CFacebookMgr.instance != null &&
            FB.IsLoggedIn)
        {
            if (CGoogleMgr._instance != null)
            {
                CGoogleMgr._instance._googleAnalystics.LogEvent("Start", "Login", "Facebook",1);
            }
            string userID = CFacebookMgr.UserID;

            if (!string.IsNullOrEmpty(userID))
            {
                FB.API("/" + userID + "/picture", HttpMethod.GET, ChangeFacebookPicture);
                FB.API("/me?fields=email", Facebook.Unity.HttpMethod.GET, ChangeFacebookEmail);

                FB.API("/me?fields=gender", Facebook.Unity.HttpMethod.GET, GetUserGender);
                FB.API("/me?fields=age_range", Facebook.Unity.HttpMethod.GET, GetUserAge);
   
                LocalData.SetUserInfo(null);
                LocalData.SetAdditionalInfo(null);

                _btnFacebookLogin.gameObject.SetActive(false);
                _btnFacebookLogout.gameObject.SetActive(true);
            }
        }

        else
        {
            _rawImage.enabled = false;
            _btnFacebookLogin.gameObject.SetActive(true);
            _btnFacebookLogout.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 페이스북 로그아웃 핸들러
    /// </summary>
    public void OnLogout(System.Action<IResult> callback)
    {
        if (callback != null)
        {
            callback(null);
        }
    }
    
    public void OnBtnCoupon(Coupon coupon)
    {
        _couponPage.gameObject.SetActive(true);
        _couponPage.SetCoupon(coupon.Data);
    }
    void GetUserAge(IResult result)
    {
        // Builds an age label from age_range, which may carry min, max or both: min 21 alone gives
        // "Over 21", min 13 and max 17 give "13 - 17", max 17 alone gives "Under 17", neither
        // gives "Unknown". It is saved under "@Age", which Start logs.
        IDictionary<string, object> responseGroup = result.ResultDictionary;
        Debug.Log(result.RawResult);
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

        Debug.Log("Max : " + max);
        Debug.Log("Min : " + min);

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
        Debug.Log(age);
        PlayerPrefs.SetString("@Age", age);
    }

    void GetUserGender(IResult result)
    {
        IDictionary<string, object> responseGroup = result.ResultDictionary;
        // No gender (not granted, or the request failed) leaves "@Gender" as it was.
        if (responseGroup == null || !responseGroup.ContainsKey("gender")) return;
        string  gender = responseGroup["gender"].ToString();
        PlayerPrefs.SetString("@Gender", gender);
    }
    /// <summary>
    /// 페이스북 로그인 확인
    /// </summary>
    bool CheckError(IResult result)
    {
        // Checks run in order: a null result, then a non-empty Error, then Cancelled. The first
        // match returns true and is logged only when _showDebug is on; any other result returns
        // false.
        bool errorFlag = false;

        if (result == null)
        {
            if (_showDebug)
                Debug.Log("[CFacebookMgr::CheckError] Result is null");

            errorFlag = true;
        }

        else if (string.IsNullOrEmpty(result.Error) == false)
        {
            if (_showDebug)
                Debug.Log("[CFacebookMgr::CheckError] " + result.Error);

            errorFlag = true;
        }

        else if (result.Cancelled)
        {
            if (_showDebug)
                Debug.Log("[CFacebookMgr::CheckError] User Cancel");

            errorFlag = true;
        }

        return errorFlag;
    }
}
