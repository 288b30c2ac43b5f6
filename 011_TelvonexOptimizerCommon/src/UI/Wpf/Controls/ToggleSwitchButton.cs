namespace Telvonex.OptimizerCommon.UI.Wpf.Controls
{
    /// <summary>
    /// On/off switch of a settings pane; IsChecked is its state.
    /// </summary>
    public class ToggleSwitchButton : TelvonexToggleButton
    {
    }
}
