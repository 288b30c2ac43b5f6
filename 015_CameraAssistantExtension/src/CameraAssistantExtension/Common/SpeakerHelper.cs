/*
 * Loads audio groups from every site, removes null entries from each site's list, then filters
 * groups down to speakers that the current configuration can resolve, either for one camera or for
 * the side panel. GetSidePanelSpeakers takes its input from GetAudioGroupsFromAllServers, which
 * cleans each site's groups before returning them; GetAssociatedSpeakers filters a list the caller
 * passes in. Both filters overwrite SpeakerList on the group objects they keep, so callers get the
 * same instances back in a changed state. For top-level groups (Parent is Guid.Empty), zones are
 * also returned as separate entries, depending on whether the zone leader resolves.
 */
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.Util;
using Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig;
using CameraAssistantExtension.Speaker.Common.Config;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CameraAssistantExtension.Common
{
    /// <summary>
    /// Helper class to get speakers for cameras, and audio groups.
    /// </summary>
    internal static class SpeakerHelper
    {
        /// <summary>
        /// For each group that lists the camera, keeps only the speakers that
        /// Configuration.Instance.GetItem resolves, and returns the group only if at least one is
        /// left. For example, a group with speakers A and B where only A resolves comes back with
        /// SpeakerList [A].
        /// </summary>
        public static List<AudioGroup> GetAssociatedSpeakers(List<AudioGroup> speakerList, Guid cameraGuid)
        {
            var list = new List<AudioGroup>();
            foreach (var audioGroup in speakerList)
            {
                // Created anew for each group so that resolved speakers from one group never end
                // up in another group's list.
                var speakerFQIDs = new List<VideoOS.Platform.FQID>();
                // A group is looked at once, at its first matching camera entry, so a camera listed
                // twice in a group yields that group once.
                foreach (var fQID in audioGroup.CameraList)
                {
                    if (fQID.ObjectId.Equals(cameraGuid))
                    {
                        foreach (var speakerFQID in audioGroup.SpeakerList)
                        {
                            if (VideoOS.Platform.Configuration.Instance.GetItem(speakerFQID) != null)
                            {
                                speakerFQIDs.Add(speakerFQID);
                            }
                        }

                        if (speakerFQIDs.Count > 0)
                        {
                            // This replaces the list on the caller's object, so a later call with
                            // the same group sees only the speakers that resolved this time.
                            audioGroup.SpeakerList = speakerFQIDs;
                            list.Add(audioGroup);
                        }

                        break;
                    }
                }

                // Zones are checked whether or not the group itself matched the camera, so a zone
                // can be returned even when its parent group is not.
                if (audioGroup.Parent == Guid.Empty)
                {
                    foreach (var zone in audioGroup.ZoneList)
                    {
                        foreach (var fQID in zone.CameraList)
                        {
                            // There is no break here, so a zone that lists the camera twice is
                            // added twice.
                            if (fQID.ObjectId.Equals(cameraGuid))
                            {
                                if (VideoOS.Platform.Configuration.Instance.GetItem(zone.Leader) != null)
                                {
                                    list.Add(zone);
                                }
                            }
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// The ShowInSidePanelList flag is tested for each speaker, so a group with the flag off
        /// ends with an empty list and is skipped. Its zones are still judged by their own flags.
        /// </summary>
        public static List<AudioGroup> GetSidePanelSpeakers()
        {
            var sidePanelSpeakerList = new List<AudioGroup>();
            List<AudioGroup> list;
            try
            {
                list = GetAudioGroupsFromAllServers();
                foreach (var audioGroup in list)
                {
                    var visibleSpeakers = new List<VideoOS.Platform.FQID>();
                    foreach (var fQID in audioGroup.SpeakerList)
                    {
                        if (audioGroup.ShowInSidePanelList && VideoOS.Platform.Configuration.Instance.GetItem(fQID) != null)
                        {
                            visibleSpeakers.Add(fQID);
                        }
                    }

                    if (visibleSpeakers.Any())
                    {
                        audioGroup.SpeakerList = visibleSpeakers;
                        sidePanelSpeakerList.Add(audioGroup);
                    }

                    if (audioGroup.Parent == Guid.Empty)
                    {
                        foreach (var zone in audioGroup.ZoneList)
                        {
                            if (zone.ShowInSidePanelList && VideoOS.Platform.Configuration.Instance.GetItem(zone.Leader) != null)
                            {
                                sidePanelSpeakerList.Add(zone);
                            }
                        }
                    }
                }
            }
            catch (TypeLoadException ex)
            {
                // The first server item supplies the ProductName for the error report; if there is
                // no server or no such property, the value is reported as null.
                var localHost = VideoOS.Platform.Configuration.Instance.GetItemsByKind(VideoOS.Platform.Kind.Server).FirstOrDefault();
                var productName = localHost?.Properties.FirstOrDefault(p => p.Key == "ProductName");

                Tracker.Instance.TrackError("GetSidePanelSpeakers Error", ex, $"ProductName: {productName?.Value}");
            }

            // Only TypeLoadException is caught, and the groups gathered before the failure are
            // still returned.
            return sidePanelSpeakerList;
        }

        /// <summary>
        /// Loads one configuration per site: the master site through the writable service, other
        /// sites through the read-only service using their site id. A site that fails is logged or
        /// tracked and skipped, so the other sites still contribute.
        /// </summary>
        public static List<AudioGroup> GetAudioGroupsFromAllServers()
        {
            var speakerList = new List<AudioGroup>();
            var siteFinder = new SiteFinder();

            var siteData = siteFinder.FindAll().ToList();
            // The federation event is tracked only when more than one site is found.
            if (siteData.Count > 1)
            {
                Tracker.Instance.TrackEvent("Federated System", "ServerCount", siteData.Count);
            }

            foreach (var site in siteData)
            {
                try
                {
                    AudioConfiguration audioConfiguration;
                    if (site.IsMasterSite)
                    {
                        var audioConfigurationService = new AudioConfigurationService();
                        audioConfiguration = audioConfigurationService.Load();
                    }
                    else
                    {
                        var audioConfigurationService = new AudioConfigurationServiceReadOnly(site.SiteId);
                        audioConfiguration = audioConfigurationService.Load();
                    }

                    // Cleanup runs on this site's groups before they are appended.
                    var siteSpeakerList = audioConfiguration.FolderToAudioGroupMap.Values.ToList();
                    CleanUpAudioConfiguration(siteSpeakerList);
                    speakerList.AddRange(siteSpeakerList);
                }
                catch (VideoOS.Platform.MIPException ex)
                {
                    // MIPException and unauthorized-access faults go to the log, while any other
                    // exception goes to the tracker.
                    Log.Error($"Audio configuration failed to load from site: {site?.SiteId?.Id}", ex);
                }
                catch (System.ServiceModel.FaultException<VideoOS.ConfigurationApi.ClientService.UnauthorizedAccessFault> ex)
                {
                    Log.Error($"Audio configuration failed to load from site: {site?.SiteId?.Id}", ex);
                }
                catch (Exception ex)
                {
                    Tracker.Instance.TrackError("Load Audio Configuration Error", ex, $"{site?.SiteId?.Id}");
                }
            }

            return speakerList;
        }

        /// <summary>
        /// Shared title for every corruption report raised during cleanup.
        /// </summary>
        private static readonly string AudioCorruption = "Audio Configuration Corruption Detected";

        private static void CleanUpAudioConfiguration(List<AudioGroup> audioGroups)
        {
            // A list holding a single null group, or a single group with a null Id, is treated as
            // an empty configuration and cleared without a report. With more entries, each bad
            // entry is reported and removed separately.
            if (audioGroups.Count == 1 && audioGroups[0]?.Id == null)
            {
                audioGroups.Clear();
            }
            else
            {
                RemoveAnyNullsFromConfiguration(audioGroups);
            }
        }

        private static void RemoveAnyNullsFromConfiguration(List<AudioGroup> audioGroups)
        {
            try
            {
                // The loop runs backward so that RemoveAt never shifts indices not yet visited.
                // For example, with [g0, null, g2], removing index 1 after visiting index 2 leaves
                // g0 at index 0.
                for (int i = audioGroups.Count - 1; i >= 0; i--)
                {
                    if (audioGroups[i] == null)
                    {
                        Tracker.Instance.TrackError(AudioCorruption, null, "AudioGroup was null");
                        audioGroups.RemoveAt(i);
                        continue;
                    }
                    else if (audioGroups[i].Id == null)
                    {
                        Tracker.Instance.TrackError(AudioCorruption, null, "AudioGroup.Id was null");
                        audioGroups.RemoveAt(i);
                        continue;
                    }

                    if (audioGroups[i].SpeakerList == null)
                    {
                        Tracker.Instance.TrackError(AudioCorruption, null, "SpeakerList was null");
                        // Null lists are replaced with empty ones so that the foreach loops in the
                        // filter methods do not throw.
                        audioGroups[i].SpeakerList = new List<VideoOS.Platform.FQID>();
                    }
                    else
                    {
                        audioGroups[i].SpeakerList = RemoveNullsFromList(audioGroups[i].SpeakerList, audioGroups[i].Name);
                    }

                    if (audioGroups[i].CameraList == null)
                    {
                        Tracker.Instance.TrackError(AudioCorruption, null, "CameraList was null");
                        audioGroups[i].CameraList = new List<VideoOS.Platform.FQID>();
                    }
                    else
                    {
                        audioGroups[i].CameraList = RemoveNullsFromList(audioGroups[i].CameraList, audioGroups[i].Name);
                    }

                    if (audioGroups[i].ZoneList == null)
                    {
                        Tracker.Instance.TrackError(AudioCorruption, null, "ZoneList was null");
                        audioGroups[i].ZoneList = new List<Zone>();
                    }
                    else
                    {
                        audioGroups[i].ZoneList = RemoveNullsFromList(audioGroups[i].ZoneList, audioGroups[i].Name);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends the whole pass, leaving the remaining lower indices uncleaned.
                Tracker.Instance.TrackError("Exception at AudioConfiguration validation", ex);
            }
        }

        /// <summary>
        /// Changes the list in place and returns the same instance; each null found is reported
        /// with the group's name.
        /// </summary>
        private static List<T> RemoveNullsFromList<T>(List<T> list, string name)
        {
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (list[i] == null)
                {
                    Tracker.Instance.TrackError(AudioCorruption, null, name);
                    list.RemoveAt(i);
                }
            }

            return list;
        }
    }
}
