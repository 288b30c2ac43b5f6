/*
 * Weekday bit flags, Sunday lowest, that combine with bitwise OR.
 */
using System;

namespace Telvonex.EventServer.SecureEntry.Util
{
	[Flags]
	internal enum TimeProfileWeekdays : int
	{
		Sunday = 0b_00000001,
		Monday = 0b_00000010,
		Tuesday = 0b_00000100,
		Wednesday = 0b_00001000,
		Thursday = 0b_00010000,
		Friday = 0b_00100000,
		Saturday = 0b_01000000,
		/// <summary>
		/// Equals all seven day bits ORed together.
		/// </summary>
		AllDays = 0b_01111111
	}
}
