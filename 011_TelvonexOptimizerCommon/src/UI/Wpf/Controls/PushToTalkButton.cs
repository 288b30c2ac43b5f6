/*
 * Turns a mouse press and release into two command calls. The press handler runs the hold command
 * and captures the mouse. A button-up or a loss of capture both go through Release, and the isHeld
 * flag lets Release act only once per successful press. Capturing the mouse keeps the button-up
 * inside this control even after the pointer leaves it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telvonex.OptimizerCommon.UI.Wpf.Controls
{
    /// <summary>
    /// Talk button that is held down: pressing it runs ClickAndHoldCommand with true, letting go
    /// (or losing the mouse) runs ReleaseButtonCommand with false, once per press. Both may be the
    /// same command.
    /// </summary>
    public class PushToTalkButton : Button
    {
        public static readonly DependencyProperty TalkButtonTextProperty =
            DependencyProperty.Register("TalkButtonText", typeof(string), typeof(PushToTalkButton), new FrameworkPropertyMetadata(string.Empty, OnTalkButtonTextChanged));

        public static readonly DependencyProperty ClickAndHoldCommandProperty =
            DependencyProperty.Register("ClickAndHoldCommand", typeof(ICommand), typeof(PushToTalkButton));

        public static readonly DependencyProperty ReleaseButtonCommandProperty =
            DependencyProperty.Register("ReleaseButtonCommand", typeof(ICommand), typeof(PushToTalkButton));

        /// <summary>
        /// Set only when the press command actually ran; it blocks a second press command and a
        /// release command without a press.
        /// </summary>
        private bool isHeld;

        public string TalkButtonText
        {
            get { return (string)GetValue(TalkButtonTextProperty); }
            set { SetValue(TalkButtonTextProperty, value); }
        }

        public ICommand ClickAndHoldCommand
        {
            get { return (ICommand)GetValue(ClickAndHoldCommandProperty); }
            set { SetValue(ClickAndHoldCommandProperty, value); }
        }

        public ICommand ReleaseButtonCommand
        {
            get { return (ICommand)GetValue(ReleaseButtonCommandProperty); }
            set { SetValue(ReleaseButtonCommandProperty, value); }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            // If the command is null or CanExecute(true) is false, nothing is held or captured, so
            // the following button-up does nothing.
            if (!isHeld && Execute(ClickAndHoldCommand, true))
            {
                isHeld = true;
                CaptureMouse();
            }
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
            Release();
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            Release();
        }

        private void Release()
        {
            if (!isHeld)
            {
                return;
            }

            // ReleaseMouseCapture raises LostMouseCapture, which enters Release again. Clearing
            // the flag first makes that nested call return at once, so the release command runs a
            // single time.
            isHeld = false;
            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();
            }
            Execute(ReleaseButtonCommand, false);
        }

        private static bool Execute(ICommand command, bool talking)
        {
            if (command == null || !command.CanExecute(talking))
            {
                return false;
            }

            command.Execute(talking);
            return true;
        }

        /// <summary>
        /// The text becomes the button's Content, replacing anything set there directly.
        /// </summary>
        private static void OnTalkButtonTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PushToTalkButton)d).Content = e.NewValue;
        }
    }
}
