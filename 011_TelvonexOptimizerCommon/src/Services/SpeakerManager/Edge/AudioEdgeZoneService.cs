/*
 * Answers questions about an audio edge zone's paging sources: whether it has any, which speaker
 * item backs it, whether that device can be used now and which IP address reaches it. Transmit
 * sources are preferred over media clip sources.
 */
using Telvonex.OptimizerCommon.Persistence.Stores.AudioEdgeConfig;
using Telvonex.OptimizerCommon.Util.DeviceState;
using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform;
using Telvonex.LoggerRegistryConfig;

namespace Telvonex.OptimizerCommon.Services.SpeakerManager.Edge
{
    public class AudioEdgeZoneService : IAudioEdgeZoneService
    {
        public bool HasPagingSource(AudioEdgeZone zone)
        {
            return zone.TransmitPagingSources.Any() || zone.MediaClipPagingSources.Any();
        }

        public bool IsAvailable(AudioEdgeZone zone)
        {
            Item item = GetPagingSourceItem(zone);
            if (item != null)
            {
                List<FQID> fqids = new List<FQID> { item.FQID };

                // Only the state whose object id matches the item counts, and it must be present,
                // not disabled and OK.
                FqidState state = DeviceStateService.Instance.GetStatesForFqids(fqids.ToList())
                    .FirstOrDefault(ds => item.FQID.ObjectId == ds.Fqid.ObjectId);

                if (state != null && !state.IsDisabled && state.DeviceStatus.Equals(DeviceStatus.OK))
                    return true;
            }
            return false;
        }

        public Item GetPagingSourceItem(AudioEdgeZone zone)
        {
            try
            {
                // Falls back to the first media clip source only when no speaker item is found for
                // the first transmit source. Lookup errors are logged and give null.
                return Configuration.Instance.GetItem(zone.TransmitPagingSources.FirstOrDefault(), Kind.Speaker) ??
                       Configuration.Instance.GetItem(zone.MediaClipPagingSources.FirstOrDefault(), Kind.Speaker);
            }
            catch (Exception e)
            {
                Log.Error("Error getting item from Configuration Instance.", e);
                return null;
            }
        }

        public string GetIntermediaryAudioDeviceIp(AudioEdgeZone zone)
        {
            if (HasPagingSource(zone))
            {
                string primaryIp = zone.TransmitPagingSourcesIps.FirstOrDefault();
                // Example: with the transmit IPs empty and one media clip IP, that address is
                // returned; an empty first transmit IP also falls through to it.
                return !string.IsNullOrEmpty(primaryIp) ? primaryIp : zone.MediaClipPagingSourcesIps.FirstOrDefault();
            }
            return null;
        }
    }
}
