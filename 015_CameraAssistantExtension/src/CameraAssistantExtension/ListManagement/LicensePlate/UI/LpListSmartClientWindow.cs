/*
 * Hosts the license-plate list management control in a form and keeps it matched to the client's
 * light or dark theme. The constructor subscribes to the platform's theme-changed message and
 * applies the current theme at once. Each later message maps its theme to ExtendedTheme.Dark or
 * Light and passes it to the child control. Dispose unregisters the subscription.
 */
using Telvonex.OptimizerCommon.Administration.ListManagement.LicensePlate;
using Telvonex.OptimizerCommon.UI;

using System;

using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;

namespace CameraAssistantExtension.ListManagement.LicensePlate.UI {
    internal partial class LpListSmartClientWindow : OptimizerForm {
        /// <summary>
        /// Handle returned by RegisterReceiver. Dispose needs it to unregister the receiver, and it
        /// is cleared afterwards.
        /// </summary>
        private object themeChangedReceiver = null;
        private bool isCreated = false;

        public LpListSmartClientWindow() {
            InitializeComponent();

            themeChangedReceiver = EnvironmentManager.Instance.RegisterReceiver(ThemeChangedIndicationHandler, new MessageIdFilter(MessageId.SmartClient.ThemeChangedIndication));
            ApplyTheme(VideoOS.Platform.ClientControl.Instance.Theme.ThemeType);
        }

        public void SelectList(Guid id, LicensePlateListType listType = LicensePlateListType.Allow) {
            lpListManagementUserControl.SelectList(id, listType);
        }

        private object ThemeChangedIndicationHandler(Message message, FQID destination, FQID sender) {
            // Messages whose Data is not a ThemeType are ignored, and the handler returns null in
            // every case.
            if (message?.Data is ThemeType theme) {
                ApplyTheme(theme);
            }

            return null;
        }

        private void ApplyTheme(ThemeType themeType) {
            // Any theme type other than Dark falls back to the Light instance.
            var theme = themeType == ThemeType.Dark
                ? ExtendedTheme.Dark as Theme
                : ExtendedTheme.Light as Theme;

            lpListManagementUserControl.ApplyTheme(theme as ExtendedTheme);
            BackColor = theme.BackColor;
        }

        private void RemoveThemeChangedListener() {
            EnvironmentManager.Instance.UnRegisterReceiver(themeChangedReceiver);
            themeChangedReceiver = null;
        }

        private void LpListSmartClientWindow_Shown(object sender, EventArgs e) {
            // The first Shown only marks the form as created; every later Shown reloads the lists.
            if (isCreated) {
                lpListManagementUserControl.RefreshLists();
            }

            isCreated = true;
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                components?.Dispose();
                RemoveThemeChangedListener();
            }
            base.Dispose(disposing);
        }
    }
}
