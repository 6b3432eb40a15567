/*
 * XML response shape that carries an error code and the popup entries under popup_data_list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlType("popup_info")]
public struct CPopupInfo
{
	[XmlElement("err_code")]
	public string								_errCode;
	[XmlArray("popup_data_list"), XmlArrayItem("popup_data")]
	public List<CPopupData>						_popupDataList;
}
