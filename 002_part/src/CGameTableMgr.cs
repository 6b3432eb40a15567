/*
 * Holds the current text language, narrowed to a supported set, and derives language-specific
 * table file names from it. The load methods are empty hooks for derived managers.
 */
using UnityEngine;

public class CGameTableMgr : MonoBehaviour 
{
	protected SystemLanguage _languageType;

	public void SetLanguageType(SystemLanguage languageType)
	{
		switch (languageType)
		{
			case SystemLanguage.English:
			case SystemLanguage.French:
			case SystemLanguage.German:
			case SystemLanguage.Chinese:
			case SystemLanguage.Korean:
			case SystemLanguage.Russian:
			case SystemLanguage.Spanish:
			{
				_languageType = languageType;
				break;
			}

			// Any language outside the listed ones is stored as English.
			default:
			{
				_languageType = SystemLanguage.English;
				break;
			}
		}
	}

	public SystemLanguage GetLanguageType()
	{
		return _languageType;
	}

	// public virtual function
	public virtual void LoadTable()
	{
	}

	public virtual void LoadTextTable()
	{
	}

	public virtual void LoadPrePatchTable()
	{
	}

	// protected function
	protected string GetTextTableName(string fileName)
	{
		string tableName = fileName;
		// Only Chinese and Korean get their own suffix; every other stored language, e.g. French,
		// maps to "_en", so "Item" becomes "Item_en".
		switch (_languageType)
		{
			case SystemLanguage.Chinese:
			{
				tableName += "_cn";
				break;
			}

			case SystemLanguage.Korean:
			{
				tableName += "_kr";
				break;
			}

			case SystemLanguage.English:
			default:
			{
				tableName += "_en";
				break;
			}
		}

		return tableName;
	}

	// protected virtual function
	protected virtual TextAsset LoadFromResource(string fileName)
	{
		return null;
	}

	protected virtual TextAsset LoadFromAssetBundle(string fileName)
	{
		return null;
	}
}
