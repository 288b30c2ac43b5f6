// Stand-in for the VMS SDK (VideoOS.*): fetches an access-control system's configuration; the plug-in reports progress, errors and the result. See the README.
using System;

namespace VideoOS.Platform.AccessControl.Plugin
{
    public abstract class ACConfigurationManager
    {
        public event EventHandler<ACFetchConfigurationStatusChangedEventArgs> FetchConfigurationStatusChanged;

        public abstract void ApplyConfiguration(ACConfiguration configuration);
        public abstract void StartFetchConfiguration();
        public abstract void CancelFetchConfiguration();

        protected void FireFetchConfigurationStatusChanged(ACFetchConfigurationStatusChangedEventArgs args)
        {
            FetchConfigurationStatusChanged?.Invoke(this, args);
        }
    }
}
