/*
 * Shows the speaker introduction wizard and records a tracking event about it. One wizard window
 * is kept in static fields and reused across calls until it closes, and closing clears it so the
 * next call builds a new one. The caller's flag, or else the current user's ShowIntroduction
 * setting, decides whether the window is shown. When it is not shown, the tracking event is sent
 * at once.
 */
using Telvonex.OptimizerCommon.Administration;
using Telvonex.OptimizerCommon.UI.Wpf;
using CameraAssistantExtension.Speaker.Common.Config;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Interop;
using VideoOS.Platform;

namespace CameraAssistantExtension.Speaker.Common.Wizard
{
    [Localizable(false)]
    class WizardHelper
    {
        /// <summary>
        /// Shared by every call. Null means no wizard exists, so the next call creates and wires up
        /// a new one.
        /// </summary>
        static Window wizardWindow;
        static WindowInteropHelper wizardWindowInteropHelper;

        public static void ShowIntroWizardWindow(bool ignoreShouldShowSetting)
        {
            // only allow one wizard at a time
            if (wizardWindow == null)
            {
                wizardWindow ??= new IntroductionWizard
                {
                    Title = Properties.Resources.SpeakerIntroTitle,
                    ResizeMode = ResizeMode.NoResize,
                    Icon = Telvonex.OptimizerCommon.Properties.Resources.Optimizer_16x16.ToBitmapImage(),
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                // Sets the process's main window as the wizard's owner so that CenterOwner places
                // the wizard over that window.
                wizardWindowInteropHelper = new WindowInteropHelper(wizardWindow)
                    { Owner = Process.GetCurrentProcess().MainWindowHandle };
                wizardWindow.Closed += (s, e) =>
                {
                    // Cleared before tracking runs, so a later call can build a fresh wizard even
                    // if sending the event throws.
                    wizardWindow = null;
                    // Only send the event for when the user chooses to click X to skip the wizard.
                    // If the Close button is clicked to exit the wizard before the user has seen all the pages, the count doesn't get updated.
                    if (wizardWindowInteropHelper.Handle != IntPtr.Zero)
                    {
                        SendIntroTrackingEvent();
                    }
                };
            }

            // True shows the wizard without reading the user's settings.
            if (ignoreShouldShowSetting)
            {
                wizardWindow.Show();
            }
            else
            {
                String xpUserName = new XProtectUserService().GetUserId();
                SpeakerManagerUserSettingService speakerUserSettingService = new SpeakerManagerUserSettingService(xpUserName);
                UserSettings clientSetting = speakerUserSettingService.GetUserSettings();

                if (clientSetting.ShowIntroduction)
                {
                    wizardWindow.Show();
                }
                else
                {
                    // When the setting hides the intro, the window is created but not shown, and
                    // the event is sent immediately.
                    SendIntroTrackingEvent();
                }
            }
        }

        private static void SendIntroTrackingEvent()
        {
            String xpUserId = new XProtectUserService().GetUserId();
            SpeakerManagerUserSettingService speakerUserSettingService = new SpeakerManagerUserSettingService(xpUserId);
            UserSettings clientSetting = speakerUserSettingService.GetUserSettings();

            // ToString turns the boolean into "True" or "False", so ShownAllIntroPages is sent as
            // text alongside the user id.
            Dictionary<string, string> properties = new Dictionary<string, string>()
            {
                {"XProtectUserId2", xpUserId },
                {"ShownAllIntroPages", clientSetting.ShownAllIntroPages.ToString() }
            };

            Tracker.Instance.TrackEvent("Speaker Manager Intro", properties, null);
        }
    }
}
