using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Telvonex.OptimizerCommon.Tracking;

namespace Telvonex.OptimizerCommon.UI.Wpf.Controls
{
    /// <summary>
    /// A HeaderedContentControl that shows a drop-down panel in a Popup.
    /// </summary>
    /// <remarks>
    /// While the popup is open the host watches the main window for mouse presses outside itself and
    /// for window deactivation, and closes itself when either happens.
    /// </remarks>
    [TemplatePart(Name = "PART_Popup", Type = typeof(Popup))]
    public class DropDownHost : HeaderedContentControl
    {
        public static readonly DependencyProperty IsDropDownOpenProperty =
            DependencyProperty.Register(
                "IsDropDownOpen",
                typeof(bool),
                typeof(DropDownHost),
                new FrameworkPropertyMetadata(
                    false,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnIsDropDownOpenChanged));

        /// <summary>
        /// The default is a fraction of the primary screen height read once when the type loads;
        /// 1080 gives 432.
        /// </summary>
        public static readonly DependencyProperty MaxDropDownHeightProperty =
            DependencyProperty.Register(
                "MaxDropDownHeight",
                typeof(double),
                typeof(DropDownHost),
                new FrameworkPropertyMetadata(SystemParameters.PrimaryScreenHeight / 2.5));

        static DropDownHost()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DropDownHost), new FrameworkPropertyMetadata(typeof(DropDownHost)));
        }

        /// <summary>Raised after the drop-down opens.</summary>
        public event EventHandler DropDownOpened;

        /// <summary>Raised after the drop-down closes.</summary>
        public event EventHandler DropDownClosed;

        public bool IsDropDownOpen
        {
            get => (bool)GetValue(IsDropDownOpenProperty);
            set => SetValue(IsDropDownOpenProperty, value);
        }

        [System.ComponentModel.TypeConverter(typeof(LengthConverter))]
        public double MaxDropDownHeight
        {
            get => (double)GetValue(MaxDropDownHeightProperty);
            set => SetValue(MaxDropDownHeightProperty, value);
        }

        /// <summary>
        /// Window handlers are hooked only while open and released on close, so a closed host
        /// leaves no subscriptions on the window.
        /// </summary>
        private static void OnIsDropDownOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var host = (DropDownHost)d;
            if ((bool)e.NewValue)
            {
                // Handlers are attached before DropDownOpened is raised, so an outside click is
                // already watched when listeners run.
                host.AttachHostWindow();
                host.DropDownOpened?.Invoke(host, EventArgs.Empty);
            }
            else
            {
                host.DetachHostWindow();
                host.DropDownClosed?.Invoke(host, EventArgs.Empty);
            }
        }

        #region Outside-click / window-deactivation closure

        private Window hostWindow;

        /// <summary>
        /// If the control is not yet in a window, nothing is attached and the drop-down stays open
        /// until closed some other way.
        /// </summary>
        private void AttachHostWindow()
        {
            hostWindow = Window.GetWindow(this);
            if (hostWindow != null)
            {
                // Preview so the press is observed before the underlying control reacts.
                hostWindow.PreviewMouseDown += OnHostWindowPreviewMouseDown;
                hostWindow.Deactivated += OnHostWindowDeactivated;
            }
        }

        private void DetachHostWindow()
        {
            if (hostWindow != null)
            {
                hostWindow.PreviewMouseDown -= OnHostWindowPreviewMouseDown;
                hostWindow.Deactivated -= OnHostWindowDeactivated;
                hostWindow = null;
            }
        }

        private void OnHostWindowPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Keep the drop-down open while the user interacts with the host control
                // or with the drop-down panel itself (panel content is hosted in a Popup that
                // does not share the logical tree, so it must be checked explicitly).
                if (e.OriginalSource is DependencyObject element && IsInsideControlOrPopup(element))
                    return;

                // SetCurrentValue keeps any binding on IsDropDownOpen, where SetValue would
                // replace it.
                this.SetCurrentValue(IsDropDownOpenProperty, false);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// Walks up from the clicked element, using the visual parent and then the logical parent,
        /// until it reaches this control, the popup content or the root.
        /// </summary>
        private bool IsInsideControlOrPopup(DependencyObject element)
        {
            // Without the template part, popupChild is null and only clicks on the host itself
            // keep it open.
            var popup = GetTemplateChild("PART_Popup") as Popup;
            UIElement popupChild = popup?.Child;

            DependencyObject current = element;
            while (current != null)
            {
                if (ReferenceEquals(current, this) || ReferenceEquals(current, popupChild))
                    return true;

                DependencyObject parent = current is Visual ? VisualTreeHelper.GetParent(current) : null;
                if (parent == null)
                    parent = LogicalTreeHelper.GetParent(current);
                current = parent;
            }
            return false;
        }

        /// <summary>
        /// Switching to another window closes the drop-down.
        /// </summary>
        private void OnHostWindowDeactivated(object sender, EventArgs e)
        {
            try
            {
                this.SetCurrentValue(IsDropDownOpenProperty, false);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        #endregion
    }
}
