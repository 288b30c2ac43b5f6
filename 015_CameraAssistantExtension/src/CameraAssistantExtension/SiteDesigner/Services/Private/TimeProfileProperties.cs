/*
 * Central list of the parameter names that TimeProfileConfigurationService sets on configuration
 * API method nodes, so each key string is written once.
 */
namespace CameraAssistantExtension.SiteDesigner.Services.Private
{
    using VideoOS.ConfigurationAPI;

    /// <summary>
    /// Each static property returns a fixed key string equal to its own name. The
    /// Localizable(false) attribute marks these strings as not for translation.
    /// </summary>
    [System.ComponentModel.Localizable(false)]
    internal class TimeProfileProperties
    {
        /// <summary>
        /// Name, Description and TimeProfileType are the parameters AddTimeProfile fills on the new
        /// profile node.
        /// </summary>
        public static string Name
        {
            get { return "Name"; }
        }

        public static string Description
        {
            get { return "Description"; }
        }

        public static string TimeProfileType
        {
            get { return "TimeProfileType"; }
        }

        /// <summary>
        /// Subject and the Recurrence keys below are the parameters AddRecurringAppointment fills,
        /// one per method argument. Changing a returned string changes which API parameter receives
        /// that value.
        /// </summary>
        public static string Subject
        {
            get { return "Subject"; }
        }

        public static string AppointmentRootId
        {
            get { return "AppointmentRootId"; }
        }

        /// <summary>
        /// Occurrence keys carry each occurrence's start time and duration. Pattern keys carry
        /// frequency, interval, weekdays, day, month, occurrence in month and pattern type. Range
        /// keys carry the series start and end dates, limit type and maximum count.
        /// </summary>
        public static string RecurrenceOccurrenceStartTime
        {
            get { return "RecurrenceOccurrenceStartTime"; }
        }

        public static string RecurrenceOccurrenceDuration
        {
            get { return "RecurrenceOccurrenceDuration"; }
        }

        public static string RecurrencePatternFrequency
        {
            get { return "RecurrencePatternFrequency"; }
        }

        public static string RecurrencePatternInterval
        {
            get { return "RecurrencePatternInterval"; }
        }

        public static string RecurrencePatternDaysOfWeek
        {
            get { return "RecurrencePatternDaysOfWeek"; }
        }

        public static string RecurrencePatternDayOfMonth
        {
            get { return "RecurrencePatternDayOfMonth"; }
        }

        public static string RecurrencePatternMonthOfYear
        {
            get { return "RecurrencePatternMonthOfYear"; }
        }

        public static string RecurrencePatternOccurrenceOfDayInMonth
        {
            get { return "RecurrencePatternOccurrenceOfDayInMonth"; }
        }

        public static string RecurrencePatternType
        {
            get { return "RecurrencePatternType"; }
        }

        public static string RecurrenceRangeStartDate
        {
            get { return "RecurrenceRangeStartDate"; }
        }

        public static string RecurrenceRangeEndDate
        {
            get { return "RecurrenceRangeEndDate"; }
        }

        public static string RecurrenceRangeLimit
        {
            get { return "RecurrenceRangeLimit"; }
        }

        public static string RecurrenceRangeMaxOccurrences
        {
            get { return "RecurrenceRangeMaxOccurrences"; }
        }
    }
}
