// Stand-in for the VMS SDK (VideoOS.*): a recurring appointment of a time profile (site file): its first
// occurrence, pattern (frequency, interval, days) and range. See the README.
using System;
using Newtonsoft.Json.Linq;

namespace VideoOS.Platform.ConfigurationItems
{
    public class TimeProfileAppointmentRecurChildItem : IConfigurationChildItem
    {
        internal TimeProfileAppointmentRecurChildItem(JObject json)
        {
            DisplayName = (string)json["name"];
            StartDateTime = (DateTime)json["start"];
            EndDateTime = (DateTime)json["end"];
            RecurrencePatternFrequency = (string)json["frequency"];
            RecurrencePatternInterval = (int?)json["interval"] ?? 1;
            RecurrencePatternType = (string)json["patternType"];
            RecurrencePatternDaysOfWeek = (int?)json["daysOfWeek"] ?? 0;
            RecurrencePatternDayOfMonth = (int?)json["dayOfMonth"] ?? 0;
            RecurrencePatternMonthOfYear = (int?)json["monthOfYear"] ?? 0;
            RecurrencePatternOccurrenceOfDayInMonth = (string)json["occurrenceOfDayInMonth"];
            RecurrenceRangeLimit = (string)json["rangeLimit"] ?? "NoLimit";
            RecurrenceRangeMaxOccurrences = (int?)json["maxOccurrences"] ?? 0;
            RecurrenceRangeEndDate = (DateTime?)json["rangeEnd"] ?? DateTime.MaxValue;
        }

        public string DisplayName { get; }
        public DateTime StartDateTime { get; }
        public DateTime EndDateTime { get; }
        /// <summary>"Daily", "Weekly", "Monthly" or "Yearly".</summary>
        public string RecurrencePatternFrequency { get; }
        public int RecurrencePatternInterval { get; }
        /// <summary>"Explicit" (a day of the month) or "Calculated" (e.g. the first Monday).</summary>
        public string RecurrencePatternType { get; }
        /// <summary>Bit mask, Sunday = 1 up to Saturday = 64.</summary>
        public int RecurrencePatternDaysOfWeek { get; }
        public int RecurrencePatternDayOfMonth { get; }
        public int RecurrencePatternMonthOfYear { get; }
        /// <summary>"First", "Second", "Third", "Fourth" or "Last".</summary>
        public string RecurrencePatternOccurrenceOfDayInMonth { get; }
        /// <summary>"NoLimit", "LimitByNumberOfOccurrences" or "LimitByDate".</summary>
        public string RecurrenceRangeLimit { get; }
        public int RecurrenceRangeMaxOccurrences { get; }
        public DateTime RecurrenceRangeEndDate { get; }
    }
}
