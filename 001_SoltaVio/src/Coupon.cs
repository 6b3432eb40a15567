/*
 * Shows one coupon entry as a UI row. SetCouponData wraps the raw CCouponData in a read-only
 * CouponData view and writes the expiry line and description into _desc and the discount name into
 * _discount. It then turns on only the type image whose index matches the coupon type.
 * GetCouponData builds the same text and returns it, and it also replaces the stored view.
 */
using UnityEngine;
using UnityEngine.UI;

public class Coupon : MonoBehaviour {

	/// <summary>
	/// Slot i stands for coupon type i. A type outside the array, such as 5 with three images,
	/// leaves every image hidden.
	/// </summary>
	public GameObject[] _couponTypeImage;
	public RectTransform _unUseCoupon;
	public RectTransform _useCoupon;
	public Text _desc;
	public Text _discount;

	/// <summary>
	/// Null until SetCouponData or GetCouponData runs. Each call replaces it.
	/// </summary>
	private CouponData _couponData;

	public CouponData Data
	{
		get
		{
			return _couponData;
		}
	}

	/// <summary>
	/// Forwards read-only properties to fields of the raw record. Desc and DiscountType also log on
	/// every read.
	/// </summary>
	public class CouponData{
		CCouponData _raw;
		public CouponData(CCouponData data){
			_raw = data;
		}

		public int Index{
			get{
				return _raw._couponIndex;
			}
		}
		public int UniqueIndex
		{
			get
			{	
				return _raw._uniqueIndex;
			}
		}
		public string Desc{
			get{
				Debug.Log("CouponData_Desc "+_raw._couponDesc);
				return _raw._couponDesc;
			}
		}
		public int ExpiredTime
		{
			get
			{
				return _raw._expireTime;
			}
		}
		public string DiscountType
		{
			get
			{	
				Debug.Log("CouponData_DiscontType "+ _raw._simpleName);
				return _raw._simpleName;
			}
		}
	}
	public void SetCouponData(CCouponData couponData){
		
		_couponData = new CouponData( couponData );
		System.DateTime useDateTime = TimeUtil.UnixTimeStampToDateTime( couponData._expireTime );
		
		// Text order is year, month and day with Korean unit labels, then the "tt" AM/PM
		// designator and the 12-hour "hh" hour. So 15:00 shows the PM designator followed by "03".
		string UseTime = useDateTime.Year.ToString() + "년 ";
		UseTime = UseTime + useDateTime.Month.ToString() + "월 ";
		UseTime = UseTime + useDateTime.Day.ToString() + "일 ";
		UseTime = UseTime + useDateTime.ToString( "tt" ) + " ";
		UseTime = UseTime + useDateTime.ToString( "hh" ) + "시 까지 사용 가능" ;
		
		_desc.text = UseTime + "\n" + couponData._couponDesc;
		_discount.text = couponData._simpleName;
		
		int couponType = couponData._couponType;  
		for(int i = 0; i < _couponTypeImage.Length; i++){
			if(couponType != i){
				_couponTypeImage[i].SetActive(false);
			}else{
				_couponTypeImage[i].SetActive(true);
			}
		}



	}

	/// <summary>
	/// Updates _couponData as a side effect but leaves the row's Text and image fields as they are.
	/// </summary>
	public string GetCouponData(CCouponData couponData){
		
		_couponData = new CouponData( couponData );
		System.DateTime useDateTime = TimeUtil.UnixTimeStampToDateTime( couponData._expireTime );
		
		string UseTime = useDateTime.Year.ToString() + "년 ";
		UseTime = UseTime + useDateTime.Month.ToString() + "월 ";
		UseTime = UseTime + useDateTime.Day.ToString() + "일 ";
		UseTime = UseTime + useDateTime.ToString( "tt" ) + " ";
		UseTime = UseTime + useDateTime.ToString( "hh" ) + "시 까지 사용 가능" ;

		return UseTime + "\n" + couponData._couponDesc;
	}
}
