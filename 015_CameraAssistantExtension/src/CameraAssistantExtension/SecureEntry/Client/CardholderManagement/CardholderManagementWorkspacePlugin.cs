/*
 * Sets up the cardholder management workspace when Init runs. It registers the dark and light
 * error-state drawing resources with the shared theme handler and initializes
 * CardholderManagementThemeHandler. Then it names the workspace layout and inserts the cardholder
 * management view item at position 0. Any failure is tracked and swallowed, and the steps after it
 * are skipped.
 */
using Telvonex.OptimizerCommon.UI.Wpf.Theme;
using CameraAssistantExtension.SecureEntry.Client.CardholderManagement.UI.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace CameraAssistantExtension.SecureEntry.Client.CardholderManagement
{
    internal class CardholderManagementWorkSpacePlugin : WorkSpacePlugin
    {
        /// <summary>
        /// Resource paths within the CameraAssistant assembly; ThemedResource receives the dark
        /// variant before the light one.
        /// </summary>
        [Localizable(false)]
        private const string ErrorStatesDrawingImagesPathDarkTheme
            = "SecureEntry/Common/UI/ResourceDictionaries/ErrorStateDrawingImagesDark.xaml";
        [Localizable(false)]
        private const string ErrorStatesDrawingImagesPathLightTheme
            = "SecureEntry/Common/UI/ResourceDictionaries/ErrorStateDrawingImagesLight.xaml";

        public override Guid Id => Guid.Parse("21D559B1-5C54-4A6A-ADA6-C252FC27BCDE");
        public override string Name => CameraAssistantExtension.Properties.Resources.CardholderManagementTabTitle;

        public override void Close()
        { }

        public override void Init()
        {
            try
            {
                ThemeHandler.Instance.RegisterThemedResource(new ThemedResource(
                    OptimizerAssembly.CameraAssistant, ErrorStatesDrawingImagesPathDarkTheme,
                    ErrorStatesDrawingImagesPathLightTheme));

                // Must run before any MainViewModel is created, because that constructor reads
                // CardholderManagementThemeHandler.Instance, which throws until Init has run.
                CardholderManagementThemeHandler.Init();

                ViewAndLayoutItem.Name = Name;
                // Passes an empty property dictionary for the inserted view item.
                ViewAndLayoutItem.InsertViewItemPlugin(0, new CardholderManagementViewItemPlugin(), new Dictionary<string, string>());
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
    }
}
