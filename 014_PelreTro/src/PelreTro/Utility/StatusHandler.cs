/*
 * Reads the recording and motion flags of one camera from the VideoOS recorder status service.
 * GetRecAndMotionStatus picks a recorder server under the current site, collects that recorder's
 * cameras with the recursive FindAllCameras, subscribes to all of them in one status session and
 * scans the reply for the requested device. Both flags stay false when the device is missing from
 * the reply or a WebException is caught.
 */
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Tracking;
using System;
using System.Collections.Generic;
using System.Net;
using System.Web.Services.Protocols;
using VideoOS.Platform;
using VideoOS.Platform.Login;
using VideoOS.Platform.SDK.Proxy.Status2;

namespace PelreTro.Utility
{
    class StatusHandler
    {
        public StatusHandler()
        {

        }

        public static Tuple<bool, bool> GetRecAndMotionStatus(Guid deviceID)
        {
            bool isRecording = false;
            bool isMotion = false;

            try
            {
                var login = LoginSettingsCache.GetLoginSettings(EnvironmentManager.Instance.MasterSite.ServerId);

                var items = Configuration.Instance.GetItem(EnvironmentManager.Instance.CurrentSite).GetChildren();

                Item recorderItem = null;
                // The loop does not break, so when several children match, the last one becomes
                // the recorder.
                foreach (var item in items)
                {
                    if (item.FQID.Kind == Kind.Server && item.FQID.ServerId.ServerType == "XPCORS")
                    {
                        recorderItem = item;
                    }
                }
                var subItems = recorderItem.GetChildren();

                RecorderStatusService2 recService = new RecorderStatusService2(recorderItem.FQID.ServerId.Uri);

                // The session id ties the later subscribe, status and stop calls together, so it
                // must be obtained first.
                Guid sessionId = recService.StartStatusSession(login.Token);

                // First get all cameras on the recorder
                List<Guid> deviceIDs = new List<Guid>();
                Dictionary<Guid, Item> result = new Dictionary<Guid, Item>();
                // Keying by ObjectId means a camera reached through several folders is listed only
                // once.
                FindAllCameras(subItems, recorderItem.FQID.ServerId.Id, result); // Want all cameras on the recorder (exclude cameras from federated sites)

                foreach (Item i in result.Values)
                    deviceIDs.Add(i.FQID.ObjectId);

                recService.SubscribeDeviceStatus(login.Token, sessionId, deviceIDs.ToArray());

                // Milliseconds, passed to GetStatus.
                int timeout = 5 * 1000; // 5 seconds
                foreach (CameraDeviceStatus status in recService.GetStatus(login.Token, sessionId, timeout).CameraDeviceStatusArray)
                {
                    if (status.DeviceId == deviceID)
                    {
                        isRecording = status.Recording;
                        isMotion = status.Motion;
                        break;
                    }
                }

                // Reached only when no exception was thrown earlier in the try block.
                recService.StopStatusSession(login.Token, sessionId);

            }
            catch (SoapException ex)
            {
                Log.Error(ex.Message);
                // SOAP faults are logged and passed on to the caller.
                throw ex;
            }
            catch (WebException ex)
            {
                // The error is tracked and not rethrown, so the caller receives false for both
                // flags.
                Tracker.Instance.TrackError("Could not get status", ex);
            }

            return new Tuple<bool, bool>(isRecording, isMotion);
        }
        /// <summary>
        /// Folder items are searched recursively; any other item that is not a matching camera is
        /// skipped along with its children.
        /// </summary>
        private static void FindAllCameras(List<Item> items, Guid recorderGuid, Dictionary<Guid, Item> result)
        {
            foreach (Item i in items)
            {
                if (i.FQID.Kind == Kind.Camera && i.FQID.ParentId == recorderGuid && i.FQID.FolderType == FolderType.No) // The second statement make sure we get all cameras on the recorder and not some on the expansion channels. Those are handled by their recorder parent.
                {
                    if (!result.ContainsKey(i.FQID.ObjectId))
                    {
                        result[i.FQID.ObjectId] = i;
                    }
                }
                else if (i.FQID.FolderType != FolderType.No)
                {
                    FindAllCameras(i.GetChildren(), recorderGuid, result);
                }
            }
        }
    }
}
