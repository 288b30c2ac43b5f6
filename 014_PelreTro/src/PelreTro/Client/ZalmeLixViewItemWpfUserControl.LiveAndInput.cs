/*
 * Handles live video and user input for a dewarping view item. Live-source status events toggle
 * the recording, motion, live and disconnected indicators on the UI thread. Live-content events
 * push bitmap frames into a queue capped at ten entries and signal waitForFrame.
 * RenderMarginAdjustments first settles a clock offset and then fine-tunes a running render offset
 * from averaged margin statistics. Mouse, keyboard and joystick input reaches the transform only
 * for admins or when operator control is allowed. Snapshots, thumbnails, printing and saved dewarp
 * positions all read the rendered image or position from the transform, and driver commands to the
 * camera go out through OnSendDriverCommand.
 */
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.OptimizerCommon.Joystick;
using GarlaLio.Client;
using PelreTro.Client;
using PelreTro.Client.Data;
using PelreTro.Option;
using PelreTro.Properties;
using PelreTro.Utility;
using CustomTransform.TransformTable;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Live;
using VideoOS.Platform.Messaging;
using WinInput = System.Windows.Input;
using WinForms = System.Windows.Forms;

namespace PelreTro.Client
{
    internal partial class ZalmeLixViewItemWpfUserControl : ViewItemWpfUserControl, ISendDriverCommands
    {
        /// <summary>
        /// Runs at most once per timeCalibrationInterval milliseconds. While timeOffset still holds
        /// long.MaxValue it is in the first phase: it estimates a clock offset from timeAdjuster.
        /// After that it works from deviationAdjuster and holdTimes, nudging totalTimeOffsetDev so
        /// the measured render margin moves toward renderMarginTarget. The samples behind each
        /// decision are cleared afterwards, so every interval judges only fresh measurements.
        /// </summary>
        private void RenderMarginAdjustments(DateTime timestamp)
        {
            if (timestampAdjustTimer.ElapsedMilliseconds > timeCalibrationInterval)
            {
                timestampAdjustTimer.Restart();
                // long.MaxValue marks an offset that is not yet calibrated. Once a value is
                // adopted below, later calls take the fine-tuning branch.
                if (timeOffset == long.MaxValue)
                {
                    var newTimeOffset = (long)timeAdjuster.GetOffset();
                    var stdDev = timeAdjuster.StdDev();

                    // TicksPerMillisecond * 1000 is 10,000,000 ticks, or one second of spread.
                    // While timeOffset is long.MaxValue, any ordinary estimate passes the 20 ms
                    // lower-bound test, so the first estimate with a spread under one second is
                    // adopted.
                    if (stdDev < (double)TimeSpan.TicksPerMillisecond * 1000)
                    {
                        if (newTimeOffset < timeOffset - 20 * TimeSpan.TicksPerMillisecond ||
                            newTimeOffset > timeOffset + 20 * TimeSpan.TicksPerMillisecond)
                        {
                            Log.Info($"timeOffset updated to:{ToMS(newTimeOffset)}, stdev:{ToMS((Int64)stdDev)}");
                            timeOffset = newTimeOffset;
                        }
                    }

                    // A spread of exactly one second passes neither check, so it is not adopted
                    // and not logged as too high.
                    if (stdDev > (double)TimeSpan.TicksPerMillisecond * 1000)
                    {
                        Log.Info($"StDev is too high: {ToMS((Int64)stdDev)}, wait with time calibration");
                    }

                    // Dividing ticks by 10,000,000.0 gives seconds. The last two time values are
                    // the frame time since the first receive, without and then with the offset.
                    Log.Info("ClockDiff:{0} ms, stdDev:{1}, timeOffset:{2}, newTimeOffset:{3}, timestamp:{4}, modified:{5}, myAvgTimePerFrame:{6}, frames in que:{7} ",
                        ToMS((DateTime.UtcNow - timestamp).Ticks),
                        ToMS((Int64)stdDev),
                        ToMS(timeOffset),
                        ToMS(newTimeOffset),
                        (timestamp - myFirstReceiveTimeUTCNow).Ticks / 10000000.0,
                        ((timestamp - myFirstReceiveTimeUTCNow).Ticks + timeOffset) / 10000000.0,
                        ToMS(myAvgTimePerFrame),
                        queue.Count);

                    // Clearing the samples lets the next attempt use only measurements taken after
                    // this one.
                    timeAdjuster.ClearSafe();
                }
                else
                {
                    var averageRenderMargin = (long)deviationAdjuster.GetOffset();
                    var stdDev = (long)deviationAdjuster.StdDev();

                    // Once the margin spread is under 20 ms, calibration slows to every 10
                    // seconds. Nothing in this method lowers the interval again.
                    if (stdDev < 20 * TimeSpan.TicksPerMillisecond)
                    {
                        timeCalibrationInterval = 10000;
                    }

                    // Ticks the renderer still sits from its target. holdTimes averages in
                    // milliseconds and is converted to ticks. Example: target 100 ms, average
                    // margin 60 ms, hold 10 ms gives 30 ms (300,000 ticks).
                    var timeOffsetDev = renderMarginTarget - averageRenderMargin - (long)holdTimes.GetOffset() * TimeSpan.TicksPerMillisecond;

                    // A 20 ms dead band keeps small jitter from moving the render line. The 30 ms
                    // example above is larger, so it is added to totalTimeOffsetDev.
                    if (Math.Abs(timeOffsetDev) > 20 * TimeSpan.TicksPerMillisecond)
                    {
                        // A margin under 10 ms while frames are still queued means measurements
                        // are missing, so the offset is left unchanged.
                        if (averageRenderMargin < 10 * TimeSpan.TicksPerMillisecond &&
                            queue.Count > 0)
                        {
                            // Keep current value, the renderer is starving. We lack measurements.
                        }
                        else
                        {
                            // Fine tune the position of the renderer horizontal line.
                            totalTimeOffsetDev += timeOffsetDev;
                            Log.Info("timeOffsetDev updated to: {0} timeOffsetDev1:{1}", ToMS(totalTimeOffsetDev), ToMS(averageRenderMargin));
                        }
                    }

                    // Checked separately so starvation is logged even when the deviation stays
                    // within the dead band.
                    if (averageRenderMargin < 10 * TimeSpan.TicksPerMillisecond &&
                            queue.Count > 0)
                    {
                        Log.Info("Renderer is starving...");
                    }

                    deviationAdjuster.ClearSafe();
                    Log.Info($"Total timestamp offset:{ToMS(totalTimeOffsetDev)} ms, stdDev:{ToMS(stdDev)}, " +
                        $"timeSinceLastFrame:{(timestamp.Ticks - lastTimeStamp)}({myAvgTimePerFrame})," +
                        $" frames in que:{queue.Count}, renderingTotalTime:{renderingTotalTimes.Last()}({renderingTotalTimes.GetOffset()})" +
                        $", current render margin:{ToMS(renderMargin)} (avg:{ToMS(averageRenderMargin)}), avg hold time:{holdTimes.GetOffset()}");
                    // holdTimes is cleared only after the log line, because that line still
                    // reports its average.
                    holdTimes.ClearSafe();
                }
            }
        }

