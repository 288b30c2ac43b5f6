// Stand-in for the VMS SDK (VideoOS.*): the progress of a configuration fetch: a step, an error, or the fetched configuration. See the README.
using System;

namespace VideoOS.Platform.AccessControl.Plugin
{
    public class ACFetchConfigurationStatusChangedEventArgs : EventArgs
    {
        public ACFetchConfigurationStatusChangedEventArgs(double progress, string message)
        {
            Progress = progress;
            Message = message;
        }

        public ACFetchConfigurationStatusChangedEventArgs(string errorMessage)
        {
            ErrorMessage = errorMessage;
            Message = errorMessage;
        }

        public ACFetchConfigurationStatusChangedEventArgs(ACConfiguration configuration)
        {
            Configuration = configuration;
            Progress = 1.0;
        }

        public double Progress { get; }
        public string Message { get; }
        public string ErrorMessage { get; }
        public ACConfiguration Configuration { get; }
    }
}
