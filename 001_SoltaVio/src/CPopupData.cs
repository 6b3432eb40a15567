using System.Xml.Serialization;

/// <summary>
/// Times are whole minutes as int; missing elements deserialize as zero.
/// </summary>
[XmlType("popup_data")]
public struct CPopupData
{
	[XmlElement("image_link")]
	public string		_imageLink;				// 지정한 팝업의 이미지 링크.
	[XmlElement("web_link")]
	public string		_webLink;				// 웹 이동 시킬 링크.
	[XmlElement("start_time")]
	public int			_startTime;				// 지정한 시작 시간(분).
	[XmlElement("expire_time")]
	public int			_expireTime;			// 남은 시간(분).
}
