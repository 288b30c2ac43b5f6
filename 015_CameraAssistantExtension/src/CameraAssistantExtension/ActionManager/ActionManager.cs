using System;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows.Forms;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Actions;
using Telvonex.OptimizerCommon.UI.Elements;
using CameraAssistantExtension.ActionManager.UI;
using CameraAssistantExtension.Properties;
using VideoOS.Platform;
using VideoOS.Platform.Admin;

namespace CameraAssistantExtension.ActionManager
{
    /// <summary>
    /// Class to handle configuration of Action Manager.
    /// </summary>
    public class ActionManager : ItemManager, IDisposable
    {
        /// <summary>
        /// The most recently created control, disposed together with this manager.
        /// </summary>
        private UserControl userControl;

        /// <summary>
        /// Starts at DateTime.MinValue, so the first communication error is always shown.
        /// </summary>
        private DateTime lastShowedError;

        /// <summary>
        /// Creates an ActionManager object.
        /// </summary>
        public ActionManager()
        {
        }

        /// <summary>
        /// Creates the user control displayed when entering the Actions tab.
        /// </summary>
        /// <returns>An ActionManagerUserControl.</returns>
        public override UserControl GenerateDetailUserControl()
        {
            try
            {
                // Create main control
                userControl = new ActionManagerUserControl
                {
                    Dock = DockStyle.Fill
                };
            }
            catch (Exception ex)
            {
                // Unwrap one level of AggregateException, so a failure wrapped by a task is tested
                // by its own type.
                if (ex is AggregateException innerExceptionWrapper && innerExceptionWrapper.InnerException != null)
                {
                    ex = innerExceptionWrapper.InnerException;
                }

                if (ex is TaskCanceledException)
                {
                    // Do nothing. Lost connection or cancelled.
                }
                else if (ex is MIPException || ex is HttpRequestException || ex is SocketException)
                {
                    // No need to track exceptions that likely is caused by lost connection to HTTP server.
                    if (DateTime.Now - lastShowedError > TimeSpan.FromSeconds(1))
                    {
                        // Reached at most once per second. Errors within a second of the last
                        // dialog are neither logged nor shown, which avoids a stack of dialogs
                        // during an outage.
                        Log.Error($"Communication or API error when trying to init {nameof(ActionManager)} control.", ex);
                        InfoDisplay infoDisplay = new InfoDisplay(string.Format(Resources.ActionManagerLoadError, ex.GetType().Name, ex.Message));
                        infoDisplay.ShowDialog();
                        lastShowedError = DateTime.Now;
                    }
                }
                else
                {
                    Tracker.Instance.TrackException(ex);
                }
            }

            // Null if the first creation failed. A later failure returns the previously created
            // control.
            return userControl;
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Dispose.
        /// </summary>
        /// <param name="disposing">Whether we're disposing.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the most recently created control is disposed here.
            if (disposing && userControl != null)
            {
                userControl.Dispose();
            }
        }
    }
}
