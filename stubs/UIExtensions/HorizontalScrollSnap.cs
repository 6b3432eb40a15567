// Replacement for Unity UI Extensions' HorizontalScrollSnap (the library is not served): only the members the
// game calls, and GoToScreen for the host's `page` command. Pages change at once; nothing scrolls.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions
{
	public class HorizontalScrollSnap : MonoBehaviour
	{
		[Serializable]
		public class SelectionPageChangedEvent : UnityEvent<int> { }

		[SerializeField] int _currentPage;
		// The host adds the scene's listener (UITutorial.OnChangedValue, UIIntroduceVR.OnChangeValue) here.
		public SelectionPageChangedEvent OnSelectionPageChangedEvent = new SelectionPageChangedEvent();

		public int CurrentScreen() { return _currentPage; }

		public void GoToScreen(int screenIndex)
		{
			if (screenIndex == _currentPage) return;
			_currentPage = screenIndex;
			OnSelectionPageChangedEvent.Invoke(screenIndex);
		}
	}
}
