using VideoOS.Platform.Util;

namespace Telvonex.OptimizerCommon.SystemControl
{
    /// <summary>
    /// Module provider for System Manager.
    /// </summary>
    public delegate Module ModuleInfoCallback();
}
