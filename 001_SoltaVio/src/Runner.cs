using UnityEngine;

namespace Runner
{
	/// <summary>
	/// A map coordinate; UIGame only keeps a list of them.
	/// </summary>
	public class Coord
	{
	}

	/// <summary>
	/// Local notifications. Nothing schedules one, so Init only notes the start.
	/// </summary>
	public static class LocalPush
	{
		public static void Init()
		{
			Debug.Log("LocalPush Init");
		}
	}
}
