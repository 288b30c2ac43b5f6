using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.OptimizerCommon.Network;
using Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig;
using Telvonex.OptimizerCommon.Services.SpeakerManager;
using CameraAssistantExtension.Common;
using VideoOS.Platform;

namespace CameraAssistantExtension.Speaker.Common
{
    /// <summary>
    /// The speakers of a legacy zone play as one: the zone's leader passes what it plays on to the
    /// other speakers of the zone, its peers, which the leader keeps in its parameter Audio.Peers
    /// (the peers' hosts, comma separated). Refusals and unreachable speakers are reported through
    /// OnErrorOccurred.
    /// </summary>
    [Localizable(false)]
    internal class ZoneVapixService : AudioGroupVapixService
    {
        private const string ParamCgiPath = "telvonex-cgi/param.cgi";
        private const string PeersParameter = "Audio.Peers";
        private readonly Zone zone;

        public ZoneVapixService(Zone zone)
        {
            this.zone = zone;
        }

        /// <summary>
        /// Gives the leader the other speakers of the zone as its peers. False when the leader
        /// refuses or cannot be reached.
        /// </summary>
        public Task<bool> CreateZoneAsync()
        {
            var peers = zone.SpeakerList
                .Where(s => s.ObjectId != zone.Leader.ObjectId)
                .Select(s => NetworkDeviceFactory.Create(s).Host);
            return SetPeersAsync(zone.Leader, string.Join(",", peers));
        }

        public Task RemoveAllPeersAsync()
        {
            return SetPeersAsync(zone.Leader, string.Empty);
        }

        /// <summary>
        /// Clears the peers of the group's speakers that lead none of the group's zones, so that
        /// peers left from zones no longer configured stop playing along. Failures are only logged.
        /// </summary>
        public static async Task TryRemoveAllUnknownPeersAsync(AudioGroup audioGroup)
        {
            var leaders = audioGroup.ZoneList.Where(z => z.Leader != null).Select(z => z.Leader.ObjectId).ToList();
            foreach (var speaker in audioGroup.SpeakerList.Where(s => !leaders.Contains(s.ObjectId)))
            {
                try
                {
                    await new ZoneVapixService(null).SetPeersAsync(speaker, string.Empty);
                }
                catch (Exception ex)
                {
                    Log.Error("Could not remove the peers of speaker " + speaker.ObjectId, ex);
                }
            }
        }

        private async Task<bool> SetPeersAsync(FQID speaker, string peers)
        {
            try
            {
                var deviceDriver = CameraAssistantDeviceDriverFactory.GetCompatibleDriverFromDevice(speaker);
                string response = await deviceDriver.SendGetCommandAsync(ParamCgiPath, "action=update&" + PeersParameter + "=" + Uri.EscapeDataString(peers));
                if (response != null && response.Trim() == "OK")
                {
                    return true;
                }

                ErrorOccurred(new AudioException
                {
                    CaughtException = new Exception(string.IsNullOrEmpty(response) ? AudioErrors.NoConnection : response.Trim()),
                    SpeakerFqid = speaker
                });
            }
            catch (DeviceDriverException e)
            {
                ErrorOccurred(new AudioException
                {
                    CaughtException = e,
                    Error = ErrorTypes.Disconnected,
                    SpeakerFqid = speaker
                });
            }

            return false;
        }
    }
}
