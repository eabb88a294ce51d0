using System;

public static class DateTimeExtensions
{
	public static string ToString(this TimeSpan timeSpan, string format)
	{
		var ticks = timeSpan.Ticks;
		var dateText = string.Empty;
		if (ticks < 0)
		{
			dateText = "-";
			ticks = -ticks;
		}
		return dateText + new DateTime(ticks).ToString(format);
	}
}
