/*
 * Code-behind for the camera association control; it only loads the XAML-defined layout and holds
 * no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace CameraAssistantExtension.Speaker.Common.CameraAssociation
{
    /// <summary>
    /// Interaction logic for CameraAssociationView.xaml
    /// </summary>
    public partial class CameraAssociationView : UserControl
    {
        public CameraAssociationView()
        {
            InitializeComponent();
        }
    }

}
