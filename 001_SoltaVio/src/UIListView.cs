using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A plain list: Init makes one row per item from the row prefab under the content and hands
/// each row and its index to _updateItem. Set both callbacks before Init.
/// </summary>
public class UIListView : MonoBehaviour
{
	[SerializeField]
	GameObject _itemPrefab = null;
	[SerializeField]
	RectTransform _content = null;

	public Action<int, GameObject> _updateItem;
	public Func<int> _getItemCount;

	private List<GameObject> _items = new List<GameObject>();

	/// <summary>
	/// Rows made by an earlier Init are destroyed first.
	/// </summary>
	public void Init()
	{
		for (int i = 0; i < _items.Count; i++)
		{
			Destroy(_items[i]);
		}
		_items.Clear();

		int count = _getItemCount();
		for (int i = 0; i < count; i++)
		{
			GameObject item = Instantiate(_itemPrefab, _content, false);
			_items.Add(item);
			_updateItem(i, item);
		}
	}
}
