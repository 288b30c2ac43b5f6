/*
 * Creates and removes time profiles and their recurring appointments on one site through the
 * configuration API. Each operation follows the same sequence: invoke the method on a parent item
 * to get a parameter node, set that node's parameters, invoke the method again on the filled node,
 * then read the result's State property. Only the value Success returns normally. Any other state,
 * or a missing State property, raises an Exception whose message includes the result item.
 * ServiceSiteId, InvokeMethod and SetParameter come from BaseConfigurationService.
 */
using System;
using System.Linq;
using Telvonex.OptimizerCommon.Administration;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

namespace CameraAssistantExtension.SiteDesigner.Services.Private
{
    [System.ComponentModel.Localizable(false)]
    internal class TimeProfileConfigurationService : BaseConfigurationService, ITimeProfileConfigurationService
    {
        /// <summary>
        /// The site id goes to the base class, and each call below targets ServiceSiteId.
        /// </summary>
        public TimeProfileConfigurationService(ServerId siteId) : base(siteId)
        {
        }

        public void AddTimeProfile(ConfigurationItem timeProfileFolder, string name, string description, string timeProfileType)
        {
            // The first call on the folder returns the node whose parameters describe the new
            // profile. Parameters must be set on this node before the second invocation, or they
            // are not part of the request.
            var addTimeProfileNode = InvokeMethod(ServiceSiteId, timeProfileFolder, AddTimeProfileMethod);

            SetParameter(addTimeProfileNode, TimeProfileProperties.Name, name);
            // A null description is sent as an empty string.
            SetParameter(addTimeProfileNode, TimeProfileProperties.Description, description ?? string.Empty);
            SetParameter(addTimeProfileNode, TimeProfileProperties.TimeProfileType, timeProfileType);

            // The second invocation runs the method on the filled node and returns a result item
            // whose State property reports the outcome.
            var addTimeProfileResult = InvokeMethod(ServiceSiteId, addTimeProfileNode, AddTimeProfileMethod, false);
            var resultProperty = addTimeProfileResult.Properties.FirstOrDefault(p => p.Key == "State");

            if (resultProperty != null && resultProperty.Value == "Success")
            {
                return;
            }

            // Reached when State is missing or is not Success. The result item's text goes into
            // the message so the server's answer is visible to the caller.
            throw new Exception(String.Format("Failed to add time profile: {0}", addTimeProfileResult));
        }

        public void RemoveTimeProfile(ConfigurationItem timeProfileFolder, string timeProfileId)
        {
            ConfigurationItem removeTimeProfileNode = InvokeMethod(ServiceSiteId, timeProfileFolder, RemoveTimeProfileMethod);

            // ItemSelection carries the id of the profile to delete. It must be set before the
            // node is invoked.
            SetParameter(removeTimeProfileNode, "ItemSelection", timeProfileId);

            ConfigurationItem removeTimeProfileResult = InvokeMethod(ServiceSiteId, removeTimeProfileNode, RemoveTimeProfileMethod, false);
            Property resultProperty = removeTimeProfileResult.Properties.FirstOrDefault(p => p.Key == "State");

            if (resultProperty != null && resultProperty.Value == "Success")
            {
                return;
            }

            throw new Exception(String.Format("Failed to remove time profile: {0}", removeTimeProfileResult));
        }

        /// <summary>
        /// Each name selects the configuration API method both when fetching the parameter node and
        /// when running it, so both InvokeMethod calls of an operation must use the same name.
        /// </summary>
        public static readonly string AddTimeProfileMethod = "AddTimeProfile";
        public static readonly string RemoveTimeProfileMethod = "RemoveTimeProfile";
        public static readonly string AddRecurringAppointmentMethod = "AddRecurringAppointment";
        public static readonly string RemoveRecurringAppointmentMethod = "RemoveRecurringAppointment";

        public void AddRecurringAppointment(ConfigurationItem timeProfile, string subject, string startTime, string duration,
                                            string frequency, string interval, string daysOfWeekBitmask,
                                            string dayOfMonth, string monthOfYear, string occurrenceOfDayInMonth,
                                            string patternType, string occurrenceStartDate, string occurrenceEndDate,
                                            string occurrenceLimitType, string maxOccurrences)
        {
            // The node comes from the time profile itself, so the appointment is added under that
            // profile. All recurrence values pass through as strings unchanged and are not checked
            // here.
            ConfigurationItem addReApNode = InvokeMethod(ServiceSiteId, timeProfile, AddRecurringAppointmentMethod);

            SetParameter(addReApNode, TimeProfileProperties.Subject, subject);
            SetParameter(addReApNode, TimeProfileProperties.RecurrenceOccurrenceStartTime, startTime);
            SetParameter(addReApNode, TimeProfileProperties.RecurrenceOccurrenceDuration, duration);
            SetParameter(addReApNode, TimeProfileProperties.RecurrencePatternFrequency, frequency);
            SetParameter(addReApNode, TimeProfileProperties.RecurrencePatternInterval, interval);
            SetParameter(addReApNode, TimeProfileProperties.RecurrencePatternDaysOfWeek, daysOfWeekBitmask);
            SetParameter(addReApNode, TimeProfileProperties.RecurrencePatternDayOfMonth, dayOfMonth);
            SetParameter(addReApNode, TimeProfileProperties.RecurrencePatternMonthOfYear, monthOfYear);
            SetParameter(addReApNode, TimeProfileProperties.RecurrencePatternOccurrenceOfDayInMonth, occurrenceOfDayInMonth);
            SetParameter(addReApNode, TimeProfileProperties.RecurrencePatternType, patternType);
            SetParameter(addReApNode, TimeProfileProperties.RecurrenceRangeStartDate, occurrenceStartDate);
            SetParameter(addReApNode, TimeProfileProperties.RecurrenceRangeEndDate, occurrenceEndDate);
            SetParameter(addReApNode, TimeProfileProperties.RecurrenceRangeLimit, occurrenceLimitType);
            SetParameter(addReApNode, TimeProfileProperties.RecurrenceRangeMaxOccurrences, maxOccurrences);
            // Runs only after all fourteen parameters are set on the node, so every recurrence
            // value is part of the request.
            ConfigurationItem addReApResult = InvokeMethod(ServiceSiteId, addReApNode, AddRecurringAppointmentMethod, false);
            Property resultProperty = addReApResult.Properties.FirstOrDefault(p => p.Key == "State");

            if (resultProperty != null && resultProperty.Value == "Success")
            {
                return;
            }

            throw new Exception(String.Format("Failed to add time profile: {0}", addReApResult));
        }

        public void RemoveRecurringAppointment(ConfigurationItem timeProfile, string recurringAppointmentId)
        {
            ConfigurationItem remReApNode = InvokeMethod(ServiceSiteId, timeProfile, RemoveRecurringAppointmentMethod);

            // Selects the appointment to remove by its id before the method runs.
            SetParameter(remReApNode, "ItemSelection", recurringAppointmentId, false);
            ConfigurationItem remReApResult = InvokeMethod(ServiceSiteId, remReApNode, RemoveRecurringAppointmentMethod, false);
            Property resultProperty = remReApResult.Properties.FirstOrDefault(p => p.Key == "State");

            if (resultProperty != null && resultProperty.Value == "Success")
            {
                return;
            }

            throw new Exception(String.Format("Failed to remove recurring appointment: {0}", remReApResult));
        }
    }
}
