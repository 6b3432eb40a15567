using System.Xml.Serialization;

[XmlType("image_data")]
public struct CCouponImageData
{
	[XmlElement("coupon_index")]
	public int			_couponIndex;			// 쿠폰 인덱스.
	/// <summary>
	/// Held as a string, not bytes; callers convert it before use.
	/// </summary>
	[XmlElement("image")]
	public string		_binaryImage;			// 이미지 바이트.
	[XmlElement("image_width")]
	public int			_width;					// 해상도 x.
	[XmlElement("image_height")]
	public int			_height;					// 해상도 y.
}