        /// <summary>
        /// Reads the flags on the calling thread and moves every UI change to the Dispatcher. If e
        /// is not a LiveStatusEventArgs, the cast yields null and the next line throws into the
        /// catch. Each indicator changes only when its bit is in ChangedStatusFlags.
        /// </summary>
        private void BitmapLiveStatusEvent(object sender, EventArgs e)
        {
            try
            {
                var liveStatusEventArgs = e as LiveStatusEventArgs;
                var currentStatus = liveStatusEventArgs.CurrentStatusFlags;
                var changedFlags = liveStatusEventArgs.ChangedStatusFlags;

                if(changedFlags != 0)
                {
                    Log.Debug($"currentStatus:{currentStatus} changedFlags:{changedFlags}");
                }

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Skips the update when the control is no longer hosted in a window handle,
                    // for example after it has been taken off screen.
                    if (PresentationSource.FromVisual(this) as HwndSource == null)
                        return;

                    if ((StatusFlags.Recording & changedFlags) > 0)
                    {
                        ChangeVisibility(picRec, (currentStatus & StatusFlags.Recording) > 0);
                    }

                    // The motion icon is shown only when motion has just become set. This handler
                    // never hides it.
                    if ((StatusFlags.Motion & changedFlags & currentStatus) > 0)
                    {
                        ChangeVisibility(picMotionDetected, true);
                    }

                    if ((StatusFlags.LiveFeed & changedFlags) > 0)
                    {
                        // A further BeginInvoke, so this runs after the current dispatcher
                        // callback. It also makes the forms host visible again when the live feed
                        // changes.
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            picLive.Visibility = ((currentStatus & StatusFlags.LiveFeed) > 0)
                                ? Visibility.Visible
                                : Visibility.Collapsed;
                            windowsFormsHost.Visibility = Visibility.Visible;
                        }));
                    }

                    if ((StatusFlags.NotAvailable & changedFlags) > 0)
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // Becoming unavailable hides the video host, shows the disconnected
                            // text and sets isAMVRestartRequired for a later restart.
                            if ((StatusFlags.NotAvailable & currentStatus) > 0)
                            {
                                string.Format(cameraService.ModelName);
                                ChangeWFHVisibility(false);
                                ShowCameraDisconnectedText();
                               isAMVRestartRequired = true;

                            }

