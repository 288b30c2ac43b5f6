using System;

namespace Telvonex.OptimizerCommon.Actions
{
    /// <summary>
    /// The element whose two items turn a function on or off.
    /// </summary>
    public class ToggleActionElement : CustomActionElement
    {
        public static readonly Guid ToggleKind = new Guid("d40bd5e8-651e-46db-8196-ba3d88b482f8");

        public ToggleActionElement()
            : base(ToggleKind, "On/Off", "On/Off")
        {
        }
    }
}
