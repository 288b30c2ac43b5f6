/*
 * A header toolbar whose library and info buttons are retinted grey at construction. The library
 * button raises OpenLibrary when clicked.
 */
using Telvonex.OptimizerCommon.UI.Util;
using System;
using System.Windows.Forms;

namespace CameraAssistantExtension.OperatorControls.UI
{
    public partial class MainHeader : UserControl
    {
        public event EventHandler OpenLibrary;
        public MainHeader()
        {
            InitializeComponent();
            // Replaces the designer-assigned image with a grey-tinted version of the same
            // resource.
            this.OpenLibraryButton.Image = 
                Telvonex.OptimizerCommon.UI.Util.ImageManipulator.Colorize(CameraAssistantExtension.Properties.Resources.Library_18x17, Telvonex.OptimizerCommon.UI.Util.DraraDex.Grey7);
            this.InfoIcon.Image = 
                Telvonex.OptimizerCommon.UI.Util.ImageManipulator.Colorize(CameraAssistantExtension.Properties.Resources.Info_16x16_whitespace, Telvonex.OptimizerCommon.UI.Util.DraraDex.Grey7);
            OpenLibraryButton.Click += (o, e) =>
            {
                try
                {
                    // Exceptions from subscribers are caught and tracked so they do not reach the
                    // toolbar's click handling. InfoIcon gets no click handler here.
                    OpenLibrary?.Invoke(this, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    Tracker.Instance.TrackException(ex);
                }
            };
        }
    }
}
