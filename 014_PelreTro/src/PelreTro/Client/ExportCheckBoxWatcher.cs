using System;
using System.Threading;
using System.Windows;
using System.Windows.Automation;
using Telvonex.LoggerRegistryConfig;

namespace PelreTro.Client
{
    /// <summary>
    /// Watches the export selection check box the Smart Client puts over a view item while an export
    /// is being set up. The shared CheckBoxPoller scans the main window for check boxes until the one
    /// over this plug-in's control is found; from then on its appearing and disappearing is reported
    /// through onVisibilityChanged, so the view item can make room for it.
    /// </summary>
    internal sealed class ExportCheckBoxWatcher : IDisposable
    {
        private readonly IntPtr mainWindowHandle;
        private readonly Func<Rect> getPluginControlRect;
        private readonly Action<bool> onVisibilityChanged;
        private AutomationElement checkBox;
        private AutomationPropertyChangedEventHandler visibilityHandler;

        public ExportCheckBoxWatcher(IntPtr mainWindowHandle, Func<Rect> getPluginControlRect, Action<bool> onVisibilityChanged)
        {
            this.mainWindowHandle = mainWindowHandle;
            this.getPluginControlRect = getPluginControlRect;
            this.onVisibilityChanged = onVisibilityChanged;
        }

        public bool IsDisposed { get; private set; }

        /// <summary>Starts the scan for the check box (UI Automation runs off the UI thread).</summary>
        public void Start()
        {
            RunOnAutomationThread(() =>
            {
                if (IsDisposed || mainWindowHandle == IntPtr.Zero)
                {
                    return;
                }
                CheckBoxPoller.Register(mainWindowHandle, AutomationElement.FromHandle(mainWindowHandle), this);
            });
        }

        /// <summary>UI Automation calls into the UI thread's windows, so they must not be made from it.</summary>
        public static void RunOnAutomationThread(Action action)
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Log.Error("UI Automation call failed: " + ex.Message);
                }
            });
        }

        public static AutomationElementCollection FindCheckBoxes(AutomationElement parentElement)
        {
            return parentElement.FindAll(TreeScope.Descendants,
                new PropertyCondition(AutomationElement.ControlTypeProperty, ControlType.CheckBox));
        }

        /// <summary>
        /// Hooks the check box that lies inside this plug-in's control, if the scan found one, and
        /// reports whether it is shown.
        /// </summary>
        public bool TryHookFromScan(AutomationElementCollection checkBoxes)
        {
            if (IsDisposed)
            {
                return true;
            }
            var pluginRect = getPluginControlRect();
            foreach (AutomationElement candidate in checkBoxes)
            {
                var bounds = candidate.Current.BoundingRectangle;
                if (bounds.IsEmpty || !pluginRect.Contains(bounds))
                {
                    continue;
                }
                checkBox = candidate;
                visibilityHandler = (sender, e) => onVisibilityChanged(!(bool)e.NewValue);
                Automation.AddAutomationPropertyChangedEventHandler(checkBox, TreeScope.Element, visibilityHandler, AutomationElement.IsOffscreenProperty);
                onVisibilityChanged(!candidate.Current.IsOffscreen);
                return true;
            }
            return false;
        }

        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }
            IsDisposed = true;
            CheckBoxPoller.Unregister(mainWindowHandle, this);
            if (checkBox != null && visibilityHandler != null)
            {
                var hooked = checkBox;
                var handler = visibilityHandler;
                RunOnAutomationThread(() => Automation.RemoveAutomationPropertyChangedEventHandler(hooked, handler));
            }
        }
    }
}
