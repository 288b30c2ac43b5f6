// Stand-in for the VMS SDK (VideoOS.*): the recording server's command service (manual recording). The stand-in is the recording server's
// part itself: Url must name a recording server of the site (RecorderCommandService/RecorderCommandService.asmx
// on its host and port), the token one of the logged-on user's, and the devices cameras of that server. The
// manual recordings it starts are kept for the run. See the README.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using VideoOS.Platform.Login;

namespace VideoOS.Platform.SDK.Proxy.RecorderServices
{
    public class RecorderCommandService
    {
        private static readonly HashSet<Guid> recording = new HashSet<Guid>();

        public string Url { get; set; }

        public ManualRecordingResult[] StartManualRecording(string token, Guid[] deviceIds)
        {
            return Change(token, deviceIds, true);
        }

        public ManualRecordingResult[] StopManualRecording(string token, Guid[] deviceIds)
        {
            return Change(token, deviceIds, false);
        }

        public ManualRecordingInfo[] IsManualRecording(string token, Guid[] deviceIds)
        {
            Server();
            CheckToken(token);
            lock (recording)
            {
                return deviceIds.Select(d => new ManualRecordingInfo { DeviceId = d, IsManualRecording = recording.Contains(d) }).ToArray();
            }
        }

        /// <summary>Whether a manual recording of the device runs (the recording server's state).</summary>
        internal static bool IsManuallyRecording(Guid deviceId)
        {
            lock (recording)
            {
                return recording.Contains(deviceId);
            }
        }

        private ManualRecordingResult[] Change(string token, Guid[] deviceIds, bool start)
        {
            var server = Server();
            CheckToken(token);
            var results = new List<ManualRecordingResult>();
            foreach (var deviceId in deviceIds)
            {
                var device = Configuration.Instance.GetItemsByKind(Kind.Camera).FirstOrDefault(c => c.FQID.ObjectId == deviceId);
                if (device == null || !device.FQID.ServerId.Equals(server))
                {
                    results.Add(new ManualRecordingResult { DeviceId = deviceId, ResultCode = 1, Message = "Device not found on this recording server" });
                    continue;
                }
                lock (recording)
                {
                    if (start)
                    {
                        recording.Add(deviceId);
                    }
                    else
                    {
                        recording.Remove(deviceId);
                    }
                }
                results.Add(new ManualRecordingResult { DeviceId = deviceId, ResultCode = 0, Message = string.Empty });
            }
            return results.ToArray();
        }

        /// <summary>The recording server the Url names; a Url that names none can't be connected to.</summary>
        private ServerId Server()
        {
            var uri = new Uri(Url);
            var server = Configuration.Instance.GetItemsByKind(Kind.Server).Select(s => s.FQID.ServerId)
                .FirstOrDefault(s => s != null && s.ServerType == ServerId.CorporateRecordingServerType
                                     && string.Equals(s.ServerHostname, uri.Host, StringComparison.OrdinalIgnoreCase) && s.Serverport == uri.Port);
            if (server == null || !uri.AbsolutePath.EndsWith("/RecorderCommandService/RecorderCommandService.asmx", StringComparison.OrdinalIgnoreCase))
            {
                throw new WebException("Unable to connect to the remote server: " + Url, WebExceptionStatus.ConnectFailure);
            }
            return server;
        }

        private static void CheckToken(string token)
        {
            if (string.IsNullOrEmpty(token) || LoginSettingsCache.LoginSettings.All(l => l.Token != token))
            {
                throw new UnauthorizedAccessException("The token is not valid.");
            }
        }
    }
}
