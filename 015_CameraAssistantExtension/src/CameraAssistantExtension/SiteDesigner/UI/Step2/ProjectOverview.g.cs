#pragma warning disable 1591

namespace CameraAssistantExtension.SiteDesigner.UI.Step2 {
    
    
    /// <summary>
    /// ProjectOverview
    /// </summary>
    internal partial class ProjectOverview : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        private CameraAssistantExtension.SiteDesigner.UI.Step2.ProjectOverviewViewModel model;
        
        /// <summary>
        /// ProjectOverview
        /// </summary>
        public ProjectOverview() {
            this.InitializeComponent();
            this.DataContext = ViewModel;
        }
        
        public ProjectOverviewViewModel ViewModel {
            get {
                if ((this.model == null)) {
                    this.model = new ProjectOverviewViewModel();
                }
                return this.model;
            }
        }
        
        public void InitUI() {
            
            this.model.DesignErrorToolTip = null;
            this.model.VmsErrorToolTip = null;
            this.model.DesignName = string.Empty; 
            this.model.DesignDevices = 0; 
            this.model.VmsDevices = 0;
            this.model.DesignFetchStatus = Step2ImportStatus.InProgress;
            this.model.VmsDeviceFetchStatus = Step2ImportStatus.InProgress;
            this.model.IsLoading = true;
        }
    }
}
