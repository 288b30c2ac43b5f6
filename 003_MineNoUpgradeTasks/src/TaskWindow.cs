/*
 * Borderless, always-on-top progress window that runs the queued actions one after another and
 * reports the outcome through its DialogResult. Loading starts RunActionAsync on the UI thread.
 * Actions run on the thread pool unless they need user input, and awaits resume on the UI thread
 * so that labels can be updated. The window stays invisible for four seconds, and after 30 seconds
 * it shows a Cancel button that cancels the shared token.
 */
using Telvonex.OptimizerCommon.UI.Util;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace MineNo.UpgradeTasks
{
    internal partial class TaskWindow : Form
    {
        private readonly List<ActionDefinition> actionDefinitionList;
        /// <summary>
        /// A single source serves the whole run; the Cancel button cancels it, and every action
        /// receives its token.
        /// </summary>
        private readonly CancellationTokenSource cts = new CancellationTokenSource();

        public TaskWindow(List<ActionDefinition> actionDefinitionList)
        {
            InitializeComponent();

            marqueeBar.ForeColor = DraraDex.Yellow4;
            marqueeBar.Start();

            // Both timers are fire-and-forget, and any fault in them is only logged.
            DelayWindowVisibilityAsync(TimeSpan.FromSeconds(4)).ContinueWith(a => LogTaskError(a));
            ShowCancelButtonAsync(TimeSpan.FromSeconds(30)).ContinueWith(a => LogTaskError(a));

            // Starts as Abort, so closing before all actions succeed leaves a non-OK result.
            DialogResult = DialogResult.Abort;
            this.actionDefinitionList = actionDefinitionList;
        }

        public event EventHandler<NewLogEntryEventArgs> OnNewLogEntry;

        private void LogTaskError(Task task)
        {
            if (task.IsFaulted)
            {
                Log(task.Exception?.InnerException.Message);
            }
        }

        private async Task RunActionAsync(List<ActionDefinition> actionDefinitionList, CancellationToken ct)
        {
            try
            {
                foreach (var actionDefinition in actionDefinitionList)
                {
                    try
                    {
                        Log("Running action: '" + actionDefinition.Description + "'");
                        descriptionLabel.Text = actionDefinition.Description;
                        // Actions needing input run directly on the UI thread, where they can show
                        // a modal dialog. The others run on the thread pool.
                        if (actionDefinition.RequiresUserInput)
                        {
                            actionDefinition.Run(ct);
                        }
                        else
                        {
                            await Task.Run(() => actionDefinition.Run(ct));
                        }
                    }
                    catch (Exception ex) when (actionDefinition.IgnoreErrors && !(ex is OperationCanceledException))
                    {
                        // Ignorable errors other than cancellation are logged and shown in a
                        // visible window for four seconds, and then the next action runs. Every
                        // other error reaches the outer catch and ends the run.
                        Log("Ignored error: " + descriptionLabel.Text + "\n" + ex.Message + "\n" + ex.StackTrace);
                        Opacity = 1.0;
                        cancelButton.Visible = false;
                        descriptionLabel.Text = "Something went wrong. Continuing anyway...";
                        await Task.Delay(TimeSpan.FromMilliseconds(4000));
                    }
                }

                // If the token was cancelled after the last action completed, the result still
                // stays Abort.
                if (!ct.IsCancellationRequested)
                {
                    DialogResult = DialogResult.OK;
                    // Done is shown only if the window has already become visible.
                    if (Opacity > 0)
                    {
                        cancelButton.Visible = false;
                        descriptionLabel.Text = "Done";
                        await Task.Delay(TimeSpan.FromMilliseconds(500));
                    }
                }
            }
            catch (Exception ex)
            {
                Log("Failed to perform action: " + $"{descriptionLabel.Text}. {ex.Message}\n{ex.GetType()}\n{ex.StackTrace}");
            }
            finally
            {
                // The close is queued through BeginInvoke, so it happens after this method
                // returns, whatever the outcome.
                this.BeginInvoke(new Action(() => Close()));
            }
        }

        /// <summary>
        /// A run shorter than the delay ends before the window is ever shown. The IsDisposed check
        /// covers a window that closed during the delay.
        /// </summary>
        private async Task DelayWindowVisibilityAsync(TimeSpan delay)
        {
            Opacity = 0;
            await Task.Delay(delay);
            if (!IsDisposed)
            {
                Opacity = 1;
            }
        }

        private async Task ShowCancelButtonAsync(TimeSpan delay)
        {
            await Task.Delay(delay);
            if (!IsDisposed)
            {
                cancelButton.Visible = true;
            }
        }

        private void Log(string text)
        {
            OnNewLogEntry?.Invoke(this, new NewLogEntryEventArgs(text));
        }

        private void TaskWindow_Load(object sender, EventArgs e)
        {
            RunActionAsync(actionDefinitionList, cts.Token).ContinueWith(a => LogTaskError(a));
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            cts.Cancel();
        }
    }
}
