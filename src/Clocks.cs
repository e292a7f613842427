using System;
using UnityEngine;

/// <summary>
/// The game's clock: the engine's time (clock at start plus game time run), so timers run on
/// with the game. time is in whole Unix seconds; hours are local hours of the day, as DateTime.Now's.
/// </summary>
public static class Clocks
{
	public static long time
	{
		get { return new DateTimeOffset(EngineHost.Now).ToUnixTimeSeconds(); }
	}

	/// <summary>
	/// "m:ss" below an hour, "h:mm:ss" from an hour on.
	/// </summary>
	public static string secToStr(float sec)
	{
		TimeSpan span = TimeSpan.FromSeconds((int)sec);
		if (span.TotalHours >= 1)
		{
			return string.Format("{0}:{1:00}:{2:00}", (int)span.TotalHours, span.Minutes, span.Seconds);
		}
		return string.Format("{0}:{1:00}", span.Minutes, span.Seconds);
	}

	/// <summary>
	/// Hours, minutes and seconds.
	/// </summary>
	public static int[] SecToArray(float sec)
	{
		TimeSpan span = TimeSpan.FromSeconds((int)sec);
		return new int[] { (int)span.TotalHours, span.Minutes, span.Seconds };
	}

	/// <summary>
	/// The last moment at hour:00 not later than date.
	/// </summary>
	public static DateTime TrimmedDate(DateTime date, int hour)
	{
		DateTime trimmed = date.Date.AddHours(hour);
		return trimmed > date ? trimmed.AddDays(-1) : trimmed;
	}

	/// <summary>
	/// The next of the hours to come (the earliest one tomorrow when today's have passed).
	/// </summary>
	public static int GetClosestHour(int[] hours)
	{
		int now = EngineHost.Now.ToLocalTime().Hour;
		int next = -1;
		int first = -1;
		foreach (int hour in hours)
		{
			if (hour > now && (next < 0 || hour < next))
			{
				next = hour;
			}
			if (first < 0 || hour < first)
			{
				first = hour;
			}
		}
		return next >= 0 ? next : first;
	}

	/// <summary>
	/// Time left until the coming hour:00.
	/// </summary>
	public static string HourToString(int hour)
	{
		DateTime now = EngineHost.Now.ToLocalTime();
		return secToStr((float)(TrimmedDate(now, hour).AddDays(1) - now).TotalSeconds);
	}
}
