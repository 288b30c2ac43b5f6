/*
 * Shows a movable window for the given audio targets and camera FQID, backed by an
 * AudioTargetControlWindowVM that is built in the constructor and set as DataContext. Once WPF
 * raises Loaded, the window is moved so that its bottom-right corner sits at the mouse cursor. The
 * close button disposes the view model, drops the reference and only hides the window. Failures in
 * these UI handlers are reported to the tracker rather than thrown.
 */
using Telvonex.OptimizerCommon.Services.SpeakerManager;
using Telvonex.ApplicationTracking;
using CameraAssistantExtension.Speaker.Client.VM;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Input;
using System.Windows.Forms;
using VideoOS.Platform;
using Point = System.Windows.Point;

namespace CameraAssistantExtension.Speaker.Client.UI
{
    [Localizable(false)]
    internal partial class AudioTargetControlWindow : Window
    {
        public AudioTargetControlWindow(IList<IAudioTarget> audioTargets, FQID cameraFqid)
        {
            InitializeComponent();
            // Positioning waits for Loaded because the presentation source and
            // ActualWidth/ActualHeight are only available once the window has been laid out.
            Loaded += AudioTargetControlWindow_Loaded;
            DataContext = VM = new AudioTargetControlWindowVM(audioTargets, cameraFqid);
        }

        public AudioTargetControlWindowVM VM { get; private set; }

        private void MoveWindowToCursor()
        {
            // Transform moves to correct coordinates based on scaling (125 %, 150%).
            var transformMatrix = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice;
            // The cursor comes in device pixels and is converted to WPF device-independent units;
            // at 150% scaling, device point (1500, 900) becomes (1000, 600).
            var mouse = transformMatrix.Transform(GetMousePosition());

            // Subtracting the rendered size anchors the bottom-right corner at the cursor, so a
            // 300x200 window at (1000, 600) gets Left 700 and Top 400.
            Left = mouse.X - ActualWidth;
            Top = mouse.Y - ActualHeight;
        }

        private Point GetMousePosition()
        {
            System.Drawing.Point position = System.Windows.Forms.Control.MousePosition;   // Only available in winforms   
            return new Point(position.X, position.Y);
        }

        private void AudioTargetControlWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                MoveWindowToCursor();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackError("Failed To Move AudioTargetControlWindow To Cursor.", ex);
            }
        }

        private void CloseButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // After the first close VM is null, so a second click only hides the window again.
                if (VM != null)
                {
                    VM.Dispose();
                    VM = null;
                }

                if (IsActive)
                {
                    Hide();
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // WPF DragMove throws unless the left mouse button is down, so other buttons end
                // up in the catch.
                DragMove();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
    }
}
