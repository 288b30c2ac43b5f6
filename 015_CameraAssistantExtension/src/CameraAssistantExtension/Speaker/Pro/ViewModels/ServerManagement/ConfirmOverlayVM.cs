/*
 * Confirmation overlay for deleting an audio server. InitForm stores the server to remove, and the
 * confirm command deletes it through the server management service. After a successful delete the
 * overlay hides and raises Success. Cancel comes from the base overlay and is refused while the
 * delete is running.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Telvonex.OptimizerCommon.Administration;
using CameraAssistantExtension.Properties;
using CameraAssistantExtension.Speaker.Pro.Models;
using CameraAssistantExtension.Speaker.Pro.Services.ServerManagement;
using CommunityToolkit.Mvvm.Input;

namespace CameraAssistantExtension.Speaker.Pro.ViewModels.ServerManagement
{
    internal class ConfirmOverlayVM : OverlayVM
    {
        private string message;
        private AampServerModel site;

        private readonly IAampServerManagementService aampServerManagementService = new AampServerManagementService();

        public ConfirmOverlayVM()
        {
        }

        public string Message
        {
            get => message;
            set => SetProperty(ref message, value);
        }

        /// <summary>
        /// A new command on each read. DeleteServer runs off the UI thread; if it throws, the
        /// error is tracked, the overlay stops loading, stays shown and Success is not raised.
        /// </summary>
        public ICommand ConfirmCommand => new AsyncRelayCommand(async () =>
        {
            // Tracked before the delete runs, so it is recorded whether or not the delete
            // succeeds.
            Tracker.Instance.TrackEvent("Audio Manager Pro Server Delete");

            IsLoading = true;
            try
            {
                // Uses the site passed to InitForm, so InitForm must be called before the command
                // executes.
                await Task.Run(() => aampServerManagementService.DeleteServer(site.Id));
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Audio Manager Pro Server Delete");
                IsLoading = false;
                return;
            }

            IsLoading = false;
            Show = false;

            OnSuccess(EventArgs.Empty);
        });

        public void InitForm(AampServerModel site)
        {
            this.site = site;
        }
    }
}
