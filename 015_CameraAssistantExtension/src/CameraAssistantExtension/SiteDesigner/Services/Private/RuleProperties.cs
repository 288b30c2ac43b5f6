/*
 * Holds the key strings for rule properties, used both on existing rule items and on the method
 * items in the AddRule flow. A dotted key such as WithinTimeProfile.TimeProfile names a sub-value.
 * RulesConfigurationService sets that sub-value only after it has sent the parent flag and invoked
 * the method again. Action parameter keys of the form Start.<action>.<param> are built inside
 * RulesConfigurationService rather than listed here.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using CameraAssistantExtension.SiteDesigner.Services.Private;
using Telvonex.OptimizerCommon.Administration;
using VideoOS.ConfigurationAPI;

namespace CameraAssistantExtension.SiteDesigner.Services.Private
{
    [Localizable(false)]
    class RuleProperties
    {
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public static string Id => "Id";
        public static string Name => "Name";
        public static string Description => "Description";
        public static string StartRuleType => "StartRuleType";
        public static string StopRuleType => "StopRuleType";
        public static string Always => "Always";
        public static string WithinTimeProfile => "WithinTimeProfile";
        public static string SelectedWithinTimeProfile => "WithinTimeProfile.TimeProfile";
        public static string OutsideTimeProfile => "OutsideTimeProfile";
        public static string SelectedOutsideTimeProfile => "OutsideTimeProfile.TimeProfile";
        public static string TimeOfDayBetween => "TimeOfDayBetween";
        public static string TimeOfDayBetweenStartTime => "TimeOfDayBetween.StartTime";
        public static string TimeOfDayBetweenEndTime => "TimeOfDayBetween.EndTime";
        public static string DaysOfWeek => "DaysOfWeek";
        public static string DaysOfWeekDays => "DaysOfWeek.Days";
        /// <summary>
        /// Holds a comma-separated list of action names; GetActionByName splits on ',' to check
        /// that an action is listed.
        /// </summary>
        public static string StartActions => "StartActions";
        public static string StopActions => "StopActions";
        public static string StartEventGroup => "StartEventGroup";
        public static string StopEventGroup => "StopEventGroup";
        public static string StartEventType => "StartEventType";
        public static string StopEventType => "StopEventType";
        /// <summary>
        /// Holds a semicolon-separated list of source paths, the format GetEventSources splits and
        /// the add flows join.
        /// </summary>
        public static string StartEventSources => "StartEventSources";
        public static string StopEventSources => "StopEventSources";
    }
}
