/*
 * Plays the start animation with copies of the given monster prefabs placed in the origin slots.
 * When the animator reports completion, it runs the caller's callback once and destroys the
 * copies.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class StartView : MonoBehaviour
{
	[SerializeField]
	Animator			_anim;
	[SerializeField]
	AnimCallback		_animCallback;
	Action				_callback;
	[SerializeField]
	List<Transform>		_origin = new List<Transform>();
	List<GameObject>	_monsters = new List<GameObject>();

	/// <summary>
	/// Requires _origin to have at least list.Count slots, since the i-th prefab goes under
	/// _origin[i].
	/// </summary>
	public void Set(List<GameObject> list, Action callback) 
	{
		Destroy();

		for (int i = 0; i < list.Count; ++i)
		{
			GameObject obj = UnityEngine.Object.Instantiate(list[i], _origin[i], false);
			obj.SetActive (true);
			obj.transform.position = Vector3.zero;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.rotation = Quaternion.identity;
			EnemyAIController controller = obj.GetComponent<EnemyAIController>();
			if (controller != null)
			{
				// Turning off the AI keeps the copy as a static display figure.
				controller.enabled = false;
			}
			LayerUtil.SetLayer(obj.transform, LayerMask.NameToLayer("UI(3D)Persp"), true);
			_monsters.Add(obj);
		}

		_anim.Play("run", -1, 0.0f);
		// Removing before adding keeps a single subscription when Set is called repeatedly.
		_animCallback.Callback -= OnComplate;
		_animCallback.Callback += OnComplate;
		_callback = callback;
	}

	public void OnComplate(string s)
	{
		if (_callback != null)
		{
			_callback();
		}
		Destroy();
	}

	public void Destroy()
	{
		for (int i = 0; i < _monsters.Count; ++i)
		{
			UnityEngine.Object.Destroy(_monsters[i]);
		}
		_monsters.Clear();
		// Dropping the callback makes any later completion event a no-op until Set runs again.
		_callback = null;
	}
}
