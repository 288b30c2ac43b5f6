/*
 * Gathers the legacy audio groups of every site into one list. Each site's audio configuration is
 * loaded and its null entries from deserialization are removed before the groups are added. The
 * master site is read through the writable configuration service and other sites through the
 * read-only one. Failures are handled per site, so a site that fails to load adds no groups. The
 * federated-system event and the corruption error are each tracked at most once per process,
 * controlled by static flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ServiceModel;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.Util;
using VideoOS.ConfigurationApi.ClientService;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Services.SpeakerManager.Legacy
{
    [Localizable(false)]
    internal class LegacySpeakerHelper
    {
        private static readonly string AudioCorruption = "Audio Configuration Corruption Detected";
        /// <summary>
        /// Set after the first corruption report. Any later corruption in the process is still
        /// removed or repaired but is not reported.
        /// </summary>
        private static bool audioCorruptionTracked = false;
        private static bool hasTrackedFederatedOnce = false;

        public static List<AudioGroup> GetAudioGroupsFromAllServers()
        {
            List<AudioGroup> audioGroups = new List<AudioGroup>();

            SiteFinder siteFinder = new SiteFinder();
            var sites = siteFinder.FindAll().ToList();

            // Reported only when more than one site is found, and only the first time in the
            // process.
            if (sites.Count > 1 && !hasTrackedFederatedOnce)
            {
                hasTrackedFederatedOnce = true;
                Tracker.Instance.TrackEvent("Federated System", "ServerCount", sites.Count);
            }

            foreach (var siteData in sites)
            {
                try
                {
                    AudioConfiguration audioConfiguration;
                    // Master Site
                    if (siteData.IsMasterSite)
                    {
                        audioConfiguration = new AudioConfigurationService().Load();
                    }
                    // Federated Site
                    else
                    {
                        audioConfiguration = new AudioConfigurationServiceReadOnly(siteData.SiteId).Load();
                    }

                    // Runs on this site's freshly loaded groups, before they are appended.
                    var siteAudioGroups = audioConfiguration.FolderToAudioGroupMap.Values.ToList();
                    CleanUpAudioConfiguration(siteAudioGroups);

                    // Reached only when this site's configuration loaded without an exception.
                    audioGroups.AddRange(siteAudioGroups);
                }
                catch (MIPException e)
                {
                    // Known VMS, access and disposal errors are logged. Any other error goes to
                    // the tracker. In every case the loop moves on to the next site.
                    Log.Error($"Audio configuration failed to load from site: {siteData?.SiteId?.Id}", e);
                }
                catch (FaultException<UnauthorizedAccessFault> e)
                {
                    Log.Error($"Audio configuration failed to load from site: {siteData?.SiteId?.Id}", e);
                }
                catch (ObjectDisposedException e)
                {
                    // Only the message is logged here, not the exception object.
                    Log.Error($"Audio configuration failed to load. Site: {siteData?.SiteId?.Id}. {e.Message}",
                        Array.Empty<object>());
                }
                catch (Exception e)
                {
                    Tracker.Instance.TrackError("Load Audio Configuration Error", e,
                        $"{siteData?.SiteId?.Id}");
                }
            }

            return audioGroups;
        }

        private static void CleanUpAudioConfiguration(List<AudioGroup> audioGroups)
        {
            // A single group with a null Id, or a single null entry, is treated as an empty
            // configuration and cleared with no corruption report. Example: [null] becomes []
            // silently, while [g1, null] goes through RemoveAnyNullsFromConfiguration and is
            // reported.
            if (audioGroups.Count == 1 && audioGroups[0]?.Id == null)
            {
                audioGroups.Clear();
            }
            else
            {
                RemoveAnyNullsFromConfiguration(audioGroups);
            }
        }

        /// <summary>
        /// We sadly have to do this because the XmlSerializer will for example deserialize a null string as an empty string,
        /// and will add null objects to lists.
        /// 
        /// The other option would be to create our own serializer and customize the behavior, but that is alot more work.
        /// </summary>
        private static void RemoveAnyNullsFromConfiguration(List<AudioGroup> audioGroups)
        {
            try
            {
                // Walks backwards so that RemoveAt never shifts an index not yet visited.
                for (int audioGroupIndex = audioGroups.Count - 1; audioGroupIndex >= 0; audioGroupIndex--)
                {
                    // Groups that are null or have a null Id are dropped. In a kept group, null
                    // lists are replaced by empty ones and null entries are removed from the
                    // lists.
                    if (audioGroups[audioGroupIndex] == null)
                    {
                        TrackAudioCorruption("AudioGroup was null");
                        audioGroups.RemoveAt(audioGroupIndex);
                        continue;
                    }

                    if (audioGroups[audioGroupIndex].Id == null)
                    {
                        TrackAudioCorruption("AudioGroup.Id was null");
                        audioGroups.RemoveAt(audioGroupIndex);
                        continue;
                    }

                    if (audioGroups[audioGroupIndex].SpeakerList == null)
                    {
                        TrackAudioCorruption("SpeakerList was null");
                        audioGroups[audioGroupIndex].SpeakerList = new List<FQID>();
                    }
                    else
                    {
                        audioGroups[audioGroupIndex].SpeakerList =
                            RemoveNullsFromList(audioGroups[audioGroupIndex].SpeakerList,
                                audioGroups[audioGroupIndex].Name);
                    }

                    if (audioGroups[audioGroupIndex].CameraList == null)
                    {
                        TrackAudioCorruption("CameraList was null");
                        audioGroups[audioGroupIndex].CameraList = new List<FQID>();
                    }
                    else
                    {
                        audioGroups[audioGroupIndex].CameraList =
                            RemoveNullsFromList(audioGroups[audioGroupIndex].CameraList,
                                audioGroups[audioGroupIndex].Name);
                    }

                    if (audioGroups[audioGroupIndex].ZoneList == null)
                    {
                        TrackAudioCorruption("ZoneList was null");
                        audioGroups[audioGroupIndex].ZoneList = new List<Zone>();
                    }
                    else
                    {
                        audioGroups[audioGroupIndex].ZoneList =
                            RemoveNullsFromList(audioGroups[audioGroupIndex].ZoneList,
                                audioGroups[audioGroupIndex].Name);
                    }
                }
            }
            catch (Exception e)
            {
                // An exception stops cleanup partway and is only tracked, so the list may be left
                // partly repaired.
                Tracker.Instance.TrackError("Exception at AudioConfiguration validation", e);
            }
        }

        private static List<T> RemoveNullsFromList<T>(List<T> list, string name)
        {
            // Removes entries in place and returns the same list; the group name is used as the
            // corruption detail.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (list[i] == null)
                {
                    TrackAudioCorruption(name);
                    list.RemoveAt(i);
                }
            }

            return list;
        }

        private static void TrackAudioCorruption(string error)
        {
            // Only the first error reaches the tracker, and it is sent without an exception
            // object.
            if (!audioCorruptionTracked)
            {
                Tracker.Instance.TrackError(AudioCorruption, null, error);
                audioCorruptionTracked = true;
            }
        }
    }
}
