// Stand-in for UnityEngine's immediate-mode GUI (the engine is not rebuilt): only the members the game calls.
// Nothing is drawn: what OnGUI draws in a frame is recorded, and the host asks for a button's click.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		static readonly List<string> _drawn = new List<string>();
		static int _frame = -1;
		static string _click;
		static bool _clickSeen;

		// What was drawn in the last frame that drew anything, e.g. "Box: Scanning", "Button: Restart Scanning".
		public static IList<string> Drawn { get { return _drawn.AsReadOnly(); } }

		// For the host: in the next frame that draws, the button with this text reports a click.
		public static void Click(string text)
		{
			_click = text;
			_clickSeen = false;
		}

		public static void Box(Rect position, string text) { Draw("Box: " + text); }

		public static bool Button(Rect position, string text)
		{
			Draw("Button: " + text);
			if (_click == null || _click != text) return false;
			_click = null;
			return true;
		}

		static void Draw(string what)
		{
			if (_frame != Time.frameCount)
			{
				_frame = Time.frameCount;
				_drawn.Clear();
				if (_clickSeen) _click = null;
				_clickSeen = _click != null;
			}
			_drawn.Add(what);
		}
	}
}
