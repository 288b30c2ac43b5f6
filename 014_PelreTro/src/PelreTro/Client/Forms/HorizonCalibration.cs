/*
 * Builds the calibration window in code. The arrow buttons raise CalibrationEvent with a fixed
 * pitch or roll step. Reset raises ResetEvent and the exit button raises SaveEvent. Keys are
 * forwarded through OnKeyDownEvent. The form applies nothing itself: its owner must subscribe, and
 * must also place it, since StartPosition is Manual.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PelreTro.Properties;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace PelreTro.Client.Forms
{
    /// <summary>
    /// Small tool window shown over the view item while the horizon is calibrated: the arrows tilt
    /// the picture (up/down pitch, left/right roll), Reset undoes the calibration, and closing with
    /// the exit button saves it. Keys pressed here go to the view item.
    /// </summary>
    public class HorizonCalibration : Form
    {
        public event EventHandler SaveEvent;
        public event EventHandler ResetEvent;
        public event EventHandler<CalibrationArgs> CalibrationEvent;
        public event KeyEventHandler OnKeyDownEvent;

        public HorizonCalibration()
        {
            // The light theme takes the black icons and any other theme the white ones, so the
            // arrows stand out against the theme background.
            var light = ClientControl.Instance.Theme.ThemeType == ThemeType.Light;
            Text = Resources.HorizonCalibration;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            KeyPreview = true;
            ClientSize = new Size(180, 150);
            BackColor = ClientControl.Instance.Theme.BackgroundColor;

            // The arrows form a cross centred at x 90 of the 180-wide client area. Up gives pitch
            // +1 and down pitch -1; left gives roll -1 and right roll +1.
            Controls.Add(ArrowButton(light ? Resources.baseline_arrow_upward_black_18dp : Resources.baseline_arrow_upward_white_18dp, 66, 8, 1, 0));
            Controls.Add(ArrowButton(light ? Resources.baseline_arrow_back_black_18dp : Resources.baseline_arrow_back_white_18dp, 24, 44, 0, -1));
            Controls.Add(ArrowButton(light ? Resources.baseline_arrow_forward_black_18dp : Resources.baseline_arrow_forward_white_18dp, 108, 44, 0, 1));
            Controls.Add(ArrowButton(light ? Resources.baseline_arrow_downward_black_18dp : Resources.baseline_arrow_downward_white_18dp, 66, 80, -1, 0));

            var resetButton = new Button { Text = Resources.ViewReset, Location = new Point(8, 118), Size = new Size(78, 26), ForeColor = ClientControl.Instance.Theme.TextColor };
            resetButton.Click += (s, e) => ResetEvent?.Invoke(this, EventArgs.Empty);
            var saveButton = new Button { Text = Resources.ExitHorizonCalibration, Location = new Point(94, 118), Size = new Size(78, 26), ForeColor = ClientControl.Instance.Theme.TextColor };
            saveButton.Click += (s, e) => SaveEvent?.Invoke(this, EventArgs.Empty);
            Controls.Add(resetButton);
            Controls.Add(saveButton);

            // KeyPreview lets the form see keys before the focused button does, so they reach
            // OnKeyDownEvent whichever button has focus.
            KeyDown += (s, e) => OnKeyDownEvent?.Invoke(this, e);
        }

        private Button ArrowButton(Image image, int x, int y, int pitch, int roll)
        {
            var button = new Button { Image = image, Location = new Point(x, y), Size = new Size(48, 32) };
            // Each button's pitch and roll are captured once, so every click sends the same single
            // step; nothing is accumulated here.
            button.Click += (s, e) => CalibrationEvent?.Invoke(this, new CalibrationArgs(pitch, roll));
            return button;
        }
    }
}
