/*
 * Maps a coupon_info element that carries one coupon_data entry instead of a list.
 */
using System.Xml.Serialization;

[XmlType("coupon_info")]
public struct CCouponInfoSingle
{
	[XmlElement("err_code")]
	public string		_errCode;

	[XmlElement("coupon_data")]
	public CCouponData	_couponData;
}
