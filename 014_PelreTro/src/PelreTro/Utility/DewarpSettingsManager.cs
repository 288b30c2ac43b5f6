/*
 * Holds the plug-in's two settings stores: one per user, and one following the server, each keyed
 * by a GUID from VideoDewarpDefinition. Load only reports the current option values to the
 * tracker. Save writes both stores back.
 */
using PelreTro.Option;
using PelreTro.Properties;
using Telvonex.OptimizerCommon.Persistence;
using VideoOS.Platform;
using VideoOS.Platform.Admin;
using VideoOS.Platform.Login;

namespace PelreTro.Utility
{
    internal static class DewarpSettingsManager
    {
        /// <summary>
        /// Passes true as the second argument, where FollowServerStore passes userPrivate: false.
        /// AllowOperatorControl is the only option any code here reads from the follow-server
        /// store.
        /// </summary>
        public static readonly MilestoneUserOptionsStore<DewarpSettingsPrivate> PrivateStore = new(
            VideoDewarpDefinition.PrivateProperties, true);
        public static readonly MilestoneUserOptionsStore<DewarpSettingsFollowServer> FollowServerStore = new(
            VideoDewarpDefinition.FollowServerProperties,
            userPrivate: false);

        public static void Load()
        {
            TrackSettings();
        }
        private static void TrackSettings()
        {
            // These property names match the keys GetSystemInfo sends with the session-start
            // event, so both reports describe the settings the same way.
            Tracker.Instance.SetProperty("Compatibility Mode:", PrivateStore.Options.IsCompatibilityMode.ToString());
            Tracker.Instance.SetProperty("Show FPS:", PrivateStore.Options.ShowFPS.ToString());
            Tracker.Instance.SetProperty("Show Overlay:", PrivateStore.Options.ShowOverlay.ToString());
            Tracker.Instance.SetProperty("Snapshot Path:", PrivateStore.Options.SnapshotPath);
            Tracker.Instance.SetProperty("Enable Snapshots:", PrivateStore.Options.EnableSnapshots.ToString());
            Tracker.Instance.SetProperty("Allow Operator Control:", FollowServerStore.Options.AllowOperatorControl.ToString());
            Tracker.Instance.SetProperty("Dynamic Resolution:", PrivateStore.Options.DynamicResolution.ToString());
        }
        public static void Save()
        {
            PrivateStore.Save();
            FollowServerStore.Save();
        }
    }
}
