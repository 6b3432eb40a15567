/*
 * XML response shape that holds an error code and the coupon images listed under image_list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlType("image_info")]
public struct CCouponImageInfo
{
	[XmlElement("err_code")]
	public string								_errCode;
	[XmlArray("image_list"), XmlArrayItem("image_data")]
	public List<CCouponImageData>				_imageDataList;
}
