/*
 * Loads assets by numeric category, either from AssetBundles registered per category or from
 * Resources under a per-category path prefix, depending on _isUseAssetBundle. LoadInstance builds
 * on LoadAsset to clone a prefab.
 */
using UnityEngine;
using System.Collections.Generic;

using Object = UnityEngine.Object;

public class CAssetBundleMgr : MonoBehaviour 
{
	protected bool _isUseAssetBundle = false;
	protected Dictionary<int, string> _assetPathTable = new Dictionary<int, string>();
	protected Dictionary<int, AssetBundle> _assetBundleTable = new Dictionary<int, AssetBundle>();

	// public function
	protected string GetAssetPath(int type)
	{
		string path = null;
		_assetPathTable.TryGetValue(type, out path);
		return path;
	}

	public bool IsUseAssetBundle()
	{
		return _isUseAssetBundle;
	}

	public void AddAssetBundle(int type, AssetBundle assetBundle)
	{
		// Add throws if the category already has a bundle, so ClearAssetBundle must come before
		// registering a replacement.
		_assetBundleTable.Add(type, assetBundle);
	}

	public void ClearAssetBundle()
	{
		_assetBundleTable.Clear();
		Resources.UnloadUnusedAssets();
	}

	protected T LoadAsset<T>(int type, string name, string extraPath = "") where T : Object
    {
        T asset = null;

		if (_isUseAssetBundle)
		{
			AssetBundle assetBundle = null;
			if (_assetBundleTable.TryGetValue(type, out assetBundle) == true)
			{
				#region Auto Generate
				// Bundle lookups need the file extension, which is appended here for prefabs and
				// materials only.
				if(typeof(T) == typeof(GameObject))
				{
					name = name + ".prefab";
				}
				else if(typeof(T) == typeof(Material))
				{
					name = name + ".mat";
				}
				#endregion
				
				asset = assetBundle.LoadAsset<T>(name);
			}
		}
		else
		{
			// E.g. prefix "UI/", extraPath "Icons/" and name "Sword" load "UI/Icons/Sword"; an
			// unknown category gives a null prefix, which concatenates as empty.
			asset = Resources.Load<T>(GetAssetPath(type) + extraPath + name);
		}			

		if (asset == null)
        {
			Debug.LogError("cannot find asset: " + name);
        }

        return asset;
    }

	protected GameObject LoadInstance(int type, string name, string extraPath = "", Transform parent = null)
    {
        GameObject obj = LoadAsset<GameObject>(type, name, extraPath);
        GameObject ins = Object.Instantiate(obj);
        ins.name = obj.name;

		if (parent != null)
		{
			Transform trans = ins.transform;
			// SetParent keeps world values by default, so the prefab's local values are restored
			// after it.
			Vector3 localScale = trans.localScale;
			Quaternion localRotation = trans.localRotation;
			Vector3 localPosition = trans.localPosition;

			trans.SetParent(parent);

			trans.localScale = localScale;
			trans.localRotation = localRotation;
			trans.localPosition = localPosition;
		}

        return ins;
    }
}
