/*
 * Deserialized user_info reply that gives the database user ID, the stage clear count and an error
 * code.
 */
using System.Xml.Serialization;

[XmlType("user_info")]
public struct CUserInfo
{
	[XmlElement("user_id")]
	public int			_userID;		// 유저 아이디(db).
	[XmlElement("stage_clear_count")]
	public int			_stageClearCount;
	[XmlElement("err_code")]
	public string		_errCode;
}
