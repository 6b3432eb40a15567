// Replacement for Unity UI Extensions' VRInputModule (the library is not served): only the members the game
// calls. There is no pointer highlight; a submit clicks the object's Button.
namespace UnityEngine.UI.Extensions
{
	public static class VRInputModule
	{
		public static Vector3 cursorPosition;

		public static void PointerEnter(GameObject obj) { }
		public static void PointerExit(GameObject obj) { }

		public static void PointerSubmit(GameObject obj)
		{
			Button button = obj.GetComponent<Button>();
			if (button != null && button.isActiveAndEnabled) button.onClick.Invoke();
		}
	}
}
