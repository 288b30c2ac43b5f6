using System;
using System.Collections.Generic;
using Telvonex.OptimizerCommon.Persistence;

namespace CameraAssistantExtension.Speaker.Common.Config
{
    /// <summary>
    /// Keeps the speaker manager settings of each VMS user, by user id, in one item of the VMS
    /// item store. A user with nothing saved gets the defaults.
    /// </summary>
    internal class SpeakerManagerUserSettingService
    {
        private readonly MilestoneItemStoreService<Dictionary<string, UserSettings>> store =
            new MilestoneItemStoreService<Dictionary<string, UserSettings>>(new Guid("5F0C5D3E-2A4B-4E8F-9C61-7D2B3A9E1F40"));
        private readonly string userId;

        public SpeakerManagerUserSettingService(string userId)
        {
            this.userId = userId ?? string.Empty;
        }

        public UserSettings GetUserSettings()
        {
            return store.Load().TryGetValue(userId, out var settings) && settings != null ? settings : new UserSettings();
        }

        /// <summary>
        /// Writes the whole store back, so the other users' settings are kept as loaded.
        /// </summary>
        public void SetUserSettings(UserSettings settings)
        {
            var allSettings = store.Load();
            allSettings[userId] = settings;
            store.Save(allSettings);
        }
    }
}
