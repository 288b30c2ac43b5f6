using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Persistence;
using Telvonex.OptimizerCommon.Services.SpeakerManager;

using CameraAssistantExtension.Properties;

using VideoOS.Platform;
using VideoOS.Platform.Data;
using VideoOS.Platform.Login;

namespace CameraAssistantExtension.Speaker.Client {
    [Localizable(false)]
    internal static class SpeakerHelper
    {
        /// <summary>
        /// Keeps only targets that are both flagged for the side panel and accessible. On the two
        /// caught exceptions, whatever was collected so far is returned, possibly an empty list.
        /// Any other exception reaches the caller.
        /// </summary>
        public static List<IAudioTarget> GetSidePanelSpeakers()
        {
            List<IAudioTarget> sidePanelSpeakers = new List<IAudioTarget>();

            try
            {
                IList<IAudioTarget> audioTargets = AudioTargetClientManager.Instance.GetAllAudioTargets();

                foreach(IAudioTarget audioTarget in audioTargets)
                {
                    if(audioTarget.ShowInSidePanel && audioTarget.IsAccessible)
                    {
                        sidePanelSpeakers.Add(audioTarget);
                    }
                }
            }
            catch(TypeLoadException ex)
            {
                //This error only occurs when user has incompatible device type installed. Happens with old Camera Assistant-plugins gone rogue.
                var kind = Configuration.Instance.GetItemsByKind(Kind.Server).FirstOrDefault()
                    ?.Properties.FirstOrDefault(p => p.Key == "ProductName");
                Tracker.Instance.TrackError("GetSidePanelSpeakers Error", ex, $"ProductName: {kind?.Value}");
            }
            catch(MilestoneItemStoreServiceException ex)
            {
                Log.Error("Error when fetching Audio Edge zones from database.", ex);
            }

            return sidePanelSpeakers;
        }

        /// <remarks>
        /// This is a hack to remove when Opti 6.2 is released.
        /// Hack because AudioManager already creates end-user bookmarks on 'Play' -event, but this hack to be hotfixed for Opti 6.1
        /// </remarks>
        public static void CreateBookmark(IAudioTarget speakerZone, String clipName, FQID cameraFQID)
        {
            // Without a camera, nothing is created and nothing is reported.
            if (cameraFQID != null)
            {
                DateTime now = DateTime.Now;

                // Uses the first cached login's user name, which assumes the cache holds at least
                // one entry.
                string username = LoginSettingsCache.LoginSettings[0].UserName;
                // The window starts 10 s before now and ends 30 s after, with now as the reference
                // time. A clip played at 12:00:00 gives 11:59:50 to 12:00:30.
                Bookmark bookmark = BookmarkService.Instance.BookmarkCreate(
                    cameraFQID,
                    now.AddSeconds(-10),
                    now,
                    now.AddSeconds(30)
                    ,null,
                    Resources.AudioClipPlayed,
                    string.Format(Resources.UserPlayedAudioClipOnDevice, username, clipName, speakerZone.Name)); //No need to translate bookmark text, lack of support in Milestone API.

                // A failed create is only tracked, so the caller never sees the failure.
                if (bookmark == null)
                {
                    Tracker.Instance.TrackError("Could not create bookmark");
                }
            }
        }
    }
}
