/*
 * XML response shape with an error code and the terms entries found under terms_data_list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlType("terms_info")]
public struct CTermsInfo
{
	[XmlElement("err_code")]
	public string								_errCode;
	[XmlArray("terms_data_list"), XmlArrayItem("terms_data")]
	public List<CTermsData>						_termsDataList;
}
