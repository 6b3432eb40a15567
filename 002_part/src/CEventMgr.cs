/*
 * Broadcasts integer-typed events with any number of arguments to every registered listener in
 * registration order, then logs the event type and its arguments.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class CEventMgr : MonoBehaviour
{
	protected List<IEventListener> _listenerList = new List<IEventListener>();

	public void AddEventListener(IEventListener handler)
	{
		_listenerList.Add(handler);
	}

	public void RemoveEventListener(IEventListener handler)
	{
		_listenerList.Remove(handler);
	}

	public void SendEvent(int type, params object[] values)
	{
		for (int i = 0; i < _listenerList.Count; i++)
		{
			_listenerList[i].OnEvent(type, values);
		}

		// The log is built after dispatch; e.g. type 3 with values 5 and "a" logs "Send Event:3 5
		// a ".
		StringBuilder str = new StringBuilder();
		str.AppendFormat("Send Event:{0} ", type);
		for (int i = 0; i < values.Length; i++)
		{
			str.Append(values[i]);
			str.Append(" ");
		}
		Debug.Log(str.ToString());
	}

	public List<IEventListener> GetListenerList()
	{
		return _listenerList;
	}
}
