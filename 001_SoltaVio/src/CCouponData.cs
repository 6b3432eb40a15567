using System.Xml.Serialization;

/// <summary>
/// A missing element leaves its field zero or null; tag names must match the server's XML exactly.
/// </summary>
[XmlType("coupon_data")]
public struct CCouponData
{
	[XmlElement("unique_index")]
	public int			_uniqueIndex;			// 해당 쿠폰이 전체에서 몇 번째(Row) 위치에 있는지.

	[XmlElement("coupon_index")]
	public int			_couponIndex;			// 쿠폰 인덱스.
	[XmlElement("coupon_type")]
	public short		_couponType;            // 쿠폰 형태. 1 = 할인, 2 = 무료, 3 = 증정.
	[XmlElement("coupon_name")]
	public string		_couponName;			// 쿠폰 이름.
	[XmlElement("expire_time")]
	public int			_expireTime;			// 남은 시간(분).
	[XmlElement("coupon_use")]
	public string		_couponUse;				// 쿠폰 사용법.
	[XmlElement("coupon_desc")]
	public string		_couponDesc;			// 쿠폰 설명.
	[XmlElement("simple_name")]
	public string		_simpleName;			// 매장 이름.
}
