using CommunityToolkit.Mvvm.ComponentModel;

namespace CameraAssistantExtension.SiteDesigner.UI.Step2
{
    /// <summary>
    /// Bound state for the project overview step. SetProperty raises PropertyChanged only when a
    /// value actually changes. The view's InitUI puts every field back into its loading state.
    /// </summary>
    internal class ProjectOverviewViewModel : ObservableObject
    {
        private Step2ImportStatus designFetchStatus;
        private Step2ImportStatus vmsDeviceFetchStatus;
        private int vmsDevices;
        private int designDevices;
        private string designName;
        private bool isLoading;
        private string designErrorToolTip;
        private string vmsErrorToolTip;

        public Step2ImportStatus DesignFetchStatus
        {
            get => designFetchStatus;
            set => SetProperty(ref designFetchStatus, value);
        }

        public Step2ImportStatus VmsDeviceFetchStatus
        {
            get => vmsDeviceFetchStatus;
            set => SetProperty(ref vmsDeviceFetchStatus, value);
        }

        public string DesignName
        {
            get => designName;
            set => SetProperty(ref designName, value);
        }

        public string DesignErrorToolTip
        {
            get => designErrorToolTip;
            set => SetProperty(ref designErrorToolTip, value);
        }

        public string VmsErrorToolTip
        {
            get => vmsErrorToolTip;
            set => SetProperty(ref vmsErrorToolTip, value);
        }

        public bool IsLoading
        {
            get => isLoading;
            set => SetProperty(ref isLoading, value);
        }

        public int VmsDevices
        {
            get => vmsDevices;
            set => SetProperty(ref vmsDevices, value);
        }

        public int DesignDevices
        {
            get => designDevices;
            set => SetProperty(ref designDevices, value);
        }
    }
}
