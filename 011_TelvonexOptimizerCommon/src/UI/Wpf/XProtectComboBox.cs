namespace Telvonex.OptimizerCommon.UI.Wpf
{
    /// <summary>
    /// Drop-down list of the side panels (a WinForms combo box): only the listed items can be
    /// chosen.
    /// </summary>
    public class XProtectComboBox : System.Windows.Forms.ComboBox
    {
        public XProtectComboBox()
        {
            DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        }
    }
}