                            // The disconnected icon follows the current bit whether the flag was
                            // set or cleared.
                            picCameraDisconnected.Visibility = ((currentStatus & StatusFlags.NotAvailable) > 0)
                                ? Visibility.Visible
                                : Visibility.Collapsed;
                        }));
                    }
                }));
            }
            catch (Exception ex)
            {
                // Catches only failures raised before dispatching. Exceptions inside the queued
                // callbacks happen later and are not caught here.
                Tracker.Instance.TrackException(ex, "Unhandled Exception at BitmapLiveStatusEvent");
            }
        }

        /// <summary>
        /// Producer side of the frame queue. Every frame is stamped with local arrival time in
        /// CustomData and queued under queueLock, so any reader of queue must take the same lock.
        /// </summary>
        private void BitmapLiveSourceLiveContentEvent(object sender, EventArgs e)
        {
            try
            {
                var liveContentEvent = e as LiveContentEventArgs;

                if (liveContentEvent != null)
                {
                    if (liveContentEvent.LiveContent != null)
                    {
                        if (liveContentEvent.LiveContent is LiveSourceBitmapContent liveContent)
                        {
                            liveContent.CustomData = DateTime.Now;

                            lock (queueLock)
                            {
                                // The queue has a maximum length to control any delay that may occur in the system.
                                if (queue.Count < 10)
                                {
                                    queue.Enqueue(liveContent);
                                    waitForFrame.Set();
                                }
                                else
                                {
                                    waitForFrame.Set();
                                    liveContent.Dispose();
                                }
                            }
                        }
                    }
                    else if (liveContentEvent.Exception != null)
                    {
                        // A content event with no bitmap but an exception is turned into an
                        // on-screen error message.
                        ShowExceptionImage(liveContentEvent.Exception);
                    }
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Unhandled Exception at BitmapLiveSourceLiveContentEvent");
            }

        }

        private void ShowExceptionImage(Exception exception)
        {
            try
            {
                try
                {
                    var bm = new Bitmap(320, 240);
                    using (var gr = Graphics.FromImage(bm))
                    {
                        gr.FillRectangle(System.Drawing.Brushes.Black, 0, 0, bm.Width, bm.Height);
                    }
                    bm.Dispose();
                }
                catch (Exception ex)
                {
                    Tracker.Instance.TrackError("Cannot create bitmap", ex);
                }

                // A CommunicationMIPException is shown as a lost connection. Any other exception
                // is shown as an unexpected error that includes its message.
                if (exception is CommunicationMIPException)
                {
                    var exceptionText = string.Format(PelreTro.Properties.Resources.ConnectionLost, cameraService.ModelName);
                    ShowText(PelreTro.Properties.Resources.DewarpNiceName, exceptionText);
                }
                else
                {
                    string exceptionText =
                        string.Format(PelreTro.Properties.Resources.UnexpectedError, cameraService.ModelName,
                            exception.Message);
                    ShowText(PelreTro.Properties.Resources.DewarpNiceName, exceptionText);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Unhandled Exception at ShowExceptionImage");
            }
        }

        public override void Print()
        {
            try
            {
                // GetCurrentImage returns null when no output size is known, when the lock is not
                // acquired within its timeout, or when capture fails. This method owns the bitmap
                // and disposes it after printing.
                var bm = GetCurrentImage();
                if(bm != null) 
                {
                    ClientControl.Instance.Print(bm, PelreTro.Properties.Resources.DewarpNiceName, cameraService.ModelName);
                    bm.Dispose();
                }
                else
                {
                    Log.Error("No Image to print!");
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Unhandled Exception at Print");
            }
        }

        /// <summary>
        /// Refreshes the label with the selected camera's name. When the selected item is already
        /// that camera it returns, so the mode handler is not re-run. In every other case,
        /// including when no camera is selected, CallModeHandlerWithCurrentState runs.
        /// </summary>
        private void ViewItemManagerPropertyChangedEvent(object sender, EventArgs e)
        {
            try
            {
                if (_viewItemManager.SelectedCamera != null)
                {
                    UpdateLabelName(_viewItemManager.SelectedCamera.Name);
                    if (_selectedItem != null)
                    {
                        if (_selectedItem.FQID.EqualGuids(_viewItemManager.SelectedCamera.FQID))
                            return;
                    }
                }
                CallModeHandlerWithCurrentState();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Unhandled Exception at ViewItemManagerPropertyChangedEvent");
            }
        }

        /// <summary>
        /// Listens to the keyboard, mainly for PTZ movement
        /// </summary>
        private void ViewItemUserControlKeyDown(object sender, WinForms.KeyEventArgs e)
        {
            // Keys are ignored unless the user is an admin or operator control is allowed.
            // Movement and zoom keys are passed to the transform as their integer key codes.
            if (VideoDewarpDefinition.isAdmin || VideoDewarpDefinition.AllowOperatorControl)
            {
                if (e.KeyCode != 0)
                {
                    if (e.KeyCode == WinForms.Keys.A || e.KeyCode == WinForms.Keys.D || e.KeyCode == WinForms.Keys.W ||
                        e.KeyCode == WinForms.Keys.S || e.KeyCode == WinForms.Keys.Add || e.KeyCode == WinForms.Keys.Subtract ||
                        e.KeyCode == WinForms.Keys.Left || e.KeyCode == WinForms.Keys.Right ||
                        e.KeyCode == WinForms.Keys.Up || e.KeyCode == WinForms.Keys.Down)
                    {
                        TrySetTransformKeyDown((int)e.KeyCode);
                    }

                    if (e.Control && e.Shift)
                    {
                        if (e.KeyCode == WinForms.Keys.P)
                        {
                            useInitSnapshot = !useInitSnapshot;
                        }
                        else if (e.KeyCode == WinForms.Keys.I)
                        {
                            showOutputFramerate = !showOutputFramerate;
                        }
                    }
                }
            }
        }
        #region Dewarper.IDewarperViewItemUserControl

        public override bool Maximizable
        {
            get
            {
                return true;
            }
        }

        public override bool Selectable
        {
            get
            {
                return true;
            }
        }

        public override bool Selected
        {
            get
            {
                return base.Selected;
            }

            // Selecting the item resets any pending play command to None.
            set
            {
                base.Selected = value;
                if (value)
                {
                    _nextCommand = MyPlayCommand.None;
                }
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Raised to send HTTP-style driver commands to the camera. The request type on each event
        /// lets the reply be matched to its request.
        /// </summary>
        public event SendCommandEventHandler OnSendDriverCommand;

        #endregion

        public TextOverlay TextOverlay => textOverlay;

        /// <summary>
        /// Passes the pointer position to the transform when allowed. timeSinceLastMovement
        /// restarts on every move, even without control rights.
        /// </summary>
        private void RenderSurfacePictureBoxMouseMove(object sender, WinForms.MouseEventArgs e)
        {
            try
            {
                if (VideoDewarpDefinition.isAdmin || VideoDewarpDefinition.AllowOperatorControl)
                {
                    transform?.SetMouseMove(e.X, e.Y);
                }
                timeSinceLastMovement.Restart();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Unhandled Exception in RenderSurfacePictureBoxMouseMove");
            }
        }

        private void RenderSurfacePictureBoxMouseUp(object sender, WinForms.MouseEventArgs e)
        {
            try
            {
                if (VideoDewarpDefinition.isAdmin || VideoDewarpDefinition.AllowOperatorControl)
                {
                    transform?.SetMouseUp(e.X, e.Y);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Unhandled Exception in RenderSurfacePictureBoxMouseUp");
            }
        }
        /// <summary>
        /// The wheel zooms only when this view item is selected, so scrolling over other views
        /// leaves them alone.
        /// </summary>
        private void RenderSurfacePictureBoxMouseWheel(object sender, WinForms.MouseEventArgs e)
        {
            try
            {
                if (VideoDewarpDefinition.isAdmin || VideoDewarpDefinition.AllowOperatorControl)
                {
                    if (Selected)
                    {
                        transform?.SetMoveMouseWheel(e.Delta, e.X, e.Y, 0);
                    }
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Unhandled Exception in RenderSurfacePictureBoxMouseWheel");
            }
        }

        /// <summary>
        /// Feeds the resolution service the current field of view, and sometimes the effect level,
        /// parsed from the transform position string. It asks for a position refresh first and
        /// falls back to dewarpPosition. If neither is available it returns without changes. The
        /// format parsed depends on the camera view: quad, panorama or a single view.
        /// </summary>
        private void UpdateResolutionManagerWithFovAndEffectLevel()
        {

            if (transform != null)
            {
                RequestTransformPositionRefresh();
                var position = lastKnownTransformPosition;
                if (string.IsNullOrEmpty(position))
                {
                    position = dewarpPosition;
                }
                if (string.IsNullOrEmpty(position))
                {
                    Log.Debug("No known transform position available, skipping resolution update.");
                    return;
                }

                // The 50-degree start value is also the upper limit for quad views, because only
                // smaller values replace it.
                var fovXInDegrees = 50.0;

                if (_viewItemManager.CameraView ==
                    ViewTypeDescription.AsString(ViewType.Quad))
                {
                    var matches = quadSettings.Match(position);
                    if (matches.Success)
                    {
                        double maxWidth = 0;

                        // Groups are read as four pairs. The odd group of each pair goes to
                        // maxWidth; the even group lowers fovXInDegrees. Example: even values 40,
                        // 30, 60, 45 give 30 degrees.
                        for (int g = 1; g <= 8; g += 2)
                        {
                            var width = Converter.StringToDouble(matches.Groups[g].Value);

                            if (width > maxWidth)
                                maxWidth = width;

                            var height = Converter.StringToDouble(matches.Groups[g + 1].Value);

                            if (height < fovXInDegrees)
                                fovXInDegrees = height;
                        }
                    }
                    else
                    {
                        // Without a quad match, the FOV comes from the canvas aspect ratio. A
                        // 1600x900 canvas gives 22 * 1.78, about 39 degrees.
                        fovXInDegrees = 22.0 * (canvasMain.ActualWidth / canvasMain.ActualHeight);
                    }

                    resolutionService.FieldOfViewX = fovXInDegrees;
                    resolutionService.EffectLevel = 1.0;
                }
                else if (_viewItemManager.CameraView ==
                         ViewTypeDescription.AsString(ViewType.Panorama))
                {
                    Regex regex = new Regex("PanoramaPanOffset:-*\\d*\\.*\\d*;PanoramaFieldOfView:(-*\\d*\\.*\\d*);");
                    Match matches = regex.Match(position);
                    if (matches.Success)
                    {
                        resolutionService.FieldOfViewX = Converter.StringToDouble(matches.Groups[1].Value);
                    }
                    else
                    {
                        // Panorama falls back to 120 degrees when the position has no
                        // PanoramaFieldOfView entry.
                        resolutionService.FieldOfViewX = 120;
                    }
                }
                else
                {
                    // A single view reads effect level then FOV from the first two
                    // semicolon-terminated numbers. If nothing matches, both settings keep their
                    // previous values.
                    Regex regex = new Regex("(\\d*\\.*\\d*);(\\d*\\.*\\d*);");
                    Match matches = regex.Match(position);
                    if (matches.Success)
                    {
                        resolutionService.EffectLevel = Converter.StringToDouble(matches.Groups[1].Value);
                        resolutionService.FieldOfViewX = Converter.StringToDouble(matches.Groups[2].Value);
                    }
                }
            }
        }
        private void RenderSurfacePictureBoxMouseDown(object sender, WinForms.MouseEventArgs e)
        {
            try
            {
                if (VideoDewarpDefinition.isAdmin || VideoDewarpDefinition.AllowOperatorControl)
                {
                    // Passes the button event's Delta and position to the transform when the user
                    // may control the view.
                    transform?.SetMouseDown(e.Delta, e.X, e.Y, 0);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Unhandled Exception in pictureBox_MouseDown");
            }
        }

        /// <summary>
        /// Copies the rendered frame out of the transform into a new bitmap, optionally darkened.
        /// The caller must dispose it. Returns null when the output size is unknown, memory cannot
        /// be allocated, transformLock is not acquired within 3 seconds, or capture fails.
        /// </summary>
        private System.Drawing.Bitmap GetCurrentImage(bool darken = false)
        {
            System.Drawing.Bitmap bm = null;
            if (myPreviousOutputHeight > 0 && myPreviousOutputWidth > 0)
            {
                // Row size of a 24-bit image, rounded up to a multiple of 4 bytes. Width 1001
                // gives 24024 bits, rounded to 24032 bits, or 3004 bytes. The buffer holds one row
                // per output line plus 40 extra bytes.
                int stride = ((myPreviousOutputWidth * 24 + 31) & ~31) >> 3;
                int length = myPreviousOutputHeight * stride + 40;

                IntPtr ptr;
                try
                {
                    // Allocated before the lock is taken, so the finally block below frees it on
                    // every path after this, including a lock timeout.
                    ptr = Marshal.AllocHGlobal(length);
                }
                catch (System.OutOfMemoryException ex)
                {
                    Tracker.Instance.TrackError("Out of memory when trying to create snapshot", ex);
                    return null;
                }

                bool lockTaken = false;
                try
                {
                    if (!Monitor.TryEnter(transformLock, 3000))
                    {
                        Log.Debug("Could not acquire render lock to show bitmap.");
                        return null;
                    }

                    lockTaken = true;
                    if (transform != null && transform.GetCurrentImage(ptr, myPreviousOutputWidth, myPreviousOutputHeight, length))
                    {
                        byte[] snap = new byte[length];
                        Marshal.Copy(ptr, snap, 0, length);
                        bm = snapshotService.CreateBitmap(snap);
                        if(darken)
                            snapshotService.DarkenImage(bm);
                    }
                    else
                    {
                        Log.Error("GetCurrentImage failed!");
                    }
                }
                catch (ArgumentException ex) {
                    Tracker.Instance.TrackError("Invalid parameter when trying to get snapshot", ex, $"width:{myPreviousOutputWidth}, height:{myPreviousOutputHeight}, size:{length}");
                }
                catch (System.OutOfMemoryException ex)
                {
                    Tracker.Instance.TrackError("Out of memory when trying to create snapshot", ex);
                }
                catch (Exception ex)
                {
                    // This HResult means rendering is not running yet, so it is logged only as no
                    // image rather than tracked as a fault.
                    if (ex.HResult == AMVStoppedBeforeRunningHResult)
                    {
                        Log.Debug("No Image Available");
                    }
                    else
                    {
                        Tracker.Instance.TrackException(ex, "Unhandled Exception when trying to get snapshot");
                    }
                }
                finally
                {
                    // The lock is released only when TryEnter succeeded, so a timed-out attempt
                    // does not call Exit.
                    if (lockTaken) Monitor.Exit(transformLock);
                    Marshal.FreeHGlobal(ptr);
                }
            }
            return bm;
        }

        private void SaveThumbNail(bool saveToDisk = true)
        {
            // Only runs when useInitSnapshot is on, a snapshot service exists and an output size
            // is known. The saved image is darkened.
            if (useInitSnapshot && snapshotService != null && myPreviousOutputHeight > 0 && myPreviousOutputWidth > 0)
            {
                try
                {

                    var bm = GetCurrentImage(true);
                    if (bm != null)
                    {
                        // With saveToDisk false, as on double-click, only the picture box is
                        // updated. With true, the thumbnail is also stored under the camera id,
                        // view identifier and home position.
                        if (saveToDisk)
                        {
                            snapshotService.SaveThumbnail(new Bitmap(bm), _viewItemManager.SelectedCamera.FQID.ObjectId.ToString(), _viewItemManager.Identifier, homePosition);
                        }
                        
                        UpdatePictureBoxImage(new Bitmap(bm));
                    }
                }
                catch (UnauthorizedAccessException ex)
                {
                    Tracker.Instance.TrackError("No Access To Snapshot.", ex);
                }
                catch (IOException ex)
                {
                    Tracker.Instance.TrackError("No Access To Snapshot.", ex);
                }
                catch (Exception ex)
                {
                    if (ex.HResult == AMVStoppedBeforeRunningHResult)
                    {
                        Tracker.Instance.TrackError("No Image Available", ex);
                    }
                    else
                    {
                        Tracker.Instance.TrackException(ex, "Unhandled Exception when saving thumbnail");
                    }
                }
            }
        }

        /// <summary>
        /// Records the current transform position, with homePosition appended when home is true.
        /// Does nothing until the transform is initialised and the application is logged on.
        /// Settings are loaded first, so a load failure aborts before any state changes.
        /// dewarpPosition is updated either way. Only a permanent save writes to
        /// VideoDewarpDefinition, the server settings, the view item manager and persisted storage.
        /// </summary>
        private void SaveDewarpPosition(bool permanent, bool home)
        {
            if (!transformInited || !EnvironmentManager.Instance.ApplicationLoggedOn)
                return;

            FollowServerSettings followServerSettings;
            try
            {
                followServerSettings = followServerSettingsService.Load();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackError("Exception when trying to load settings:" + ex.Message);
                return;
            }

            if (!TryGetStableTransformPosition(out var positionToSave))
            {
                Log.Debug("Could not get stable transform position, skipping position save.");
                return;
            }

            var dewarpAndHomePosition = positionToSave + (home ? homePosition : string.Empty);

            // The null-conditional Length makes a null combination count as empty, so nothing is
            // stored.
            if (dewarpAndHomePosition?.Length > 0)
            {
                dewarpPosition = dewarpAndHomePosition;

                if (permanent)
                {
                    if (_viewItemManager?.Identifier != null)
                    {
                        VideoDewarpDefinition.DewarpPosition[_viewItemManager.Identifier] = dewarpAndHomePosition;
                        Log.Info($"Saved current position: {dewarpAndHomePosition}, n:{VideoDewarpDefinition.DewarpPosition.Count}");
                        // Replaces an existing entry or adds a new one, so one identifier never
                        // holds two positions.
                        if (followServerSettings.Position.ContainsKey(_viewItemManager.Identifier))
                        {
                            followServerSettings.Position[_viewItemManager.Identifier] = dewarpAndHomePosition;
                        }
                        else
                        {
                            followServerSettings.Position.Add(_viewItemManager.Identifier, dewarpAndHomePosition);
                        }

                        _viewItemManager.Position = dewarpAndHomePosition;
                        // An empty model name leaves the previously stored camera model unchanged.
                        if (cameraService.ModelName.Length > 0)
                        {
                            _viewItemManager.CameraModel = cameraService.ModelName;
                        }

                        followServerSettingsService.Save(followServerSettings);
                    }
                }
                else
                {
                    Log.Info($"Saved current position: (np) {dewarpAndHomePosition}, n:{VideoDewarpDefinition.DewarpPosition?.Count}");
                }
            }
        }

        /// <summary>
        /// Position and thumbnail are captured before the transform sees the double-click, so they
        /// reflect the view before it changes. Dynamic resolution is turned off and the movement
        /// timer restarted before the double-click event fires.
        /// </summary>
        private void HandleDoubleClick()
        {
            SaveDewarpPosition(false, isHomePositionSet);
            SaveThumbNail(false);
            resolutionService.UseDynamicResolution = false;
            timeSinceLastMovement.Restart();
            transform?.SetMouseDoubleClick();
            FireDoubleClickEvent();
        }
        private void panelTitleBar_MouseDoubleClick(object sender, WinForms.MouseEventArgs e)
        {
            HandleDoubleClick();
        }

        private void RenderSurfacePictureBoxMouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            HandleDoubleClick();
        }

        private void OnJoystickMove(object sender, JoystickEventArgs e)
        {
            if (VideoDewarpDefinition.isAdmin || VideoDewarpDefinition.AllowOperatorControl)
            {
                // The sensitivity is pushed to the transform only when the option differs from the
                // last value sent.
                if (myCurrentJoystickSensitivity !=
                    DewarpSettingsManager.PrivateStore.Options.JoystickSensitivity)
                {
                    transform?.SetJoystickSensitivity(DewarpSettingsManager.PrivateStore.Options.JoystickSensitivity);
                    myCurrentJoystickSensitivity = DewarpSettingsManager.PrivateStore.Options.JoystickSensitivity;
                }

                if (e.State.IsMoveDetected || e.State.IsZoomDetected)
                {
                    // Moves go to this view only if it is selected and its window is the active
                    // one. When no window is recorded for this view, it also counts if the primary
                    // display window is the active one.
                    if (activeWindow == currentWindow ||
                        ((primaryDisplayWindow != Guid.Empty && (currentWindow == Guid.Empty && primaryDisplayWindow == activeWindow))))
                    {
                        if (Selected)
                        {
                            transform?.SetJoystickMove(e.State.X, e.State.Y, e.State.Z);
                            previousFocus = true;
                            return;
                        }
                    }

                    // previousFocus makes a view that stops being eligible send a single 0,0,0
                    // move to halt its motion, instead of repeating it for every later joystick
                    // event.
                    if (previousFocus) //to avoid sending multiple zero joystick moves
                    {
                        transform?.SetJoystickMove(0, 0, 0);
                        previousFocus = false;
                    }
                    else
                    {
                        previousFocus = false;
                    }
                }
            }
        }

        /// <summary>
        /// Picks how the transform is initialised. Fasett cameras are first asked, through a driver
        /// command, whether the identification group is supported. Stitching cameras get a custom
        /// transform, and all others plain dewarping.
        /// </summary>
        private void CheckIfFasettIsSupported()
        {
            if (cameraService.IsFasettCamera())
            {
                try
                {
                    // If no handler is attached to OnSendDriverCommand, Invoke throws, and the
                    // catch falls back to plain dewarping.
                    OnSendDriverCommand.Invoke(this,
                        new SendCommandEventArgs(_viewItemManager.SelectedCamera.FQID, Verb.GET,
                            paramCgiPath, "action=list&group=" + identificationProperty,
                            RequestType.IsSupported));
                }
                catch (Exception e)
                {
                    Log.Error(e.Message);
                    InitDewarp();
                }
            }
            else
            {
                if (cameraService.IsStitching())
                {
                    InitCustomTransform(false);
                }
                else
                {
                    InitDewarp();
                }
            }
        }

        /// <summary>
        /// Sends a JSON getSupportedVersions request with the given version as apiVersion, for
        /// example "1.0", to apiPath, tagged IsSupportedVersion.
        /// </summary>
        private void IsSupportedVersion(Version version)
        {
            var body = "{\"apiVersion\":\"" + version.ToString() + "\",\"context\":\"DewarpingSDK\",\"method\":\"getSupportedVersions\"}";
            OnSendDriverCommand.Invoke(this,
                new SendCommandEventArgs(_viewItemManager.SelectedCamera.FQID, Verb.POST,
                    apiPath, body,
                    RequestType.IsSupportedVersion));
        }

        /// <summary>
        /// Asks the camera's DewarpingSDK context for its transform tables, tagged ListTables so
        /// the reply can be told apart.
        /// </summary>
        private void ListTables()
        {
            var body = "{\"apiVersion\":\"1.0\",\"context\":\"DewarpingSDK\",\"method\":\"listTables\"}";
            OnSendDriverCommand.Invoke(this,
                new SendCommandEventArgs(_viewItemManager.SelectedCamera.FQID, Verb.POST,
                   apiPath, body,
                    RequestType.ListTables));
        }

        /// <summary>
        /// Requests one table by its id. The id is inserted into the JSON body as it stands.
        /// </summary>
        private void GetTable(TableDescription tableDescription)
        {
            var body = "{\"params\":{\"id\":\"" + tableDescription.Id + "\"},\"apiVersion\":\"1.0\",\"context\":\"DewarpingSDK\",\"method\":\"getTable\"}";
            OnSendDriverCommand.Invoke(this,
                new SendCommandEventArgs(_viewItemManager.SelectedCamera.FQID, Verb.POST,
                    apiPath, body,
                    RequestType.GetTable));
        }

        private void labelName_DoubleClick(object sender, EventArgs e)
        {
            HandleDoubleClick();
        }
        /// <summary>
        /// Reads transform tables through a file-backed table service. It throws if API version 1.0
        /// is unsupported, returns null when there are no tables, and otherwise returns the data of
        /// the table at index 0.
        /// </summary>
        private byte[] GetTransformData()
        {
            int tableIndex = 0;
            ITransformTableService transformTableService = new FileTransformTableService("E:\\Fasett\\LatestBuild\\CustomTransform\\get_table_response.json");
            if (!transformTableService.IsSupportedVersion(new Version(1, 0)))
                throw new Exception("Unsupported API version");
            var tables = transformTableService.ListTables();
            if (tables.Count() == 0)
                return null;
            if (tableIndex >= tables.Count())
                throw new Exception("No transform data available for the current table index: {tableIndex}");

            TableDescription tableDescription = tables.ToArray()[tableIndex];
            Trace.WriteLine($"Loading transform table: {tableDescription.Description} (id: {tableDescription.Id})");

            return transformTableService.GetTable(tableDescription);
        }


        /// <summary>
        /// Updates the label with a frame rate averaged over about one second of frames. samples is
        /// set once from the average frame time: 400,000 ticks (40 ms) gives 10,000,000 / 400,000 +
        /// 1 = 26 frames. Each frame time is divided by playbackSpeed to convert it back to real
        /// time.
        /// </summary>
        private void ShowFPS(long diff)
        {
            var showFPS = DewarpSettingsManager.PrivateStore.Options.ShowFPS;
            if (showFPS && myAvgTimePerFrame > 0)
            {
                if (samples == 0)
                {
                    samples = TimeSpan.TicksPerSecond / myAvgTimePerFrame + 1;
                }
                numFramesRendered++;
                diffSum += (Int64)(diff / VideoDewarpDefinition.playbackSpeed);

                // Every samples-th frame it reports 10,000,000 divided by the integer average. A
                // diffSum of 10,400,000 over 26 frames averages 400,000 ticks, which shows as 25.0
                // FPS, and then the sum resets.
                if (numFramesRendered % samples == 0)
                {
                    var fps = (10000000.0 / (diffSum / samples));

                    var text = $"{_viewItemManager.SelectedCamera.Name} FPS:{fps:0.0} ";

                    if (showOutputFramerate)
                    {
                        text = $"Resolution:{myPreviousInputWidth}x{myPreviousInputHeight} " + text;
                        text += $"Rendering: {transform.GetOutputFramerate():0.0}";
                    }
                    UpdateLabelName(text);
                    diffSum = 0;
                }
            }
        }

        /// <summary>
        /// Callable from any thread. Calls from other threads are queued to the Dispatcher with
        /// BeginInvoke, so the label updates later rather than before the call returns.
        /// </summary>
        private void UpdateLabelName(string str)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new UpdateLabelNameDelegate(UpdateLabelName), str);
            }
            else
            {
                labelName.Text = str;
            }
        }

        /// <summary>
        /// Integer division truncates. 15,999 ticks becomes 1 ms, and negative values truncate
        /// toward zero.
        /// </summary>
        private Int64 ToMS(Int64 value)
        {
            return value / TimeSpan.TicksPerMillisecond;
        }
    }
}
