/*
 * Creates the WPF control for the cardholder management view item. Each call closes any MainView
 * built earlier, then builds a new one bound to a fresh MainViewModel and keeps it so a later call
 * or Dispose can close it. Platform, not-implemented and item-store failures are logged and shown
 * to the user as a notification, while other failures are only tracked. In both cases an empty
 * ViewItemWpfUserControl is returned, so the host never receives null.
 */
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Persistence;
using Telvonex.OptimizerCommon.UI.Elements;
using CameraAssistantExtension.Properties;
using CameraAssistantExtension.SecureEntry.Client.CardholderManagement.UI;
using CameraAssistantExtension.SecureEntry.Client.CardholderManagement.ViewModels;
using System;
using System.ComponentModel;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace CameraAssistantExtension.SecureEntry.Client.CardholderManagement
{
    [Localizable(false)]
    internal class CardholderManagementViewItemManager : ViewItemManager, IDisposable
    {
        /// <summary>
        /// Holds the most recent view so it can be closed before a replacement is built or when the
        /// manager is disposed.
        /// </summary>
        private MainView cardholderManagementViewItemUserControl = null;

        public CardholderManagementViewItemManager() : base("CardholderManagementViewItemManager")
        { }

        public override void PropertiesLoaded()
        {
            try
            {
                // Do nothing
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        public override ViewItemWpfUserControl GenerateViewItemWpfUserControl()
        {
            try
            {
                // Closing first keeps at most one MainView from this manager open at a time.
                CloseCardholderManagementUserControl();

                cardholderManagementViewItemUserControl = new MainView();
                // A new view model per view; its constructor starts loading connection info at
                // once.
                cardholderManagementViewItemUserControl.DataContext = new MainViewModel();

                return cardholderManagementViewItemUserControl;
            }
            catch (Exception ex) when (ex is MIPException || ex is NotImplementedException || ex is MilestoneItemStoreServiceException)
            {
                // The notification text is formatted from the tab title and the exception message.
                Log.Error("Failed to load cardholder management view.", ex);
                new InfoDisplay(string.Format(Resources.CardholderManagementLoadFailedMessage,
                    Resources.CardholderManagementTabTitle, ex.Message)).ShowAsNotification(nameof(CardholderManagementViewItemManager));
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }

            // Reached only after an exception.
            return new ViewItemWpfUserControl();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                CloseCardholderManagementUserControl();
            }
        }

        /// <summary>
        /// Can run repeatedly: with no view held, the null-conditional skips Close and the
        /// reference stays null.
        /// </summary>
        private void CloseCardholderManagementUserControl()
        {
            cardholderManagementViewItemUserControl?.Close();
            cardholderManagementViewItemUserControl = null;
        }
    }
}
