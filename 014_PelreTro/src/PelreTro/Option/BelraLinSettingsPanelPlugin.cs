/*
 * Provides the options panel for the dewarping settings. GenerateUserControl loads the stored
 * settings, registers themed resources, builds the user control and copies the stored values into
 * its view model. TrySaveChanges copies the values back and saves them, and CloseUserControl lets
 * the view model react before the control is dropped. Most values come from
 * DewarpSettingsManager.PrivateStore, while AllowOperatorControl comes from FollowServerStore. The
 * userControl field is the state shared by these calls.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.UI.Elements;
using Telvonex.OptimizerCommon.UI.Wpf.Theme;
using PelreTro.Properties;
using PelreTro.Utility;
using VideoOS.Platform.Client;
using VideoOS.Platform.ConfigurationItems;

namespace PelreTro.Option
{
    class BelraLinSettingsPanelPlugin : SettingsPanelPlugin
    {
        /// <summary>
        /// Set by GenerateUserControl and cleared by CloseUserControl. TrySaveChanges reads it, so
        /// saving needs a control that was generated and not yet closed.
        /// </summary>
        BelraLinSettingsPanelUserControl userControl;

        public override Guid Id
        {
            get
            {
                return VideoDewarpDefinition.ZalmeLixOptionsDialog;
            }
        }

        public override string Title
        {
            get
            {
                return Resources.BelraLiningOptions;
            }
        }

        public override void Close()
        {
        }


        public override void CloseUserControl()
        {
            try
            {
                // The view model's Close may show a restart notice when the renderer or snapshot
                // setting changed. The field is cleared only after that returns.
                userControl.ViewModel.Close();
                userControl = null;
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }


        public override System.Windows.Controls.UserControl GenerateUserControl()
        {            
            try
            {
                // Loads the stores before their Options are read below.
                DewarpSettingsManager.Load();

                // Each resource in GlobalThemeResources.List is registered with the theme handler
                // before the control is constructed.
                foreach (ThemedResource resource in GlobalThemeResources.List)
                {
                    Telvonex.OptimizerCommon.UI.Wpf.Theme.ThemeHandler.Instance.RegisterThemedResource(resource);
                }

                userControl = new BelraLinSettingsPanelUserControl();
                userControl.ViewModel.JoystickSensitivity = DewarpSettingsManager.PrivateStore.Options.JoystickSensitivity;
                userControl.ViewModel.CompatibilityRenderer = DewarpSettingsManager.PrivateStore.Options.IsCompatibilityMode;
                userControl.ViewModel.ShowFPS = DewarpSettingsManager.PrivateStore.Options.ShowFPS;
                userControl.ViewModel.ShowOverlay = DewarpSettingsManager.PrivateStore.Options.ShowOverlay;
                userControl.ViewModel.DynamicResolution = DewarpSettingsManager.PrivateStore.Options.DynamicResolution;

                userControl.ViewModel.SnapshotPath = DewarpSettingsManager.PrivateStore.Options.SnapshotPath;
                userControl.ViewModel.EnableSnapshots = DewarpSettingsManager.PrivateStore.Options.EnableSnapshots;

                userControl.ViewModel.AllowOperatorControl = DewarpSettingsManager.FollowServerStore.Options.AllowOperatorControl;

                // Runs after every value is copied in, so the view model records the loaded
                // snapshot and renderer settings as its starting state.
                userControl.ViewModel.Init();              
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);                
            }
            // If an exception is thrown before the control is built, the exception is tracked and
            // whatever the field held before is returned.
            return userControl;
        }



        public override void Init()
        {
        }

        public override bool TrySaveChanges(out string errorMessage)
        {
            try
            {
                SaveProperties(true);

                DewarpSettingsManager.PrivateStore.Options.JoystickSensitivity = userControl.ViewModel.JoystickSensitivity;
                DewarpSettingsManager.PrivateStore.Options.IsCompatibilityMode = userControl.ViewModel.CompatibilityRenderer;
                DewarpSettingsManager.PrivateStore.Options.ShowFPS = userControl.ViewModel.ShowFPS;
                DewarpSettingsManager.PrivateStore.Options.ShowOverlay = userControl.ViewModel.ShowOverlay;
                DewarpSettingsManager.PrivateStore.Options.SnapshotPath = userControl.ViewModel.SnapshotPath;
                DewarpSettingsManager.PrivateStore.Options.EnableSnapshots = userControl.ViewModel.EnableSnapshots;
                DewarpSettingsManager.FollowServerStore.Options.AllowOperatorControl = userControl.ViewModel.AllowOperatorControl;
                DewarpSettingsManager.PrivateStore.Options.DynamicResolution = userControl.ViewModel.DynamicResolution;
                // Called once, after the fields in both stores have been assigned.
                DewarpSettingsManager.Save();

                errorMessage = string.Empty;
                return true;                
            }
            catch (Exception ex)
            {
                // Any failure, including a control that was never generated or was already closed,
                // is reported through errorMessage and a false return instead of being thrown.
                errorMessage = ex.Message;
                Tracker.Instance.TrackError("Error Saving Dewarp Settings", ex);
                return false;
            }
        }
    }
}
