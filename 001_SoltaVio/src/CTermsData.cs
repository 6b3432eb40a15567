/*
 * One terms entry read from terms_data: a title, its contents text and a link.
 */
using System.Xml.Serialization;

[XmlType("terms_data")]
public struct CTermsData
{
	[XmlElement("terms_title")]
	public string								_title;
	[XmlElement("contents")]
	public string								_contents;
	[XmlElement("text_link")]
	public string								_textLink;
}
