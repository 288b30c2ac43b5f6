/*
 * Polls a UI Automation subtree once per second for ExportCheckBoxWatcher instances until each one
 * hooks a checkbox. There is one poller per parent window handle, kept in a static dictionary.
 * That dictionary and every poller's watcher list share a single lock. Register creates the poller
 * and starts its timer. Each tick hands a scan to the automation thread, which finds the
 * checkboxes under the parent element and offers them to every watcher. A watcher that succeeds is
 * unregistered, and a poller left with no watchers disposes its timer and leaves the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Automation;
using Telvonex.LoggerRegistryConfig;
using VideoOS.Platform;

namespace PelreTro.Client
{
    internal sealed class CheckBoxPoller
    {
        private static readonly object pollersLock = new object();
        /// <summary>
        /// Keyed by parent window handle. A later Register for the same handle reuses the existing
        /// poller, so the element passed then is ignored and the first one keeps being scanned.
        /// </summary>
        private static readonly Dictionary<IntPtr, CheckBoxPoller> pollers = new Dictionary<IntPtr, CheckBoxPoller>();
        private const int CheckBoxPollIntervalMs = 1000;
        private readonly AutomationElement parentElement;
        private readonly IntPtr parentWindow;
        private Timer timer;
        /// <summary>
        /// 0 when idle and 1 while a scan is queued or running; changed only through Interlocked.
        /// </summary>
        private int scanPending;
        private readonly List<ExportCheckBoxWatcher> watchers = new List<ExportCheckBoxWatcher>();

        private CheckBoxPoller(IntPtr parentWindow, AutomationElement parentElement)
        {
            this.parentWindow = parentWindow;
            this.parentElement = parentElement;
        }

        public static void Register(IntPtr parentWindow, AutomationElement parentElement, ExportCheckBoxWatcher watcher)
        {
            if (parentElement == null) { return; }
            lock (pollersLock)
            {
                // Checked under the lock so a disposed watcher is never added.
                if (watcher.IsDisposed) { return; }
                if (!pollers.TryGetValue(parentWindow, out CheckBoxPoller poller))
                {
                    poller = new CheckBoxPoller(parentWindow, parentElement);
                    pollers.Add(parentWindow, poller);
                }
                if (!poller.watchers.Contains(watcher)) { poller.watchers.Add(watcher); }
                poller.EnsureTimerStarted();
            }
        }

        public static void Unregister(IntPtr parentWindow, ExportCheckBoxWatcher watcher)
        {
            lock (pollersLock)
            {
                if (!pollers.TryGetValue(parentWindow, out CheckBoxPoller poller)) { return; }
                poller.watchers.Remove(watcher);
                poller.StopIfIdle();
            }
        }

        private void EnsureTimerStarted()
        {
            if (timer == null)
            {
                // The first tick comes one interval after creation, then repeats every interval
                // until the timer is disposed.
                timer = new Timer(OnTick, null, CheckBoxPollIntervalMs, CheckBoxPollIntervalMs);
            }
        }

        private void StopIfIdle()
        {
            if (watchers.Count > 0) { return; }
            timer?.Dispose();
            timer = null;
            pollers.Remove(parentWindow);
        }

        private void OnTick(object state)
        {
            // If the previous tick is still queued or running, skip this one rather than stacking up work.
            if (Interlocked.CompareExchange(ref scanPending, 1, 0) != 0) { return; }
            // The flag is cleared in finally only after the scan has run on the automation thread.
            // It stays set while the work is queued, and an exception cannot leave it stuck.
            ExportCheckBoxWatcher.RunOnAutomationThread(() =>
            {
                try { ScanAndHook(); }
                finally { Interlocked.Exchange(ref scanPending, 0); }
            });
        }

        private void ScanAndHook()
        {
            ExportCheckBoxWatcher[] snapshot;
            lock (pollersLock)
            {
                // A tick that was queued before the last watcher left finds an empty list and does
                // nothing.
                if (watchers.Count == 0) { return; }
                // Copied so the lock is not held during automation calls, and so that Unregister
                // below can change the list during the loop.
                snapshot = watchers.ToArray();
            }

            AutomationElementCollection checkBoxes;
            try
            {
                checkBoxes = ExportCheckBoxWatcher.FindCheckBoxes(parentElement);
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is COMException || ex is ElementNotAvailableException)
            {
                // Automation starts throwing once the parent window goes away (e.g. the export dialog is closed without us
                // actively disposing). Logging only - exceptions escaping this callback would crash the host process.
                Log.Error($"{ex.GetType().Name} scanning for checkboxes: {ex.Message}");
                // Returning leaves every watcher registered, so the scan is retried on the next
                // tick.
                return;
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Exception scanning for checkboxes");
                return;
            }

            foreach (ExportCheckBoxWatcher watcher in snapshot)
            {
                bool hooked;
                try
                {
                    hooked = watcher.TryHookFromScan(checkBoxes);
                }
                catch (Exception ex) when (ex is InvalidOperationException || ex is COMException || ex is ElementNotAvailableException)
                {
                    Log.Error($"{ex.GetType().Name} hooking checkbox: {ex.Message}");
                    // A failing watcher stays registered and is retried on the next tick; the rest
                    // of the snapshot still gets the collection.
                    continue;
                }
                catch (Exception ex)
                {
                    Tracker.Instance.TrackException(ex, "Exception hooking checkbox");
                    continue;
                }
                if (hooked) { Unregister(parentWindow, watcher); }
            }
        }
    }
}
