using System;

public static class TimeUtil
{
	/// <summary>
	/// Unix seconds (UTC) to the local date and time.
	/// </summary>
	public static DateTime UnixTimeStampToDateTime(int unixTimeStamp)
	{
		return DateTimeOffset.FromUnixTimeSeconds(unixTimeStamp).LocalDateTime;
	}
}
