/*
 * Parses an XML TextAsset into a dictionary of row objects keyed by index, filling each row's
 * public fields by reflection. LoadTable resets the dictionary and calls Load, which records a
 * CRC32 of the raw bytes and then walks the elements. An "index" element starts a new row, and
 * every following element sets the same-named field on that row. Values are converted to each
 * field's type, and list fields gain one item per element.
 */
using UnityEngine;
using System;
using System.Xml;
using System.IO;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;


public class CGameTable<T> where T : CTableDataBase, new()
{
	protected Dictionary<int, T> _table;
	protected uint _crc;

	// public virtual function
	public virtual void LoadTable(TextAsset tableAsset)
    {
        // Each call starts from an empty dictionary, so reloading discards earlier rows.
        _table = new Dictionary<int, T>();
        Load(tableAsset);
	}

    // public function
    public Dictionary<int, T> GetTable()
    {
        return _table;
    }

	public T GetTableData(int index)
	{
		T t = null;
		_table.TryGetValue(index, out t);
		return t;
	}

	public uint GetCRC()
	{
		return _crc;
	}



	// protected function	
	protected void Load(TextAsset tableAsset)
	{
		if (tableAsset == null)
		{
			return;
		}

		_crc = Crc32.Compute(tableAsset.bytes);

		MemoryStream ms = new MemoryStream(tableAsset.bytes);
		if (ms == null)
		{
			return;
		}

		XmlTextReader reader = new XmlTextReader(ms);
		if (reader == null)
		{
			return;
		}
		reader.XmlResolver = null;

		T t = null;

		while (reader.Read())
		{
			if (reader.NodeType == XmlNodeType.Element)
			{
				if (reader.Name.ToLower() == "index")
				{
					try 
					{
						// Moves the reader onto the element's text; an element without a text node
						// is skipped.
						if (IsTextToNext(reader) == false) { continue; }
						
						t = new T();
						t.index = Int32.Parse(reader.Value);
						// Index values must be unique: Add throws on a duplicate, the error is
						// logged, and the row just created is not stored but still receives the
						// fields that follow.
						_table.Add(t.index, t);
					}
					catch (Exception exception)
					{
						Debug.LogError(string.Format("File: {0} Index : {1} {2}", tableAsset.name, (t != null) ? t.index : 0, exception.ToString()));
					}
				}
				else
				{
					string fieldName = reader.Name;

					try
					{
						if (IsTextToNext(reader) == false) { continue; }
						
						FieldInfo fieldInfo = typeof(T).GetField(fieldName);
						if (fieldInfo == null)
						{
							// Falls back to the part before the first underscore, so elements
							// "reward_1" and "reward_2" both target the field "reward", which as a
							// List gathers both values.
							string[] nameArray = fieldName.Split('_');
							fieldName = nameArray[0];

							fieldInfo = typeof(T).GetField(fieldName);
							if (fieldInfo == null) { continue; }
						}

						SetFieldValue(t, fieldInfo, reader.Value);
					}
					catch (Exception exception)
					{
						Debug.LogError(string.Format("File: {0} FieldName: {1} {2}", tableAsset.name, fieldName, exception.ToString()));
					}
				}
			}
		}

		reader.Close();
	}

	protected bool IsTextToNext(XmlReader xmlReader)
	{
		xmlReader.Read();
		if (xmlReader.NodeType != XmlNodeType.Text)
		{
			return false;
		}

		return true;
	}

	protected void SetFieldValue(T tableData, FieldInfo fieldInfo, string value)
	{
		Type type = fieldInfo.FieldType;
		if (type.IsGenericType == true && type.GetGenericTypeDefinition() == typeof(List<>))
		{
			SetGenericFieldValue(tableData, fieldInfo, type, value);
		}
		else
		{
			fieldInfo.SetValue(tableData, GetConvertedValue(type, value));
		}
	}

	protected object GetConvertedValue(Type type, string value)
	{
		object obj = null;

		if (type.IsEnum == true)
		{
			obj = Enum.Parse(type, value);
		}
		else if (type == typeof(string))
		{
			// Turns the two-character sequence backslash-n in the cell text into a real newline.
			obj = value.Replace("\\n", "\n");
		}
		else
		{
			// Uses the invariant culture, so decimals in the XML take a dot whatever the device's culture.
			obj = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}

		return obj;
	}

	protected void SetGenericFieldValue(CTableDataBase tableData, FieldInfo fieldInfo, Type type, string value)
	{
		object obj = fieldInfo.GetValue(tableData);

		// The list's element type drives the conversion; e.g. for List<int>, "7" becomes 7 before
		// it is appended.
		object convertValue = GetConvertedValue(type.GetGenericArguments()[0], value);

		IList list = null;
		if (obj == null)
		{
			// The field stays null until its first element arrives, so the list is created on
			// demand.
			list = Activator.CreateInstance(type) as IList;
		}
		else
		{
			list = obj as IList;
		}

		list.Add(convertValue);

		fieldInfo.SetValue(tableData, list);
	}
}
