// Stand-in for UnityEngine.UI's Button (the engine is not rebuilt): only the members the game calls. A click is
// onClick.Invoke(), which the host does for its `click` command.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Button : MonoBehaviour
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick; } }
	}
}
