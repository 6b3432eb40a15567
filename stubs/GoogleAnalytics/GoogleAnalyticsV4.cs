// Stand-in for Google Analytics V4 for Unity (an analytics service, not rebuilt): each call only writes a Debug.Log line.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
	public void StartSession() { Debug.Log("GA StartSession"); }

	public void StopSession() { Debug.Log("GA StopSession"); }

	public void LogScreen(string title) { Debug.Log("GA LogScreen " + title); }

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		Debug.Log("GA LogEvent " + eventCategory + " " + eventAction + " " + eventLabel + " " + value);
	}
}
