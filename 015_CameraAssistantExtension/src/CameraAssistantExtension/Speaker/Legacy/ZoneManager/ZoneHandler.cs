/*
 * Keeps legacy audio zones in step with the audio configuration. It copies a group's volume to
 * every copy of a zone held by parent groups, tears down a zone's peers, and builds a zone from a
 * set of speakers. Zones are found in parent groups by IdGuid. Speakers are found by ObjectId
 * through FolderToAudioGroupMap, which throws when a key is missing.
 */
using Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig;
using CameraAssistantExtension.Speaker.Common;
using CameraAssistantExtension.Speaker.Common.Config;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VideoOS.Platform;

namespace CameraAssistantExtension.Speaker.Legacy.ZoneManager
{
    class ZoneHandler
    {
        public static void UpdateZoneVolume(AudioConfiguration audioConfiguration, Zone zone, AudioGroup activeAudioGroup)
        {
            AudioGroup audioGroupToUpdate = audioConfiguration.FolderToAudioGroupMap[zone.Owner.ObjectId];

            var parentAudioGroupsToCheck = ZoneConfigHelper.GetAllParentAudioGroups(audioGroupToUpdate, audioConfiguration);

            foreach (var parentAudioGroup in parentAudioGroupsToCheck)
            {
                // A zone can appear in several parent groups; each copy with the same IdGuid gets
                // the active group's volume.
                var zonesWithSameGuid = new List<Zone>(parentAudioGroup.ZoneList).Where(zoneGuid => zoneGuid.IdGuid == zone.IdGuid);

                foreach (var zoneWithSameGuid in zonesWithSameGuid)
                {
                    zoneWithSameGuid.Volume = activeAudioGroup.Volume;
                }
            }
        }
        public void DeleteInvalidZone(Zone selectedZone)
        {
            AudioGroupController audioGroupController = new AudioGroupController();
            audioGroupController.RegisterAudioGroup(selectedZone);
            var peerRemoval = audioGroupController.RemoveAllPeersAsync(selectedZone);
            // Blocks the calling thread until the peers are removed; a failure surfaces as an
            // AggregateException from Wait.
            peerRemoval.Wait();
        }

        public async Task<Zone> SetUpRecreatedZoneAsync(List<FQID> speakersInZone, string name, AudioGroup parent, AudioConfiguration audioConfiguration, int zoneVolume)
        {
            Zone zone = new Zone()
            {
                Owner = parent.Id,
                Name = name,
                IdGuid = System.Guid.NewGuid(),
                Parent = parent.Id.ObjectId,
                Volume = zoneVolume
            };
            AudioGroupController audioGroupController = new AudioGroupController();

            var parentAudioGroups = ZoneConfigHelper.GetAllParentAudioGroups(parent, audioConfiguration);

            foreach (var speaker in speakersInZone)
            {
                // The speaker's own audio group loses its cameras and is hidden from the side
                // panel once it joins the zone.
                audioConfiguration.FolderToAudioGroupMap[speaker.ObjectId].CameraList.Clear();
                audioConfiguration.FolderToAudioGroupMap[speaker.ObjectId].ShowInSidePanelList = false;
                zone.SpeakerList.Add(speaker);

                foreach (var parentAudioGroup in parentAudioGroups)
                {
                    var foundAudioGroups = new List<FQID>(parentAudioGroup.SpeakerList).Where(fqid => fqid.ObjectId == speaker.ObjectId);

                    foreach (var foundAudioGroup in foundAudioGroups)
                    {
                        parentAudioGroup.SpeakerList.Remove(foundAudioGroup);
                        // Only the first matching entry is removed; enumerating a copy of
                        // SpeakerList lets Remove run inside the loop.
                        break;
                    }

                    // Records every parent group the speaker was taken from: with parents P1 and
                    // P2, SpeakerDictionary[speaker] ends as [P1.Id, P2.Id].
                    if (zone.SpeakerDictionary.ContainsKey(speaker))
                    {
                        zone.SpeakerDictionary[speaker].Add(parentAudioGroup.Id);
                    }
                    else
                    {
                        zone.SpeakerDictionary[speaker] = new List<FQID>() { parentAudioGroup.Id };
                    }
                }
            }

            foreach (var parentAudioGroup in parentAudioGroups)
            {
                parentAudioGroup.ZoneList.Add(zone);
            }

            // Throws if speakersInZone is empty, after the zone has already been added to the
            // parent groups.
            zone.Leader = zone.SpeakerList.First();

            List<AudioGroup> audioGroups = new List<AudioGroup>();
            speakersInZone.ForEach(fqid => audioGroups.Add(audioConfiguration.FolderToAudioGroupMap[fqid.ObjectId]));
            // Unknown peers are removed from the speakers' groups before the zone is registered
            // and created.
            await audioGroupController.TryRemoveAllUnknownPeersAsync(audioGroups);

            audioGroupController.RegisterAudioGroup(zone);
            await audioGroupController.CreateZoneAsync(zone);

            return zone;
        }
    }
}
