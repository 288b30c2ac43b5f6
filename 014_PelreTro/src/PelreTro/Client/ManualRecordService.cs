/*
 * Starts, stops and queries manual recording for one item through the recorder's HTTP command
 * service. The service client is built lazily on the first call, from the parent item's server
 * host and port. IsConnected only records that this client exists, not that the server is
 * reachable. Each call fetches a master-site login token from the cache, sends a one-element id
 * array and reads the first result. Start and Stop update LastRecordingState.
 */
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using System;
using System.Net;
using VideoOS.Platform;
using VideoOS.Platform.Login;
using VideoOS.Platform.SDK.Proxy.RecorderServices;

namespace PelreTro.Client
{
    class ManualRecordService : IManualRecordService
    {
        private RecorderCommandService recorderCommandService;
        private readonly Item item;
        /// <summary>
        /// Ensures an unexpected failure in IsManualRecordingActive is sent to the tracker only
        /// once per instance; later failures are still rethrown.
        /// </summary>
        private bool hasAlreadyTracked;

        public bool LastRecordingState { get; set; }

        public ManualRecordService(Item item)
        {
            this.item = item;
        }

        public bool IsManualRecordingActive()
        {
            try
            {
                if (!IsConnected)
                {
                    CreateClient();
                }

                LoginSettings loginSettings = LoginSettingsCache.GetLoginSettings(EnvironmentManager.Instance.MasterSite.ServerId.Id);
                var arResult = recorderCommandService.IsManualRecording(loginSettings.Token, new Guid[]{item.FQID.ObjectId });
                // A null entry in the result array counts as not recording.
                return arResult[0]?.IsManualRecording ?? false;
            }
            catch (Exception e)
            {
                if (e is WebException)
                {
                    Log.Error("Failed to check if manual recording is active. " + e.Message);
                    // Network errors are logged and reported as not recording instead of
                    // propagating; any other exception is rethrown to the caller.
                    return false;
                }
                else if (!hasAlreadyTracked)
                {
                    hasAlreadyTracked = true;
                    Tracker.Instance.TrackError("Manual recording", e, "Failed to check manual recording");
                }
                throw;
            }
        }

        public bool IsConnected { get; private set; }

        public ManualRecordingResult StartManualRecord()
        {
            if (!IsConnected)
            {
                CreateClient();
            }

            LoginSettings loginSettings = LoginSettingsCache.GetLoginSettings(EnvironmentManager.Instance.MasterSite.ServerId.Id);
            ManualRecordingResult result = recorderCommandService.StartManualRecording(loginSettings.Token, new[] { item.FQID.ObjectId })[0];

            // ResultCode 0 means success; a null result leaves the state false.
            LastRecordingState = result?.ResultCode == 0;

            return result;
        }

        public ManualRecordingResult StopManualRecord()
        {
            ManualRecordingResult result = new ManualRecordingResult();
            result.Message = Properties.Resources.ManualRecordCouldNotStart;
            result.ResultCode = 1;
            if (!IsConnected)
            {
                CreateClient();
            }

            LoginSettings loginSettings = LoginSettingsCache.GetLoginSettings(EnvironmentManager.Instance.MasterSite.ServerId.Id);
            result = recorderCommandService.StopManualRecording(loginSettings.Token, new[] { item.FQID.ObjectId })[0];

            // Cleared whatever the service returned.
            LastRecordingState = false;

            return result;
        }

        private void CreateClient()
        {
            // The recorder address comes from the parent item, not from the item itself.
            var cameraItem = item.GetParent();

            var builder = new UriBuilder
            {
                Scheme = Uri.UriSchemeHttp,
                Host = cameraItem.FQID.ServerId.ServerHostname,
                Path = "RecorderCommandService/RecorderCommandService.asmx",
                Port = cameraItem.FQID.ServerId.Serverport
            };
            
            recorderCommandService = new RecorderCommandService
            {
                Url = builder.Uri.ToString()
                
            };

            IsConnected = true;
        }
    }
}
