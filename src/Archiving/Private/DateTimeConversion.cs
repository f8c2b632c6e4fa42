/*
 * Unpacks timestamps in the MS-DOS packed date and time format into DateTime values, either from
 * one combined 32-bit value or from separate date and time words.
 */
using System;

namespace Siemens.Automation.Archiving.Private
{
	internal static class DateTimeConversion
	{
		internal static DateTime ToDateTime(ulong dosDate)
		{
			// The high 16 bits hold the date and the low 16 bits hold the time.
			var date = (int)(dosDate >> 16);
			var time = (int)(dosDate & 0xFFFF);

			return ToDateTime(date, time);
		}

		internal static DateTime ToDateTime(int date, int time)
		{
			int year = (date >> 9) + 1980;
			int month = (date >> 5) & 0xF;
			int day = date & 0x1F;
			int hour = time >> 11;
			int minute = (time & 0x7E0) >> 5;
			// Seconds are stored in two-second units, so time 29642 gives 14 hours, 30 minutes and
			// 10 * 2 = 20 seconds. A zero month or day field makes the DateTime constructor throw.
			int second = (time & 0x1F) * 2;
			return new DateTime(year, month, day, hour, minute, second);
		}
	}
}
