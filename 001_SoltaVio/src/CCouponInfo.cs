/*
 * XML response shape for a coupon list: an error code, a stated total and the coupon_data entries.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlType("coupon_info")]
public struct CCouponInfo
{
	[XmlElement("err_code")]
	public string								_errCode;
	/// <summary>
	/// The count is deserialized separately, so nothing here ties it to the list length.
	/// </summary>
	[XmlElement("coupon_count")]
	public int									_couponCount;           // 쿠폰 총 개수.
	[XmlArray("coupon_data_list"), XmlArrayItem("coupon_data")]
	public List<CCouponData>					_couponDataList;
}
