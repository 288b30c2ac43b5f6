/*
 * Opens an element's InfoPopup context menu at the mouse pointer on left click instead of right
 * click. An attached bool property switches this on and off per element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Telvonex.OptimizerCommon.UI.Wpf.Controls
{
    public static class InfoPopupService
    {
        public static readonly DependencyProperty OpenOnLeftClickProperty =
            DependencyProperty.RegisterAttached("OpenOnLeftClick", typeof(bool), typeof(InfoPopupService),
                new PropertyMetadata(false, OnOpenOnLeftClickChanged));

        public static bool GetOpenOnLeftClick(DependencyObject obj)
        {
            return (bool)obj.GetValue(OpenOnLeftClickProperty);
        }

        public static void SetOpenOnLeftClick(DependencyObject obj, bool value)
        {
            obj.SetValue(OpenOnLeftClickProperty, value);
        }

        /// <summary>
        /// The callback runs only when the value actually changes, so setting true twice adds the
        /// handler once, and clearing a property that was never set removes nothing. Targets that
        /// are not FrameworkElements are ignored.
        /// </summary>
        private static void OnOpenOnLeftClickChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FrameworkElement element)
            {
                if ((bool)e.NewValue)
                {
                    element.PreviewMouseLeftButtonDown += OnMouseLeftButtonDown;
                    // Turns off the normal right-click opening, so the menu appears only through
                    // the left-click path.
                    ContextMenuService.SetIsEnabled(element, false);
                }
                else
                {
                    element.PreviewMouseLeftButtonDown -= OnMouseLeftButtonDown;
                    ContextMenuService.SetIsEnabled(element, true);
                }
            }
        }

        /// <summary>
        /// The tunnelling preview event arrives before the element's own handlers, and marking it
        /// handled keeps the element from also acting on the press. If ContextMenu is not an
        /// InfoPopup, the press passes through untouched.
        /// </summary>
        private static void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is FrameworkElement element &&
                element.ContextMenu is InfoPopup infoPopup)
            {
                infoPopup.PlacementTarget = element;
                infoPopup.Placement = PlacementMode.MousePoint;
                infoPopup.IsOpen = true;
                e.Handled = true;
            }
        }
    }
}
