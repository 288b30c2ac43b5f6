/*
 * Checks that the dewarp settings saved from a panel view model can be read back into a new view
 * model. Settings go into two option stores through DewarpSettingsManager, and
 * DewarpSettingsManager.Save writes them. The test then builds new MilestoneUserOptionsStore
 * objects to read them, fills a second view model from those and calls Init on it. It also checks
 * that only the private properties exist as a configuration entry read with the true flag.
 */
using System.Collections.Generic;
using System.ComponentModel;
using PelreTro;
using PelreTro.Option;
using PelreTro.Utility;
using Telvonex.OptimizerCommon.Persistence;
using VideoOS.Platform;
using Xunit;

namespace Telvonex.Tests.Dewarp
{
    /// <summary>
    /// xUnit runs the classes of one collection one after another, so the site and option stores
    /// these tests change are never written by two tests at the same time.
    /// </summary>
    [Collection("VideoOS site")]
    public class SettingsPanelTests
    {
        /// <summary>
        /// Loads the default site file before each test, since the option stores and
        /// Configuration.Instance read from it.
        /// </summary>
        public SettingsPanelTests()
        {
            SiteFile.Load(SiteFile.DefaultPath());
        }

        /// <summary>
        /// The settings panel's save (the view model's values into the user's private options and the
        /// shared server options) and its load into a new view model. The panel's WPF control does
        /// not load under Mono, so the view model is filled as the panel fills it.
        /// </summary>
        [Fact]
        public void SavedSettingsAreLoadedAgainAndOnlyTheOperatorSwitchIsShared()
        {
            // The two true flags and the other false flags, with 80 and a set path, are each
            // checked again after the reload, so a value dropped on the way would show.
            var saved = new BelraLinSettingsPanelViewModel
            {
                JoystickSensitivity = 80,
                CompatibilityRenderer = true,
                ShowFPS = true,
                ShowOverlay = false,
                SnapshotPath = "/tmp/dewarp-snapshots",
                EnableSnapshots = false,
                DynamicResolution = false,
                AllowOperatorControl = false
            };
            // Only AllowOperatorControl goes to FollowServerStore; every other value goes to
            // PrivateStore, and one Save call writes both.
            DewarpSettingsManager.PrivateStore.Options.JoystickSensitivity = saved.JoystickSensitivity;
            DewarpSettingsManager.PrivateStore.Options.IsCompatibilityMode = saved.CompatibilityRenderer;
            DewarpSettingsManager.PrivateStore.Options.ShowFPS = saved.ShowFPS;
            DewarpSettingsManager.PrivateStore.Options.ShowOverlay = saved.ShowOverlay;
            DewarpSettingsManager.PrivateStore.Options.SnapshotPath = saved.SnapshotPath;
            DewarpSettingsManager.PrivateStore.Options.EnableSnapshots = saved.EnableSnapshots;
            DewarpSettingsManager.FollowServerStore.Options.AllowOperatorControl = saved.AllowOperatorControl;
            DewarpSettingsManager.PrivateStore.Options.DynamicResolution = saved.DynamicResolution;
            DewarpSettingsManager.Save();

            // New store objects are used rather than the manager's own; the private properties
            // take true as second argument and the shared ones false.
            var privateOptions = new MilestoneUserOptionsStore<DewarpSettingsPrivate>(VideoDewarpDefinition.PrivateProperties, true).Options;
            var sharedOptions = new MilestoneUserOptionsStore<DewarpSettingsFollowServer>(VideoDewarpDefinition.FollowServerProperties, false).Options;
            var loaded = new BelraLinSettingsPanelViewModel
            {
                JoystickSensitivity = privateOptions.JoystickSensitivity,
                CompatibilityRenderer = privateOptions.IsCompatibilityMode,
                ShowFPS = privateOptions.ShowFPS,
                ShowOverlay = privateOptions.ShowOverlay,
                SnapshotPath = privateOptions.SnapshotPath,
                EnableSnapshots = privateOptions.EnableSnapshots,
                DynamicResolution = privateOptions.DynamicResolution,
                AllowOperatorControl = sharedOptions.AllowOperatorControl
            };
            // The handler is attached before Init so that the change notification Init raises is
            // recorded and can be checked below.
            var changed = new List<string>();
            loaded.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            loaded.Init();

            Assert.Equal(80, loaded.JoystickSensitivity);
            Assert.True(loaded.CompatibilityRenderer);
            Assert.True(loaded.ShowFPS);
            Assert.False(loaded.ShowOverlay);
            Assert.Equal("/tmp/dewarp-snapshots", loaded.SnapshotPath);
            Assert.False(loaded.EnableSnapshots);
            Assert.False(loaded.DynamicResolution);
            Assert.False(loaded.AllowOperatorControl);
            // EnableAdminSettings is not filled from the stores: after Init it equals
            // VideoDewarpDefinition.isAdmin.
            Assert.Equal(VideoDewarpDefinition.isAdmin, loaded.EnableAdminSettings);
            Assert.Contains(nameof(BelraLinSettingsPanelViewModel.EnableAdminSettings), changed);
            // The operator switch is the server's (shared by all users), the rest the user's own.
            Assert.Null(Configuration.Instance.GetOptionsConfiguration(VideoDewarpDefinition.FollowServerProperties, true));
            // With the same true argument that gave null for the shared properties above, the
            // private properties are found.
            Assert.NotNull(Configuration.Instance.GetOptionsConfiguration(VideoDewarpDefinition.PrivateProperties, true));
        }
    }
}
