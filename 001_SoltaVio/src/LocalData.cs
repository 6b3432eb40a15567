/*
 * Static client for a coupon server. Each request method posts or gets a form at URL plus an
 * endpoint, with UniRx retrying the request. It deserializes the XML reply into a shared static
 * field and runs the caller's callback only when CheckError finds no known error code. If the
 * transport still fails after the retries, RetryPopup lets the user rerun the same method with the
 * same callback. UserID is read from the last user reply, so calls made before SetUserInfo
 * succeeds send whatever a fresh CUserInfo holds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using System.Xml.Serialization;
using System.Text;

using UnityEngine;
using Debug = UnityEngine.Debug;
using UniRx;


public static class LocalData 
{
	/// <summary>
	/// Replaced as a whole by each SetUserInfo or KillMonster reply, so UserID and StageClearCount
	/// follow the latest server response.
	/// </summary>
	static CUserInfo _userInfo = new CUserInfo();
	static CCouponImageInfo _couponImageInfo = new CCouponImageInfo();
	/// <summary>
	/// Nullable struct holders: GetCouponList and GetCoupon set them to null when the reply carries
	/// a known error code, and GetBarcodeImage and GetDiscountType check for null before reading
	/// .Value.
	/// </summary>
	public static CCouponInfo? CouponInfo = new CCouponInfo();
	public static CCouponInfoSingle? SingleCouponInfo = new CCouponInfoSingle();
	public static CPopupInfo _popupInfo = new CPopupInfo();
	public static CTermsInfo _termsInfo = new CTermsInfo();

	public static int UserID { get { return _userInfo._userID; } }
	public static int StageClearCount { get { return _userInfo._stageClearCount; } }
	/// <summary>
	/// Clears only the local copy; nothing is sent, and the next user reply overwrites it.
	/// </summary>
	public static void StageReset() { _userInfo._stageClearCount = 0; }

	/// <summary>
	/// Maps server error codes to the popup text CheckError shows; any code not listed here is
	/// treated as success.
	/// </summary>
	static Dictionary<string, string> _errorCheck = new Dictionary<string, string>();

	static LocalData()
	{
		_errorCheck.Add("E001_NOT_EXIST", "존재하지 않는 계정 정보");
		_errorCheck.Add("E002_ALREADY_EXIST", "이미 존재하는 계정 정보");
		_errorCheck.Add("E003_NOT_EXIST", "보유한 쿠폰 정보가 없음");
		_errorCheck.Add("E004_LACK_KILL_COUNT", "쿠폰을 받기에 몬스터 킬 수가 부족");
		_errorCheck.Add("E005_FULL_COUPON_COUNT", "수령한 쿠폰이 최대치를 채움");
		_errorCheck.Add("E006_ALREADY_GET_COUPON", "이미 쿠폰을 수령");
		_errorCheck.Add("E007_ALREADY_USE_COUPON", "이미 사용한 쿠폰");
		_errorCheck.Add("E008_WRONG_SECURITY_CODE", "보안 코드가 틀림");
		_errorCheck.Add("E009_NOT_EXIST_COUPON_IMAGE", "서버에 저장된 쿠폰 정보가 없음");
		_errorCheck.Add("E010_NOT_EXIST_POPUP_INFO", "서버에 팝업 정보가 없음");
	}

	/// <summary>
	/// Registers or looks up the player by Facebook id and device UUID, then chains
	/// GetCouponImageList before running the callback, so the barcode images are loaded whenever
	/// the callback fires.
	/// </summary>
	public static void SetUserInfo(Action callback = null)
	{
		WWWForm form = new WWWForm();

		form.AddField( "facebook_id", CFacebookMgr.UserID );
		form.AddField( "guest_id", UUID );


		// is_facebook is 1 whenever a Facebook id is present, while guest_id is sent in both
		// cases.
		if(!string.IsNullOrEmpty( CFacebookMgr.UserID ))
		{
			form.AddField( "is_facebook", 1);//true
		}
		else
		{
			form.AddField( "is_facebook", 0);//false
		}

		// Observable.Retry resubscribes the POST on failure with a count of 3; only when that
		// gives up does the error branch run.
		Observable.Retry (ObservableWWW.Post (URL + "UserInfo/SetUserInfo", form), 3)
			.Subscribe ( 
				result =>
				{
					_userInfo = XMLUtil.Deserialize<CUserInfo>(result);
					// With a null callback the image list is not fetched at all, because the
					// chained call sits inside this check.
					if (!CheckError(_userInfo._errCode) && callback != null)
					{
						GetCouponImageList(() =>
						{
							callback();
						});
					}
					
				},
				error =>
				{
					RetryPopup (SetUserInfo, callback);

				}
			);
	}
		
	/// <summary>
	/// Reports a kill for the current UserID and takes the returned user record as the new local
	/// state.
	/// </summary>
	public static void KillMonster(Action callback = null)
	{
		WWWForm form = new WWWForm();
		form.AddField( "user_id", UserID );

		Observable.Retry(ObservableWWW.Post(URL + "UserInfo/KillMonster", form ), 3)
			.Subscribe( 
				result =>
			{
				_userInfo = XMLUtil.Deserialize<CUserInfo>(result);
				if (!CheckError(_userInfo._errCode) && callback != null)
				{
					callback();
				}
			},
			error =>
			{
				RetryPopup (KillMonster, callback);
			}
		);
	}

	public static void GetCouponList(Action callback)
	{
		WWWForm form = new WWWForm();
		form.AddField( "user_id", UserID );

		Observable.Retry (ObservableWWW.Post (URL + "CouponInfo/GetCouponList", form), 3)
			.Subscribe( 
				result =>
			{
				CouponInfo = XMLUtil.Deserialize<CCouponInfo>(result);
				// A known error code nulls CouponInfo, so later readers return null instead of
				// reading this reply; an empty or unlisted code counts as success.
				if (!CheckError(CouponInfo.Value._errCode))
				{
					callback();
				}
				else
				{
					CouponInfo = null;
				}
			},
			error =>
			{
				RetryPopup (GetCouponList, callback);
			}
		);
	}

	/// <summary>
	/// Asks the server to grant a coupon; on success SingleCouponInfo holds it for Reward and the
	/// barcode lookup.
	/// </summary>
	public static void GetCoupon(Action callback)
	{
		WWWForm form = new WWWForm();
		form.AddField( "user_id", UserID );



		Observable.Retry (ObservableWWW.Post (URL + "CouponInfo/GetCoupon", form), 3)
			.Subscribe( 
				result =>
			{
				SingleCouponInfo = XMLUtil.Deserialize<CCouponInfoSingle>(result);
				if (!CheckError(SingleCouponInfo.Value._errCode))
				{
					// Analytics are logged only when the Google manager exists, using the coupon's
					// short name as the label.
					if(CGoogleMgr._instance != null)
						CGoogleMgr._instance._googleAnalystics.LogEvent("Coupon","Get",SingleCouponInfo.Value._couponData._simpleName,1);

					callback();
				}
				else
				{
					SingleCouponInfo = null;
				}
			},
			error =>
			{
				RetryPopup (GetCoupon, callback);
			}
		);
	}

	public static void UseCoupon(Action callback, int uniqueIndex)
	{
		WWWForm form = new WWWForm();
		Debug.Log (form);
		form.AddField( "user_id", UserID );
		Debug.Log (UserID);
		form.AddField( "unique_index", uniqueIndex );
		Debug.Log (uniqueIndex);
		Observable.Retry (ObservableWWW.Post( URL + "CouponInfo/UseCoupon", form ),3)
			.Subscribe( 
				result =>
			{
				// The reply is only checked for errors; no shared field is updated.
				CCouponInfoSingle info = XMLUtil.Deserialize<CCouponInfoSingle>(result);
				if (!CheckError(info._errCode))
				{
					callback();
				}
				
			},
			error =>
			{
				// The generic overload carries uniqueIndex so a retry resends the same coupon; its
				// delegate order (callback, index) matches UseCoupon's parameters.
				RetryPopup<int>(UseCoupon, uniqueIndex, callback);
			}
		);
	}

	public static void GetCouponImageList(Action callback = null)
	{
		WWWForm form = new WWWForm();
		form.AddField( "security_code", "SECURITY_CODE_PLACEHOLDER" );
		Observable.Retry (ObservableWWW.Post (URL + "CouponInfo/GetCouponImageList", form), 3)
			.Subscribe( 
				result =>
			{
				// This list is what GetBarcodeImage searches by coupon index.
				_couponImageInfo = XMLUtil.Deserialize<CCouponImageInfo>(result);
				if (!CheckError(_couponImageInfo._errCode) && callback != null)
				{
					callback();
				}
			},
			error =>
			{
				RetryPopup (GetCouponImageList, callback);
			}
		);
	}

	public static void GetPopupList(Action callback = null)
	{
		Observable.Retry (ObservableWWW.Get( URL + "UserInfo/GetPopupInfo") ,3)
			.Subscribe( 
				result =>
			{
				_popupInfo = XMLUtil.Deserialize<CPopupInfo>(result);
				if (!CheckError(_popupInfo._errCode) && callback != null)
				{
					callback();
				}
			},
			error =>
			{
				RetryPopup (GetPopupList, callback);
			}
		);
	}

	public static void GetTermsList(Action callback = null)
	{
		Observable.Retry (ObservableWWW.Get( URL + "UserInfo/GetAccessTerms"), 3)
			.Subscribe( 
				result =>
			{
				_termsInfo = XMLUtil.Deserialize<CTermsInfo>(result);
				if (!CheckError(_termsInfo._errCode) && callback != null)
				{
					callback();
				}
			},
			error =>
			{
				RetryPopup (GetTermsList, callback);
			}
		);
	}

	public static void SetAdditionalInfo(Action callback = null)
	{
		// Values stored earlier in PlayerPrefs; a missing key yields an empty string.
		string gender = PlayerPrefs.GetString ("@Gender");
		string age = PlayerPrefs.GetString ("@Age");
		WWWForm form = new WWWForm();
		form.AddField ("user_id", UserID);
		form.AddField ("gender", gender);
		form.AddField ("age", age);

		// Sent once with no retry or error handler; the reply is not read.
		ObservableWWW.Post(URL + "UserInfo/SetAdditionalInformation", form )
			.Subscribe( 
				result =>
			{
			}
		);

		Debug.Log (PlayerPrefs.GetString ("@Age"));
		Debug.Log (PlayerPrefs.GetString ("@Gender"));

	}

	/// <summary>
	/// Finds the first image entry whose coupon index matches, decodes its base64 data into a new
	/// texture and returns it. Returns null if no coupon is held, the image list is missing or
	/// nothing matches.
	/// </summary>
	public static Texture2D GetBarcodeImage(int couponIndex)
	{
		if(SingleCouponInfo == null || _couponImageInfo._imageDataList == null)
		{
			return null;
		}

		Texture2D image = null;
		for(int i = 0; i < _couponImageInfo._imageDataList.Count; ++i)
		{
			if(_couponImageInfo._imageDataList[i]._couponIndex == 0)
				Debug.LogError("Coupon invalid index: " + _couponImageInfo._imageDataList[i]._couponIndex);

			Debug.Log(_couponImageInfo._imageDataList[i]._couponIndex);

			if(_couponImageInfo._imageDataList[i]._couponIndex == couponIndex)
			{
				byte[] imageData = Convert.FromBase64String(_couponImageInfo._imageDataList[i]._binaryImage);
				image = new Texture2D(_couponImageInfo._imageDataList[i]._width, _couponImageInfo._imageDataList[i]._height);
				// LoadImage resizes the texture to the decoded image's own size, so the width and
				// height above serve only as initial values.
				image.LoadImage(imageData);
				break;
			}
		}

		return image;
		
	}

	/// <summary>
	/// Returns the short name of the matching coupon in CouponInfo. The loop has no break, so the
	/// last match wins: with entries indexed 3, 5, 3, a query for 3 returns the third entry's name.
	/// </summary>
	public static string GetDiscountType(int couponIndex)
	{
		string discountType = null;

		if(CouponInfo == null || CouponInfo.Value._couponDataList == null)
		{
			Debug.Log("GetDiscountType == null");
			return null;
		}
			
		for(int i = 0; i < CouponInfo.Value._couponDataList.Count; ++i)
		{
			if (CouponInfo.Value._couponDataList.Count == 0)
				Debug.LogError ("Coupon invalid index: " + _couponImageInfo._imageDataList[i]._couponIndex);

			Debug.Log (CouponInfo.Value._couponDataList[i]._couponIndex);

			if (CouponInfo.Value._couponDataList[i]._couponIndex == couponIndex) 
			{
				Debug.Log ("SingleCouponInfo._simpleName : " + CouponInfo.Value._couponDataList[i]._simpleName);
				discountType = CouponInfo.Value._couponDataList [i]._simpleName;
			}

		}

		Debug.Log ("Discount : " + discountType);
		return discountType;
	}

	/// <summary>
	/// Returns false for null, empty or unlisted codes. For a listed code it pushes an error popup
	/// and returns true, which makes the callers skip their callbacks.
	/// </summary>
	public static bool CheckError(string error)
	{
		if (string.IsNullOrEmpty(error))
			return false;

		string msg = string.Empty;

		if (_errorCheck.TryGetValue(error, out msg))
		{
			UIPopup.Push("Error", msg, UIPopup.TYPE.OK, "확인");
			return true;
		}

		return false;
	}

	/// <summary>
	/// Stops the activity indicator and shows a notice; pressing OK reruns funcRetry with the
	/// original callback, so one request may loop through this popup any number of times.
	/// </summary>
	public static void RetryPopup(Action<Action> funcRetry, Action callback)
	{
		Handheld.StopActivityIndicator();
		string msg = "접속이 불안정합니다. 다시 시도해 주세요";
		UIPopup.Push("Notice", msg, UIPopup.TYPE.OK, "확인", delegate
		{
			funcRetry (callback);
			return true;
		});
	}

	/// <summary>
	/// Same as the overload above but also replays arg0; unlike that overload it does not stop the
	/// activity indicator.
	/// </summary>
	public static void RetryPopup<T>(Action<Action, T> funcRetry, T arg0 , Action callback)
	{
		string msg = "접속이 불안정합니다. 다시 시도해 주세요";
		UIPopup.Push("Notice", msg, UIPopup.TYPE.OK, "확인", delegate
		{
			funcRetry(callback, arg0);
			return true;
		});
	}

	//Config
	static public string UUID
	{ 
		get
		{
			// On iOS the id comes from the native plugin on each read; elsewhere the first device
			// id is cached under "@uuid" and reused afterwards.
			string uuid = string.Empty;
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				uuid = Platform_IOS.GetDeviceUniqueIdentifier();
			}
			else
			{
				uuid = PlayerPrefs.GetString("@uuid", string.Empty);
				if (string.IsNullOrEmpty(uuid))
				{
					uuid = SystemInfo.deviceUniqueIdentifier;
					PlayerPrefs.SetString("@uuid", uuid);
				}
			}
			return uuid;
		}
	}

	/// <summary>
	/// The COUPON_SERVER_URL environment variable overrides the built-in address; endpoint paths
	/// are appended directly, so the value needs a trailing slash.
	/// </summary>
	static public string URL { get { return Environment.GetEnvironmentVariable("COUPON_SERVER_URL") ?? "http://coupon-server.example:52321/project/index.php/"; } }

}
