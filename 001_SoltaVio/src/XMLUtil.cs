using System.IO;
using System.Xml.Serialization;

public static class XMLUtil
{
	/// <summary>
	/// Reads a T from XML text; the type's Xml attributes name the elements.
	/// </summary>
	public static T Deserialize<T>(string xml)
	{
		XmlSerializer serializer = new XmlSerializer(typeof(T));
		using (StringReader reader = new StringReader(xml))
		{
			return (T)serializer.Deserialize(reader);
		}
	}
}
