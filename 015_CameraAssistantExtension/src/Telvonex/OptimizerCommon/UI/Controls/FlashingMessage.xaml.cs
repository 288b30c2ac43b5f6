/*
 * Shows a message that flashes and fades out by starting two storyboards from the control's
 * resources, one on the text block and one on its border. The control is its own data context, so
 * the XAML binds to its text, alignment and brush properties. A running flag set by StartFlashing
 * and cleared by the completion handler stops a second start while an animation is in progress.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Binding = System.Windows.Data.Binding;

namespace Telvonex.OptimizerCommon.UI.Controls
{
    /// <summary>
    /// Interaction logic for FlashingMessage.xaml
    /// </summary>
    public partial class FlashingMessage : UserControl
    {
        [Localizable(false)]
        const string StartFlashingResourceKey = "startFlashing";

        [Localizable(false)]
        const string StartFlashingBgResourceKey = "startFlashingBg";

        /// <summary>
        /// True from StartFlashing until Storyboard_Completed runs; while set, further
        /// StartFlashing calls are ignored.
        /// </summary>
        bool running = false;

        public Duration FadeDuration { get; set; } = new TimeSpan(0, 0, 0, 0, 500);

        public TimeSpan FadeInDelay { get; set; } = new TimeSpan(0, 0, 0, 0);

        /// <summary>
        /// With the defaults, DelayTime comes to 0.5 + 0.5 + 3 = 4 seconds.
        /// </summary>
        public TimeSpan FadeOutDelay { get; set; } = new TimeSpan(0, 0, 3);

        public string Text { get; set; } = ResourcesCommon.FlashingMessageSaved;

        public TextAlignment TextAlignment { get; set; } = TextAlignment.Right;
        public HorizontalAlignment HorizontalLabelAlignment { get; set; } = HorizontalAlignment.Right;
        public FlashingMessage()
        {
            InitializeComponent();
            // Lets the XAML bindings resolve against this control's own properties.
            DataContext = this;
        }

        ///<summary>
        /// Time that the animation will play out for, from start to finish
        ///</summary>
        public TimeSpan DelayTime => (FadeDuration + FadeDuration).TimeSpan + FadeOutDelay;

        /// <summary>
        /// These colours hold the default all-zero, fully transparent value until SetColors or a
        /// setter assigns them.
        /// </summary>
        public Color MainColor { get; set; }
        public Color ActiveColor { get; set; }
        public Color MainBackColor { get; set; }
        public Color ActiveBackColor { get; set; }

        /// <summary>
        /// Each read builds a new brush from the current colour.
        /// </summary>
        public SolidColorBrush MainBrush => new SolidColorBrush(MainColor);
        public SolidColorBrush MainBackgroundBrush => new SolidColorBrush(MainBackColor);
        public SolidColorBrush ActiveBrush => new SolidColorBrush(ActiveColor);
        public SolidColorBrush ActiveBackgroundBrush => new SolidColorBrush(ActiveBackColor);

        /// <summary>
        /// Converts WinForms colours to WPF colours, keeping alpha, so Windows Forms hosts can pass
        /// DraraDex directly.
        /// </summary>
        public void SetColors(System.Drawing.Color foreColor, System.Drawing.Color foreColorActive, System.Drawing.Color backColor, System.Drawing.Color backColorActive)
        {
            // Alpha is copied along with red, green and blue, so semi-transparent WinForms colours
            // stay semi-transparent in WPF.
            MainColor = Color.FromArgb(foreColor.A, foreColor.R, foreColor.G, foreColor.B);
            ActiveColor = Color.FromArgb(foreColorActive.A, foreColorActive.R, foreColorActive.G, foreColorActive.B);
            MainBackColor = Color.FromArgb(backColor.A, backColor.R, backColor.G, backColor.B);
            ActiveBackColor = Color.FromArgb(backColorActive.A, backColorActive.R, backColorActive.G, backColorActive.B);
        }

        /// <summary>
        /// Begins the flashing until <see cref="DelayTime"/> has played out
        /// </summary>
        public void StartFlashing()
        {
            // A call while an animation is running returns without restarting it.
            if (running) return;
            running = true;

            ((Storyboard)FindResource(StartFlashingResourceKey)).Begin(textBlock);
            ((Storyboard)FindResource(StartFlashingBgResourceKey)).Begin(border);
        }

        private void Storyboard_Completed(object sender, EventArgs e)
        {
            running = false;
        }
    }
}
