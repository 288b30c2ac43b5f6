#pragma warning disable 1591

namespace CameraAssistantExtension.SiteDesigner.UI.Step4 {
    
    
    /// <summary>
    /// ApplyDesignOnVms
    /// </summary>
    [System.ComponentModel.Localizable(false)]
    internal partial class ApplyDesignOnVms : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        private CameraAssistantExtension.SiteDesigner.UI.Step4.ApplyDesignOnVmsViewModel model;
        
        /// <summary>
        /// ApplyDesignOnVms
        /// </summary>
        public ApplyDesignOnVms() {
            this.InitializeComponent();
            this.DataContext = ViewModel;
        }
        
        public ApplyDesignOnVmsViewModel ViewModel {
            get {
                if ((this.model == null)) {
                    this.model = new ApplyDesignOnVmsViewModel();
                }
                return this.model;
            }
        }
    }
}
