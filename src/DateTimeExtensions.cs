/*
 * Formats a TimeSpan by building a DateTime from its absolute ticks, prefixing "-" when the span
 * is negative.
 */
using System;

public static class DateTimeExtensions
{
	public static string ToString(this TimeSpan timeSpan, string format)
	{
		var ticks = timeSpan.Ticks;
		var sign = string.Empty;
		if (ticks < 0)
		{
			sign = "-";
			ticks = -ticks;
		}
		return sign + new DateTime(ticks).ToString(format);
	}
}
