using System;
using VideoOS.Platform.RuleAction;

namespace Telvonex.OptimizerCommon.Actions
{
    /// <summary>
    /// An action element whose items this plug-in provides itself (presets or the on/off pair),
    /// under its own item kind.
    /// </summary>
    public class CustomActionElement : ActionElement
    {
        public CustomActionElement(Guid kind, string defaultText, string defaultTextMultiple)
        {
            Kind = kind;
            DefaultText = defaultText;
            DefaultTextMultiple = defaultTextMultiple;
        }
    }
}
