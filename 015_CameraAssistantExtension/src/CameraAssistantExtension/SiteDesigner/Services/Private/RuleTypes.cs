/*
 * Gives the two values sent as StartRuleType and StopRuleType, choosing between an event-triggered
 * rule and an interval rule.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using CameraAssistantExtension.SiteDesigner.Services.Private;
using Telvonex.OptimizerCommon.Administration;
using VideoOS.ConfigurationAPI;

namespace CameraAssistantExtension.SiteDesigner.Services.Private
{
    [Localizable(false)]
    class RuleTypes
    {
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public static string Event => "Event rule type";
        public static string Interval => "Interval rule type";
    }
}
