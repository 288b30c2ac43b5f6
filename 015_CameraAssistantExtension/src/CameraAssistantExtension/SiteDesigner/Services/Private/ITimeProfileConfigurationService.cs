/*
 * Time profile configuration: add or remove a time profile in a folder, and add or remove
 * recurring appointments within a profile, with removals going by id.
 */
using VideoOS.ConfigurationAPI;

namespace CameraAssistantExtension.SiteDesigner.Services.Private
{
    internal interface ITimeProfileConfigurationService
    {
        void AddTimeProfile(ConfigurationItem timeProfileFolder, string name, string description, string timeProfileType);
        void RemoveTimeProfile(ConfigurationItem timeProfileFolder, string timeProfileId);
        /// <summary>
        /// Every recurrence field, the days-of-week bitmask and occurrence limits included, is
        /// passed as a string.
        /// </summary>
        void AddRecurringAppointment(ConfigurationItem timeProfile,
        string subject, string startTime, string duration, string frequency,
        string interval, string daysOfWeekBitmask, string dayOfMonth, string monthOfYear,
        string occurrenceOfDayInMonth, string patternType, string occurrenceStartDate,
        string occurrenceEndDate, string occurrenceLimitType, string maxOccurrences);
        void RemoveRecurringAppointment(ConfigurationItem timeProfile, string recurringAppointmentId);
    }
}
