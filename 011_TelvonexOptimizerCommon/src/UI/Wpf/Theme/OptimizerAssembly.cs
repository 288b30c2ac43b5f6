namespace Telvonex.OptimizerCommon.UI.Wpf.Theme
{
    /// <summary>
    /// The assemblies that hold themed resource dictionaries; see <see cref="ThemedResource"/>.
    /// </summary>
    public enum OptimizerAssembly
    {
        OptimizerCommon,
        CameraAssistant
    }
}
