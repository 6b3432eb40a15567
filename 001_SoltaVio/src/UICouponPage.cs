/*
 * The detail page for one coupon. SetCoupon loads the barcode, resets the used state, and shows
 * the expiry line, description and discount name. The use button opens a confirmation popup, and
 * Yes runs UseCoupon, which marks the coupon used through LocalData by its UniqueIndex. The back
 * button refetches the coupon list, refreshes UIInfo, hides the page and pops the scene.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class UICouponPage : MonoBehaviour {

	Coupon.CouponData _coupon;
	public UIBarcode _barcode;
	public Button _useButton;
	public Text _desc;

	public Button _backBtn;

	public GameObject _usePanel;

	public ParticleSystem _couponStamp;

	public Animation _couponPageAnim;
	
	public UIInfo _uiInfo;
	public Text _discountType;

	void Start()
	{
		_useButton.onClick.AddListener(OnBtnCoupon);
		_couponStamp.gameObject.SetActive(false);
	}
	
	public void CouponPageOn()
	{
		_couponPageAnim.Play("Go_Coupon");	
		gameObject.SetActive(true);
	}
	public void SetCoupon( Coupon.CouponData coupon )
	{
		_coupon = coupon;
		Debug.Log("Coupon Desc :" + _coupon.Desc);
		Debug.Log("Coupon DisCount Type : " + _coupon.DiscountType);
		_barcode.Load(coupon);
		// The page is reused for different coupons, so the used state from a previous coupon is
		// cleared.
		_useButton.enabled = true;
		_usePanel.SetActive(false);

		System.DateTime dateTime = TimeUtil.UnixTimeStampToDateTime(coupon.ExpiredTime);
		
		// Same year, month, day, AM/PM and 12-hour format as Coupon.SetCouponData.
		string ExpiredTime = dateTime.Year.ToString() + "년 ";
		ExpiredTime = ExpiredTime + dateTime.Month.ToString() + "월 ";
		ExpiredTime = ExpiredTime + dateTime.Day.ToString() + "일 ";
		ExpiredTime = ExpiredTime + dateTime.ToString( "tt" ) + " ";
		ExpiredTime = ExpiredTime + dateTime.ToString( "hh" ) + "시 까지 사용 가능" ;

		_desc.text = ExpiredTime + "\n" + coupon.Desc;

		_discountType.text = coupon.DiscountType;

	}
	public void OnBtnCoupon()
	{
		string msg = "사용 완료하신 뒤에는 이 쿠폰은 \n 더 이상 사용할 수 없습니다.\n 쿠폰을 사용 하시겠습니까?";
        // Yes runs UseCoupon. No only returns, with nothing else done.
        UIPopup.Push("Notice", msg, UIPopup.TYPE.OK | UIPopup.TYPE.CANCEL, "예", () => {
            UseCoupon();
            return true;
        }, "아니요", () => {
            return true;
        });
	}

	public void UseCoupon()
		{
			// The stamp effect and sound play at once. The used panel and the disabled button wait
			// for LocalData's callback.
			_couponStamp.gameObject.SetActive(true);
			_couponStamp.Play();
			MonoSingleton<CSoundEffectMgr>.instance.PlayEffectSound(eEffectSound.STAMP);
			// With no coupon set, the effect plays but no use is recorded.
			if (_coupon != null)
				LocalData.UseCoupon(
			        () => {
						_usePanel.SetActive(true);
                        _useButton.enabled = false;

                        if           (CGoogleMgr._instance != null) {
			                CGoogleMgr._instance._googleAnalystics.LogEvent("Coupon", "Use", _coupon.DiscountType, 0);
		                }
			        }, _coupon.UniqueIndex);
			}

	public void OnBackBtn()
	{
		UIIndigator.ShowIndigator();
		// The animation, the refresh, the hide and PopScene all wait until the coupon list has
		// been fetched. The indicator stays up until then.
		LocalData.GetCouponList(() => {
			_couponPageAnim.Play("Hide_Coupon");
			LocalData.SetUserInfo(null);
			UIIndigator.HideIndigator();
			_uiInfo.GetComponent<UIInfo>().RefreshCoupon();
			gameObject.SetActive(false);
			SoltaVio.SceneMgr.PopScene();
		});
	}
}
