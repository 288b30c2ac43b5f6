/*
 * Shows a fixed-size dialog listing the running processes whose names are in the given list. The
 * constructor only builds the controls. On Load the list is filled once and the timer starts, and
 * each tick calls RefreshList again. RefreshList rebuilds the list and raises OnNewLogEntry only
 * when the entries change, and it enables Continue only while nothing matches. Continue ends the
 * dialog with OK and Cancel ends it with Cancel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace MineNo.UpgradeTasks.Processes
{
    /// <summary>
    /// Lists the running programs that block the installation and asks the user to close them.
    /// The list is refreshed every second; Continue is enabled once none is left.
    /// </summary>
    internal class ProcessWindow : Form
    {
        /// <summary>
        /// These are names as Process.GetProcessesByName takes them, without the .exe extension;
        /// the caller's list is kept by reference.
        /// </summary>
        private readonly List<string> processNames;
        private readonly ListBox processList = new ListBox();
        private readonly Button continueButton = new Button();
        private readonly Button cancelButton = new Button();
        private readonly Timer refreshTimer = new Timer();

        public ProcessWindow(List<string> processNames)
        {
            this.processNames = processNames;

            Text = "Close running programs";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(360, 220);
            MaximizeBox = false;
            MinimizeBox = false;

            var label = new Label { Text = "Close these programs to continue:", Location = new Point(12, 12), AutoSize = true };
            processList.SetBounds(12, 36, 336, 130);
            continueButton.Text = "Continue";
            continueButton.SetBounds(192, 180, 75, 25);
            continueButton.Click += (s, e) => { DialogResult = DialogResult.OK; Close(); };
            cancelButton.Text = "Cancel";
            cancelButton.SetBounds(273, 180, 75, 25);
            cancelButton.DialogResult = DialogResult.Cancel;
            Controls.AddRange(new Control[] { label, processList, continueButton, cancelButton });
            AcceptButton = continueButton;
            CancelButton = cancelButton;

            // This is a Windows Forms timer, so Tick runs on the UI thread and RefreshList can
            // change the controls directly.
            refreshTimer.Interval = 1000;
            refreshTimer.Tick += (s, e) => RefreshList();
            Load += (s, e) =>
            {
                RefreshList();
                refreshTimer.Start();
            };
        }

        public event EventHandler<NewLogEntryEventArgs> OnNewLogEntry;

        private void RefreshList()
        {
            var running = processNames.SelectMany(n => Process.GetProcessesByName(n)).Select(p => $"{p.ProcessName} ({p.Id})").ToList();
            // Comparing with the shown items keeps the log quiet on unchanged ticks, and order
            // counts too. For example, one "client" with id 10 shows "client (10)" and logs "Found
            // 1 ..."; when it exits, the list empties and logs "Found 0 ...". If nothing runs at
            // first, the empty list already matches and nothing is logged.
            if (!running.SequenceEqual(processList.Items.Cast<string>()))
            {
                processList.Items.Clear();
                processList.Items.AddRange(running.ToArray());
                OnNewLogEntry?.Invoke(this, new NewLogEntryEventArgs($"Found {running.Count} running client processes"));
            }

            continueButton.Enabled = running.Count == 0;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The timer is not among Controls, so base.Dispose would not dispose it; disposing
                // it here stops the ticks.
                refreshTimer.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
