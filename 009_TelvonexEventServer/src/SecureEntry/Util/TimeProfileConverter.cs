using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;

using Telvonex.LoggerRegistryConfig;

using VideoOS.Platform.ConfigurationItems;

namespace Telvonex.EventServer.SecureEntry.Util
{
	/// <summary>
	/// Utility class to convert the digitals 'Time Profile' schedules into corresponding
	/// representation of iCal format.
	/// </summary>
	[Localizable(false)]
	internal class TimeProfileConverter
	{
		private const string RecurrencePatternTypeCalculated = "Calculated"; // e.g. 'The first Monday of the month'.
		private const string RecurrencePatternTypeExplicit = "Explicit"; // e.g. 'The 13rd of the month'.

		private const string RecurrenceLimitNone = "NoLimit";
		private const string RecurrenceLimitByOccurrences = "LimitByNumberOfOccurrences";
		private const string RecurrenceLimitByDate = "LimitByDate";

		// ISO 8601 - Time of day value without time zone qualifier, see https://en.wikipedia.org/wiki/ISO_8601
		private const string DateTimeFormatIso8601Local = "yyyyMMddTHHmmss";

		/// <summary>
		/// Determines whether the given time profile entry can be converted to the corresponding target schedule
		/// representation.
		/// </summary>
		/// <remarks> Note that the target schedule representation (GUARD API 'Schedule') apply schedule on local times.
		/// The only time profile entries that qualify to be converted are calendar profiles (time profiles)
		/// that applies to local times. </remarks>
		/// <param name="timeProfile">Rule to check.</param>
		/// <returns>True if, and only if, the 'Rule' can be converted to the target representation.</returns>
		public static bool CanConvert(TimeProfile timeProfile)
		{
			if (timeProfile.TimeProfileType != "Calendar")
			{
				return false;
			}

			if (string.IsNullOrEmpty(((VideoOS.Platform.ConfigurationItems.IConfigurationChildItem)timeProfile).DisplayName))
			{
				return false;
			}

			if (timeProfile.TimeProfileAppointmentRootChildItems.Count == 0 && timeProfile.TimeProfileAppointmentRecurChildItems.Count == 0)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Converts the 'Time Profile' entry to corresponding iCal representation.
		/// </summary>
		/// <remarks> Note that the target schedule representation (GUARD API 'Schedule') apply schedule on local times.
		/// The only time profile entries that qualify to be converted are calendar profiles (time profiles)
		/// that applies to local times. </remarks>
		/// <param name="timeProfile">Time profile to convert.</param>
		/// <returns>iCalendar representation, or empty string upon failure to convert.</returns>
		internal static string ToICal(TimeProfile timeProfile)
		{
			var sb = new StringBuilder();
			var eventIndex = 0;
			var allEventsConverted = true;

			if (!CanConvert(timeProfile))
			{
				return string.Empty;
			}

			AppendScheduleHeader(sb, ((VideoOS.Platform.ConfigurationItems.IConfigurationChildItem)timeProfile).DisplayName);

			foreach (var singleEvent in timeProfile.TimeProfileAppointmentRootChildItems)
			{
				AppendSingleEvent(sb, singleEvent, GetEventIdValue(timeProfile, eventIndex++));
			}

			foreach (var recurringEvent in timeProfile.TimeProfileAppointmentRecurChildItems)
			{
				// Recurring events take indexes after all single events, so each UID stays unique
				// within the profile in the form "<profile id>-<index>".
				if(!TryAppendRecurringEvent(sb, recurringEvent, GetEventIdValue(timeProfile, eventIndex++)))
				{
					allEventsConverted = false;
					break;
				}
			}

			// A single unsupported recurring event makes the whole profile return empty, and
			// callers drop empty calendars, so one bad appointment excludes the whole schedule.
			if (!allEventsConverted)
			{
				// If conversion of a time profile event failed, stop converting the schedule.
				return string.Empty;
			}

			AppendFooter(sb);
			return sb.ToString();
		}

		private static void AppendSingleEvent(StringBuilder sb, TimeProfileAppointmentRootChildItem singleEvent, string eventId)
		{
			// An all-day event ends at midnight after its last day, so DTEND is exclusive; for
			// example an all-day event ending on the 5th becomes 00:00 on the 6th.
			var endDateTime = singleEvent.AllDayEvent
				? singleEvent.EndDateTime.AddDays(1).Date
				: singleEvent.EndDateTime;

			sb.AppendLine(GetEventHeader(eventId, singleEvent.StartDateTime, endDateTime));
			sb.AppendLine("END:VEVENT");
		}

		private static bool TryAppendRecurringEvent(StringBuilder sb, TimeProfileAppointmentRecurChildItem recurringEvent, string eventId)
		{
			try
			{
				var recurrenceAttributes = GetRecurrenceAttributes(recurringEvent);
				// An empty attribute string counts as failure, so no VEVENT is written without an
				// RRULE.
				if (!string.IsNullOrEmpty(recurrenceAttributes))
				{
					sb.AppendLine(GetEventHeader(eventId, recurringEvent.StartDateTime, recurringEvent.EndDateTime));
					sb.AppendLine($"RRULE:FREQ={recurrenceAttributes}");
					sb.AppendLine("END:VEVENT");

					return true;
				}
			}
			catch (TimeProfileFormatException exception)
			{
				Log.Warn("Time Profile appointment '" + ((VideoOS.Platform.ConfigurationItems.IConfigurationChildItem)recurringEvent).DisplayName + "' format not supported: " + exception.Message);
			}
			return false;
		}

		private static string GetRecurrenceAttributes(TimeProfileAppointmentRecurChildItem recurringEvent)
		{
			var attributes = new List<string>
			{
				GetFreqAttribute(recurringEvent),
				GetRecurrenceIntervalAttribute(recurringEvent),
				GetEndOfRecurrenceAttribute(recurringEvent)
			};

			// Empty parts are dropped so no stray ";" appears, for example
			// "WEEKLY;BYDAY=MO,WE;INTERVAL=2;COUNT=5".
			return string.Join(";", attributes.Where(s=> !string.IsNullOrEmpty(s)));
		}

		private static string GetFreqAttribute(TimeProfileAppointmentRecurChildItem recurringEvent)
		{
			switch (recurringEvent.RecurrencePatternFrequency)
			{
				case "Daily":
					return "DAILY";

				case "Weekly":
					var byDayAttribute = GetWeeklyRecurrenceAttribute(recurringEvent);
					return !string.IsNullOrEmpty(byDayAttribute) ? $"WEEKLY;{byDayAttribute}" : "WEEKLY";

				case "Monthly":
					var byMonthNumberAttribute = GetMonthlyRecurrenceAttribute(recurringEvent);
					return !string.IsNullOrEmpty(byMonthNumberAttribute) ? $"MONTHLY;{byMonthNumberAttribute}" : "MONTHLY";

				case "Yearly":
					var byMonthAttribute = GetYearlyRecurrenceAttribute(recurringEvent);
					return !string.IsNullOrEmpty(byMonthAttribute) ? $"YEARLY;{byMonthAttribute}" : "YEARLY";

				default:
					throw new TimeProfileFormatException($"Unsupported frequency pattern: {recurringEvent.RecurrencePatternFrequency}");
			}
		}

		private static string GetRecurrenceIntervalAttribute(TimeProfileAppointmentRecurChildItem recurringEvent)
		{
			// An interval of 1 is the iCalendar default, and zero or negative values are left out
			// the same way.
			if (recurringEvent.RecurrencePatternInterval <= 1)
			{
				return string.Empty;
			}

			return $"INTERVAL={recurringEvent.RecurrencePatternInterval}";
		}

		private static string GetEndOfRecurrenceAttribute(TimeProfileAppointmentRecurChildItem recurringEvent)
		{
			switch (recurringEvent.RecurrenceRangeLimit)
			{
				case RecurrenceLimitNone:
					return string.Empty;

				case RecurrenceLimitByOccurrences:
					return $"COUNT={recurringEvent.RecurrenceRangeMaxOccurrences}";

				case RecurrenceLimitByDate:
					return "UNTIL=" + Format(recurringEvent.RecurrenceRangeEndDate);

				default:
					throw new TimeProfileFormatException($"Unsupported recurrence range limit: {recurringEvent.RecurrenceRangeLimit}");
			}
		}

		private static string GetWeeklyRecurrenceAttribute(TimeProfileAppointmentRecurChildItem recurringEvent)
		{
			// Only an exact match of all seven bits counts as the whole week; other values go
			// through the per-day list.
			if(IsBitmaskAllWeek(recurringEvent.RecurrencePatternDaysOfWeek))
			{
				// If the pattern is every weekday, simply do not include the BYDAY attribute.
				return string.Empty;
			}

			var resultByDayString = "BYDAY=";
			var weekdayPrefixes = GetWeekdayPrefixesByBitmask(recurringEvent.RecurrencePatternDaysOfWeek);
			foreach (var weekdayPrefix in weekdayPrefixes)
			{
				resultByDayString += weekdayPrefix;

				// IndexOf looks up by value, which is correct here because each prefix occurs at
				// most once in the list.
				var isLastItem = weekdayPrefixes.IndexOf(weekdayPrefix) == weekdayPrefixes.Count - 1;
				if (!isLastItem)
				{
					resultByDayString += ",";
				}
			}

			return resultByDayString;
		}

		private static string GetMonthlyRecurrenceAttribute(TimeProfileAppointmentRecurChildItem recurringEvent)
		{
			switch (recurringEvent.RecurrencePatternType)
			{
				case RecurrencePatternTypeExplicit:
					// An explicit pattern is for example 'Every 13rd day of the month'.
					return $"BYMONTHDAY={recurringEvent.RecurrencePatternDayOfMonth}";

				case RecurrencePatternTypeCalculated:
					// A calculated pattern is for example 'Every first Tuesday of the month'.
					var weekNumberValueMonthly = GetWeekNumberValueOfMonth(recurringEvent);
					var weekdayPrefixesMonthly = GetWeekdayPrefixesByBitmask(recurringEvent.RecurrencePatternDaysOfWeek);
					// With an empty bitmask the count is zero and First() throws
					// InvalidOperationException, which is not caught as a format error.
					if (weekdayPrefixesMonthly.Count <= 1)
					{
						return "BYDAY=" + weekNumberValueMonthly + weekdayPrefixesMonthly.First();
					}
					break;

				default:
					throw new TimeProfileFormatException($"Unsupported monthly recurrence type: {recurringEvent.RecurrencePatternType}");
			}
			// Reached only when a calculated pattern names more than one weekday.
			throw new TimeProfileFormatException("Monthly recurrence supports only one weekday.");
		}

		private static string GetYearlyRecurrenceAttribute(TimeProfileAppointmentRecurChildItem recurringEvent)
		{
			switch (recurringEvent.RecurrencePatternType)
			{
				case RecurrencePatternTypeExplicit:
					// An explicit pattern is for example 'Every 13rd of 5th month'.
					return $"BYMONTH={recurringEvent.RecurrencePatternMonthOfYear}" +
						   $";BYMONTHDAY={recurringEvent.RecurrencePatternDayOfMonth}";

				case RecurrencePatternTypeCalculated:
					// A calculated pattern is for example 'Every first Tuesday of aug'.
					var weekNumberValueYearly = GetWeekNumberValueOfMonth(recurringEvent);
					var weekdayPrefixesYearly = GetWeekdayPrefixesByBitmask(recurringEvent.RecurrencePatternDaysOfWeek);
					// As with the monthly case, an empty bitmask makes First() throw
					// InvalidOperationException rather than a format error.
					if (weekdayPrefixesYearly.Count <= 1)
					{
						return $"BYMONTH={recurringEvent.RecurrencePatternMonthOfYear}" +
						       ";BYDAY=" + weekNumberValueYearly + weekdayPrefixesYearly.First();
					}
					break;

				default:
					throw new TimeProfileFormatException($"Unsupported yearly recurrence type: {recurringEvent.RecurrencePatternType}");
			}
			throw new TimeProfileFormatException("Yearly recurrence supports only one weekday.");
		}

		private static string GetWeekNumberValueOfMonth(TimeProfileAppointmentRecurChildItem recurringEvent)
		{
			var occurrenceInMonth = recurringEvent.RecurrencePatternOccurrenceOfDayInMonth;
			switch (occurrenceInMonth)
			{
				case "First":
					return "1";

				case "Second":
					return "2";

				case "Third":
					return "3";

				case "Fourth":
					return "4";

				// In iCalendar, -1 in BYDAY means the last such weekday of the month.
				case "Last":
					return "-1";

				default:
					throw new TimeProfileFormatException($"Unsupported week number: {occurrenceInMonth}");
			}
		}

		private static string Format(DateTime dateTime)
		{
			// Invariant culture keeps the digits and separators the same whatever the server
			// locale is.
			return dateTime.ToString(DateTimeFormatIso8601Local, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Converts the bit mask (sum of bitwise values) to the list of corresponding
		/// iCal weekday prefixes, e.g. { "MO", "TU", "WE" }.
		/// </summary>
		/// <param name="daysOfWeekAsBitmask">Days of week represented as bitmask.</param>
		/// <returns>Collection of weekday prefixes.</returns>
		private static List<string> GetWeekdayPrefixesByBitmask(int daysOfWeekAsBitmask)
		{
			var byDayList = new List<string>();
			var bitmask = (TimeProfileWeekdays) daysOfWeekAsBitmask;

			// Days are added in Sunday-to-Saturday order, whatever order the flags were set in.
			if (bitmask.HasFlag(TimeProfileWeekdays.Sunday))
			{
				byDayList.Add("SU");
			}

			if (bitmask.HasFlag(TimeProfileWeekdays.Monday))
			{
				byDayList.Add("MO"); // Capital for MOnday
			}

			if (bitmask.HasFlag(TimeProfileWeekdays.Tuesday))
			{
				byDayList.Add("TU");
			}

			if (bitmask.HasFlag(TimeProfileWeekdays.Wednesday))
			{
				byDayList.Add("WE");
			}

			if (bitmask.HasFlag(TimeProfileWeekdays.Thursday))
			{
				byDayList.Add("TH"); // Capital for THursday
			}

			if (bitmask.HasFlag(TimeProfileWeekdays.Friday))
			{
				byDayList.Add("FR");
			}

			if (bitmask.HasFlag(TimeProfileWeekdays.Saturday))
			{
				byDayList.Add("SA");
			}

			return byDayList;
		}

		private static bool IsBitmaskAllWeek(int daysOfWeekAsBitmask)
		{
			// 127 means all seven weekday bits are set.
			return daysOfWeekAsBitmask == (int)TimeProfileWeekdays.AllDays;
		}

		/// <summary>
		/// Appends the header part, as defined by the iCal specification.
		/// </summary>
		/// <param name="sb">StringBuilder to construct string.</param>
		/// <param name="name">Name of schedule to add to story.</param>
		private static void AppendScheduleHeader(StringBuilder sb, string name)
		{
			sb.AppendLine("BEGIN:VCALENDAR");
			sb.AppendLine("VERSION:2.0");
			sb.AppendLine("PRODID:-//Telvonex Communications//NONSGML Optimizer//EN");
			sb.AppendLine("SUMMARY:" + name);
		}

		private static string GetEventHeader(string eventId, DateTime startDateTime, DateTime endDateTime)
		{
			var sb = new StringBuilder();
			sb.AppendLine("BEGIN:VEVENT");
			sb.AppendLine("UID:" + eventId);
			// DTSTAMP uses UTC while DTSTART and DTEND are written as local time, and neither
			// carries a zone suffix.
			sb.AppendLine("DTSTAMP:" + Format(DateTime.UtcNow));
			sb.AppendLine("DTSTART:" + Format(startDateTime));
			sb.AppendLine("DTEND:" + Format(endDateTime));
			return sb.ToString();
		}

		private static void AppendFooter(StringBuilder sb)
		{
			sb.AppendLine("END:VCALENDAR");
		}

		private static string GetEventIdValue(TimeProfile timeProfile, int eventIndex)
		{
			return $"{timeProfile.Id}-{eventIndex}";
		}
	}

	[Serializable]
	internal class TimeProfileFormatException : Exception
	{
		public TimeProfileFormatException(string message)
			: base(message)
		{
		}
	}
}
