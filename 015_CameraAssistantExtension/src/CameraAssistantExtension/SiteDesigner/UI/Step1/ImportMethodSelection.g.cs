#pragma warning disable 1591

namespace CameraAssistantExtension.SiteDesigner.UI.Step1 {
    
    
    /// <summary>
    /// ImportMethodSelection
    /// </summary>
    internal partial class ImportMethodSelection : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        private CameraAssistantExtension.SiteDesigner.UI.Step1.ImportMethodSelectionViewModel model;
        
        /// <summary>
        /// ImportMethodSelection
        /// </summary>
        public ImportMethodSelection() {
            this.InitializeComponent();
            this.DataContext = ViewModel;
        }
        
        public ImportMethodSelectionViewModel ViewModel {
            get {
                if ((this.model == null)) {
                    this.model = new ImportMethodSelectionViewModel();
                }
                return this.model;
            }
        }

        public void Init(SiteDesignImportWizardData sharedData)
        {
            ViewModel.SharedData = sharedData;
        }
    }
}
