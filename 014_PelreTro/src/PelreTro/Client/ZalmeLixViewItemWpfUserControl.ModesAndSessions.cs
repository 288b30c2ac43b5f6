/*
 * Switches this view item between live and playback video as the client's workspace and its state
 * change, and keeps the running session's display up to date. Message handlers filter workspace,
 * window and playback messages and pass a workspace id and state to ModeHandler, which closes both
 * sessions under their locks and opens the one that fits. The periodic timer_Tick repositions the
 * video area for the toolbar, greys the status picture after a gap in frames, polls manual
 * recording, tunes the dynamic live resolution every 500 ms and restarts rendering after a resize.
 * Open and close methods share fields such as the sources, the timer, the AMV flag and the saved
 * dewarp position.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using Visibility = System.Windows.Visibility;
using System.Threading.Tasks;
using PelreTro.Client.Forms;
using PelreTro.Utility;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Util;
using Microsoft.Win32;
using Transformer;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Data;
using VideoOS.Platform.Live;
using VideoOS.Platform.Messaging;
using Telvonex.OptimizerCommon.DriverCommands;
using Newtonsoft.Json.Linq;
using System.Runtime.InteropServices;
using System.Windows.Input;
using PelreTro.Properties;

namespace PelreTro.Client
{
    /// <summary>
    /// The actual WPF control showing the video. Both if it is live or playback video. Handles also snapshots.
    /// Does also interactive things like moving the area of view and zooming in/out.
    /// </summary>
    internal partial class ZalmeLixViewItemWpfUserControl : ViewItemWpfUserControl, ISendDriverCommands
    {
        /// <summary>
        /// Timer callback that runs only between the timer.Start calls in the open-session methods
        /// and the timer.Stop calls in the close-session methods; any exception after the toolbar
        /// step is reported to the tracker, so one failing tick does not stop later ticks.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            AdjustVideoWindowToShowToolbar();

            try
            {
                // When no frame has been counted for a while, the grey status picture replaces the
                // yellow one; resetting the stopwatch stops it and zeroes it.
                if (timeSinceLastRenderedFrame.Elapsed.Seconds > 2)
                {
                    picGrey.Visibility = Visibility.Visible;
                    picYellow.Visibility = Visibility.Hidden;
                    timeSinceLastRenderedFrame.Reset();
                }

                CheckManualRecordingStatus();

                // Live resolution is re-evaluated at most once per 500 ms and only in the live
                // workspace, even though the timer ticks more often.
                if ((DateTime.UtcNow - lastLiveViewResolutionEvaluation).TotalMilliseconds >= 500d &&
                    WindowHelper.IsLiveWorkSpace(currentWindowItem))
                {
                    UpdateLiveViewResolution();   
                    lastLiveViewResolutionEvaluation = DateTime.UtcNow;
                }


                // Reset stops the stopwatch and zeroes it, so this branch runs again only once the
                // resize stopwatch is running again and has counted time; a camera must be
                // selected and the control must have started and not be closed.
                if (!couldNotStart && !closed && _viewItemManager.SelectedCamera != null && myTimeSinceLastResize.ElapsedMilliseconds > 0)
                {
                    SetVideoDimensions();
                    myTimeSinceLastResize.Reset();
                    Log.Info("Start rendering");
                    StartRendering();                    
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Unhandled Exception in Timer_tick");
            }
        }
        /// <summary>
        /// Takes the current video window size and stores width and height passed through make_even
        /// in _newWidth and _newHeight.
        /// </summary>
        void SetVideoDimensions()
        {
            Size sizeOfVideoWindow = GetVideoWindowDimensions();
            _newWidth = make_even(sizeOfVideoWindow.Width);
            _newHeight = make_even(sizeOfVideoWindow.Height);
        }
        /// <summary>
        /// Reserves ToolbarHeight at the bottom of the video host while the mouse is inside this
        /// control, so the video does not sit under the toolbar.
        /// </summary>
        void AdjustVideoWindowToShowToolbar()
        {
            // PointToScreen throws if the visual is not attached to a presentation source, so
            // nothing is done until the control is shown.
            if (System.Windows.PresentationSource.FromVisual(this) != null)
            {
                int offsetToBottom = 0;
                topLeftPoint = PointToScreen(new System.Windows.Point(0, 0));
                System.Windows.Point bottomRightPoint = PointToScreen(new System.Windows.Point(ActualWidth, ActualHeight));
                System.Drawing.Point p = System.Windows.Forms.Cursor.Position;
                // Only a visible cursor inside the control's screen rectangle, with the toolbar
                // not set to always show, reserves the toolbar strip; every other case gives an
                // offset of 0.
                if (!alwaysShowToolbarArea && !(CursorFunctions.FlagHidden()) && p.X >= topLeftPoint.X && p.X <= bottomRightPoint.X && p.Y >= topLeftPoint.Y && p.Y <= bottomRightPoint.Y)
                {
                    offsetToBottom = ToolbarHeight;
                }
                else
                    offsetToBottom = 0;

                // The margin is rewritten only when it changes, and a zero margin is kept while
                // the toolbar expansion is shown, so an expanded toolbar is not shrunk away.
                if (windowsFormsHost.Margin.Bottom != offsetToBottom && !(windowsFormsHost.Margin.Bottom == 0 && showToolbarExpansion))
                {
                    // Leaving the video area makes the toolbar button panel visible again.
                    if (offsetToBottom == 0)
                        showToolbarButtonPanel.Visible = true;
                    windowsFormsHost.Margin = new System.Windows.Thickness(0, 0, 0, offsetToBottom);
                    // The render area's height depends on the new margin, so the horizon line is
                    // re-centred after each change.
                    UpdateHorizonLocation();
                }
            }
        }

        /// <summary>
        /// Centres the horizon control vertically over the render surface plus the bottom margin
        /// and stretches it to the panel width; returns at once if either control does not exist.
        /// </summary>
        private void UpdateHorizonLocation()
        {
            if(horizon == null || renderSurfacePictureBox == null)
            {
                return;
            }
            var renderZoneMargin = Converter.WpfUnitsToPixels(0, windowsFormsHost.Margin.Bottom);
            // Example: render height 400 px and a 30 px margin give y = 215, so a horizon 10 px
            // high is placed at top 210.
            int y = (int)Math.Round((renderSurfacePictureBox.Height + renderZoneMargin.Height) * 0.5F);
            horizon.Location = new Point(0, y - horizon.Height / 2);
            horizon.Width = panel.ClientSize.Width;
        }

        /// <summary>
        /// Asks the manual recording service on a thread pool thread whether recording is active,
        /// then updates the recording button on the synchronization context current at the time of
        /// the call.
        /// </summary>
        private void CheckManualRecordingStatus()
        {
            if (manualRecordService.IsConnected)
            {
                Task.Run(() =>
                {
                    return manualRecordService.IsManualRecordingActive();
                }).ContinueWith((a) =>
                {
                    // A faulted query is ignored and leaves the button and LastRecordingState as
                    // they were.
                    if (!a.IsFaulted)
                    {
                        // The button is touched only when the result differs from
                        // LastRecordingState, so repeated polls with the same answer cause no UI
                        // work.
                        if (a.Result)
                        {
                            if (!manualRecordService.LastRecordingState)
                            {
                                SetRecordingButtonState(true);

                                manualRecordService.LastRecordingState = true;
                            }
                        }
                        else
                        {
                            if (manualRecordService.LastRecordingState)
                            {
                                SetRecordingButtonState(false);
                                manualRecordService.LastRecordingState = false;
                            }
                        }
                    }

                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        /// <summary>
        /// Switches the live feed between full and dynamic resolution: moving the view drops
        /// dynamic resolution, and more than ten seconds without movement turns it back on.
        /// </summary>
        private void UpdateLiveViewResolution()
        {
            // Runs while dynamic resolution is enabled, or once more when the enabled flag differs
            // from the stored option, so switching the option off is applied once.
            if (resolutionService.DynamicResolutionEnabled || resolutionService.DynamicResolutionEnabled != DewarpSettingsManager.PrivateStore.Options.DynamicResolution)
            {
                //dynamic resolution is only used while the horizon calibration is not loaded
                resolutionService.DynamicResolutionEnabled = DewarpSettingsManager.PrivateStore.Options.DynamicResolution && horizonCalibrationForm == null;
                UpdateResolutionManagerWithFovAndEffectLevel();

                // An input narrower than the dynamic output width means the dynamic resolution is
                // too low, so it is dropped, the movement stopwatch is restarted and the live
                // source gets the new size.
                if (resolutionService.UseDynamicResolution && myPreviousInputWidth != 0)
                {
                    if (myPreviousInputWidth < resolutionService.OutPutResolutionDynamic.Width)
                    {
                        resolutionService.UseDynamicResolution = false;
                        timeSinceLastMovement.Restart();
                        UpdateLiveResolution();
                    }
                }
                // Reset also stops the stopwatch, so this branch fires once per restart of
                // timeSinceLastMovement; a zero dynamic width skips it.
                if (timeSinceLastMovement.Elapsed.Seconds > 10)
                {
                    if (resolutionService.OutPutResolutionDynamic.Width != 0)
                    {
                        timeSinceLastMovement.Reset();
                        resolutionService.UseDynamicResolution = true;
                        if (resolutionService.DynamicResolutionEnabled)
                        {
                            // The decoder size is pushed only when it differs from the last input
                            // width, which avoids resizing the decoder on every evaluation.
                            if (myPreviousInputWidth != resolutionService.OutPutResolutionDynamic.Width)
                            {
                                UpdateLiveResolution();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies OutPutResolutionDynamic to the live source's width and height and applies them;
        /// does nothing while no live session is open.
        /// </summary>
        private void UpdateLiveResolution()
        {
            if (_bitmapLiveSource != null)
            {
                _bitmapLiveSource.Width = resolutionService.OutPutResolutionDynamic.Width;
                _bitmapLiveSource.Height = resolutionService.OutPutResolutionDynamic.Height;
                //set new decoder width height property
                _bitmapLiveSource.SetWidthHeight();

            }
        }

        /// <summary>
        /// Rebuilds the current workspace id and state from ClientControl and hands them to
        /// ModeHandler; if no shown workspace is available, only an error is logged.
        /// </summary>
        private void CallModeHandlerWithCurrentState()
        {
            // determine the signal source id and send it to ModeHandler
            Guid signalSourceId = ClientControl.Instance?.ShownWorkSpace?.FQID?.ObjectId ?? Guid.Empty;


            if(signalSourceId != Guid.Empty)
            {
                // if it came from a window, then the signalSourceId is empty. Match it with the window's work space
                if(currentWindow != Guid.Empty)
                {
                    // For a control in its own window the built-in live or playback workspace id
                    // is chosen from the window item, so ModeHandler always receives one of the
                    // two ids it handles.
                    signalSourceId = WindowHelper.IsLiveWorkSpace(currentWindowItem)
                        ? ClientControl.LiveBuildInWorkSpaceId
                        : ClientControl.PlaybackBuildInWorkSpaceId;
                }

                ModeHandler(signalSourceId, ClientControl.Instance.WorkSpaceState);
            }
            else
            {
                Log.Error("ShownWorkSpace is null");
            }
        }

        /// <summary>
        /// Stores the playback time from the message in _nextToFetchTime; data that is not a
        /// DateTime throws on the cast, which is caught and tracked. Always returns null.
        /// </summary>
        private object PlaybackTimeChangedHandler(Message message, FQID dest, FQID sender)
        {
            try
            {
                DateTime time = (DateTime)message.Data;
                _nextToFetchTime = time;
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Unhandled Exception at PlaybackTimeChangedHandler");
            }
            return null;
        }

        /// <summary>
        /// Maps playback command strings to state: step commands set _nextCommand, play commands
        /// set playbackMode, and Speed is written to VideoDewarpDefinition rather than to this
        /// control. Commands not listed leave everything unchanged.
        /// </summary>
        private object PlaybackCommandHandler(Message message, FQID dest, FQID sender)
        {
            try
            {
                PlaybackCommandData cmdData = message.Data as PlaybackCommandData;
                if (cmdData != null)
                {
                    switch (cmdData.Command)
                    {
                        case "Begin":
                            _nextCommand = MyPlayCommand.Start;
                            break;
                        case "End":
                            _nextCommand = MyPlayCommand.End;
                            break;
                        case "Previous":
                            _nextCommand = MyPlayCommand.PrevFrame;
                            break;
                        case "Next":
                            _nextCommand = MyPlayCommand.NextFrame;
                            break;
                        case "PreviousSequence":
                            _nextCommand = MyPlayCommand.PrevSequence;
                            break;
                        case "NextSequence":
                            _nextCommand = MyPlayCommand.NextSequence;
                            break;
                        case "Play":
                        // Play and PlayForward both mean forward play.
                        case "PlayForward":
                            playbackMode = "Forward";
                            break;
                        case "PlayReverse":
                            playbackMode = "Reverse";
                            break;
                        case "PlayStop":
                            playbackMode = "Stop";
                            break;
                        case "Speed":
                            VideoDewarpDefinition.playbackSpeed = cmdData.Speed;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Unhandled Exception at PlaybackCommandHandler");
            }
            return null;
        }

        /// <summary>
        /// Handler for when work space is changed. Determines the mode name that is being used.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="destination"></param>
        /// <param name="sender"></param>
        /// <returns></returns>
        private object ShownWorkSpaceChangedHandler(Message message, FQID destination, FQID sender)
        {
            try
            {
                // Data that is not an Item throws on the cast and is caught below; a null message
                // or null data is skipped.
                Item item = (Item)message?.Data;
                if (item != null)
                {
                    // The new workspace id is combined with the stored state, because this message
                    // carries only the workspace.
                    SendModeIfCurrentWindow(item.FQID.ObjectId, currentWorkSpaceState, sender);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Unhandled Exception at ShownWorkSpaceChangedHandler");
            }
            return null;
        }
        private object WorkSpaceStateChangedIndicationHandler(Message message, FQID destination, FQID sender)
        {
            try
            {
                // Keeps the stored workspace and takes the new state from the message; null data
                // fails on the unboxing cast and is caught below.
                if (message != null)
                {
                    SendModeIfCurrentWindow(currentWorkSpace, (WorkSpaceState)message.Data, sender);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Unhandled Exception at ApplicationModeChangedMessage");
            }
            return null;
        }

        /// <summary>
        /// Records which window sent the view change, Guid.Empty when there is no sender; the value
        /// is only stored and logged here.
        /// </summary>
        private object SelectedViewChangedIndicationHandler(Message message, FQID destination, FQID sender)
        {
            if(sender != null )
            {
                activeWindow = sender.ObjectId;
            }
            else
            {
                activeWindow = Guid.Empty;
            }
            Log.Debug("activeWindow:{0}, currentWindow:{1}, selected:{2}, primary:{3} ", activeWindow.ToString(), currentWindow.ToString(), Selected, primaryDisplayWindow);
            return null;
        }

        /// <summary>
        /// Passes a workspace change to ModeHandler only for this control's own window. Example: a
        /// control in a separate window has currentWindow Guid.Empty and reacts only to messages
        /// without a sender.
        /// </summary>
        private void SendModeIfCurrentWindow(Guid workSpace, WorkSpaceState workSpaceState, FQID sender)
        {
            // The message is sent if the workspace changes and ONLY if current window is the same as sending window.
            // The second part is because cameras opened in a separate window receives an empty window id(guid.empty)
            if (currentWindow.Equals(sender?.ObjectId) ||
                (currentWindow.Equals(Guid.Empty) && sender == null)) // or if sender camera's windowId is empty && this camera's windowId is empty
            {
                ModeHandler(workSpace, workSpaceState);
            }
        }

        /// <summary>
        /// The theme has been changed, update view item to be consistent
        /// </summary>
        /// <param name="message"></param>
        /// <param name="destination"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        private object ThemeChangedIndicationHandler(Message message, FQID destination, FQID source)
        {
            Selected = Selected; //Update client view frames

            return null;
        }

        /// <summary>
        /// Closes the running sessions and opens the live or playback session that fits the new work space and state
        /// </summary>
        /// <param name="newMode"></param>
        /// <param name="newState"></param>
        private void ModeHandler(Guid newMode, WorkSpaceState newState)
        {
            if (closed || (currentWorkSpace == newMode && currentWorkSpaceState == newState))
                return; //Nothing changed or not running

            // The new values are stored before the sessions are switched, so a repeated message
            // with the same values returns at the check above.
            currentWorkSpace = newMode;
            currentWorkSpaceState = newState;

            Log.Debug($"shownWorkSpace={{0}}, workSpaceState={{1}}, newMode={{2}}", newMode, currentWorkSpaceState, newMode);

            // Both sessions are closed under their own locks before either is reopened, so a live
            // and a playback source are never set up together from here.
            lock (openPlaybackSessionLock)
            {
                if (_bitmapVideoSource != null)
                    ClosePlaybackSession();
            }
            
            lock (openLiveSessionLock)
            {
                if (_bitmapLiveSource != null)
                {
                    CloseLiveSession();
                }
            }

            // A workspace id other than live or playback leaves both sessions closed and opens
            // nothing.
            playbackMode = "Stop";

            if (currentWorkSpace == ClientControl.LiveBuildInWorkSpaceId)
            {
                if (currentWorkSpaceState == WorkSpaceState.Normal)
                {
                    // The last snapshot is shown first so the picture box is not blank while the
                    // new session starts.
                    if (snapshotService.GetBitmap() != null)
                    {
                        UpdatePictureBoxImage(snapshotService.GetBitmap());
                    }
                    Tracker.Instance.SetProperty("Workspace", "Live view");
                    // The live session is opened under the same lock used to close it.
                    lock (openLiveSessionLock)
                    {
                        OpenLiveSession();
                        ChangeWFHVisibility(true);
                    }

                }
                else if (currentWorkSpaceState == WorkSpaceState.Setup)
                {
                    // In setup mode the horizon calibration is closed, the video host is hidden
                    // and only a setup text remains.
                    CloseHorizonCalibration();
                    ChangeWFHVisibility(false);
                    ShowSetupText();
                }
            }
            else if (currentWorkSpace == ClientControl.PlaybackBuildInWorkSpaceId)
            {
                if (currentWorkSpaceState == WorkSpaceState.Normal)
                {
                    if (snapshotService.GetBitmap() != null)
                    {
                        UpdatePictureBoxImage(snapshotService.GetBitmap());
                    }
                    Tracker.Instance.SetProperty("Workspace", "Playback");
                    playbackMode = "Stop";
                    OpenPlaybackSession();
                    // On the first playback the video host is not made visible here.
                    if (!firstTimePlayback)
                        ChangeWFHVisibility(true);
                }
                else if (currentWorkSpaceState == WorkSpaceState.Setup)
                {
                    ChangeWFHVisibility(false);
                    ShowSetupText();
                }
            }
        }

        /// <summary>
        /// Prepares the next playback source for the selected camera and restarts the timer; the
        /// timer starts even when no camera or item is found.
        /// </summary>
        private void OpenPlaybackSession()
        {
            StartExportSelectionListener();

            if (_viewItemManager.SelectedCamera != null)
            {
                _selectedItem = Configuration.Instance.GetItem(_viewItemManager.SelectedCamera.FQID);
                if (_selectedItem != null)
                {
                    // Frame timing state is reset so the new session does not use values from the
                    // previous one.
                    myPreviousBeginTime = 0;
                    FPSNotAvailable = false;

                    if (myFrameRate > 0)
                    {
                        Log.Info("Framerate:{0}", myFrameRate);
                        // Average frame time in ticks. Example: a frame rate of 25 gives
                        // 10,000,000 / 25 = 400,000 ticks, 40 ms per frame.
                        myAvgTimePerFrame = (long)(TimeSpan.TicksPerSecond / cameraService.Framerate);
                    }
                    UpdateLabelName(_selectedItem.Name);

                    lock (_bitmapVideoSourceNextLock)
                    {
                        // The source is built in _bitmapVideoSourceNext under its lock, so code
                        // reading that field under the same lock sees it only once initialised.
                        _bitmapVideoSourceNext = new BitmapVideoSource(_selectedItem);
                        try
                        {
                            // Init gets a width and height of 0 and a format chosen by isYV12. A
                            // MIP error is shown to the user as text, and SetKeepAspectRatio is
                            // still called on the source.
                            _bitmapVideoSourceNext.Init(0, 0,
                                isYV12 ? BitmapFormat.YV12 : BitmapFormat.BGR24);
                        }
                        catch (CommunicationMIPException ex)
                        {
                            Tracker.Instance.TrackEvent($"Error Communication MIP: {ex.Message}");
                            string message = String.Format(Properties.Resources.ErrorCommunicationMIP, cameraService.ModelName);
                            ShowText(Properties.Resources.DewarpNiceName, message);
                        }
                        catch (MIPException ex)
                        {
                            Tracker.Instance.TrackEvent($"Error MIPException: {ex.Message}");
                            string message = String.Format(Properties.Resources.ErrorMIPException, cameraService.ModelName);
                            ShowText(Properties.Resources.DewarpNiceName, message);
                        }

                        _bitmapVideoSourceNext.SetKeepAspectRatio(true, true);
                    }

                    // Playback resumes from the last shown time when one was recorded;
                    // DateTime.MinValue means none.
                    if (VideoDewarpDefinition._currentShownTime != DateTime.MinValue)
                        _nextToFetchTime = VideoDewarpDefinition._currentShownTime;
                    _stopPlayback = false;
                }
            }
            timer.Start();
        }

        /// <summary>
        /// Starts a watcher on the main window for the export selection and reports visibility
        /// changes to OnExportSelectionVisibilityChanged; without a hosting WPF window no watcher
        /// is created.
        /// </summary>
        private void StartExportSelectionListener()
        {
            // Clean old listener (if reentered playback)
            exportModeListener?.Dispose();
            exportModeListener = null;

            var window = System.Windows.Window.GetWindow(this);

            if (window != null)
            {
                IntPtr mainWindowHandle = new System.Windows.Interop.WindowInteropHelper(window).Handle;

                exportModeListener = new ExportCheckBoxWatcher(
                    mainWindowHandle,
                    getPluginControlRect: () => GetPluginWindowRect(),
                    onVisibilityChanged: OnExportSelectionVisibilityChanged
                );

                exportModeListener.Start();
            }
        }
        /// <summary>
        /// Ends playback: stops the export watcher and timer, saves the thumbnail and dewarp
        /// position when no home position is set, and stops AMV while the control is still open.
        /// </summary>
        private void ClosePlaybackSession()
        {
            // Stop export listener
            exportModeListener?.Dispose();

            // The picture change is queued to the control's dispatcher, so it may run after the
            // rest of this method.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                picYellow.Visibility = Visibility.Hidden;
            }));
            timer.Stop();
            if (!isHomePositionSet)
                SaveThumbNail(true);

            if (!isHomePositionSet)
                SaveDewarpPosition(false, isHomePositionSet);

            // _stopPlayback and transformInited are cleared for the next session, so the transform
            // is set up again when playback restarts.
            _stopPlayback = true;
            previousGlobalShowOverlay = false;
            // AMV is stopped under isAMVRunningLock so the running flag and the stop call change
            // together; a closed control skips this.
            lock (isAMVRunningLock)
            {
                if (!closed)
                {
                    StopAMV();
                    isAMVRunning = false;
                    myAvgTimePerFrame = 0;
                }
            }

            transformInited = false;
            oldMakeGrey = !oldMakeGrey;
        }

        /// <summary>
        /// Opens the live source for the selected camera, subscribes to its content and status
        /// events, sets its resolution and starts live mode, then starts the timer.
        /// </summary>
        private void OpenLiveSession()
        {
            myFirstReceiveTimeUTCNow = DateTime.MinValue;
            if (_viewItemManager.SelectedCamera != null)
            {
                _stopLive = false;
                // The live view thread is started before the source exists; _stopLive is cleared
                // first so the thread does not stop at once.
                StartLiveViewThreadIfNotClosed();
                _selectedItem = Configuration.Instance.GetItem(_viewItemManager.SelectedCamera.FQID);
                if (_selectedItem != null)
                {
                    myPreviousBeginTime = 0;
                    FPSNotAvailable = false;

                    if (myFrameRate > 0)
                    {
                        Log.Info("Framerate:{0}", myFrameRate);
                        myAvgTimePerFrame = (long) (TimeSpan.TicksPerSecond / (cameraService.Framerate));
                    }

                    _bitmapLiveSource = new BitmapLiveSource(_selectedItem, isYV12 ? BitmapFormat.YV12 : BitmapFormat.BGR24);
                    _bitmapLiveSource.LiveContentEvent += BitmapLiveSourceLiveContentEvent;
                    _bitmapLiveSource.LiveStatusEvent += BitmapLiveStatusEvent;

                    // The resolution service is set up and its size pushed to the source before
                    // Init, so decoding starts at the chosen resolution.
                    InitResolutionService();
                    UpdateResolutionManagerWithFovAndEffectLevel();
                    UpdateLiveResolution();

                    _bitmapLiveSource.SetKeepAspectRatio(true, true);
                    _bitmapLiveSource.Init();
                    _bitmapLiveSource.LiveModeStart = true;
                    
                    // A failure to set the frame queue is logged and does not stop the session.
                    try
                    {
                        SetSingleFrameQueue();
                    }
                    catch (Exception)
                    {
                        Log.Error("Could not set single frame que.");
                    }
                }
            }
            else
            {
                // Without a selected camera the workspace is cleared, so the next ModeHandler call
                // with the live workspace is not seen as unchanged and tries again.
                currentWorkSpace = Guid.Empty;
            }

            timer.Start();
            hasTrackedOnce = false;
        }

        private void SetSingleFrameQueue()
        {
            _bitmapLiveSource.SingleFrameQueue = false;
        }

        /// <summary>
        /// Ends the live session: hides the status pictures, stops the timer, saves the thumbnail
        /// and position, stops the frame thread's work and AMV, resets frame timing and closes and
        /// releases the live source.
        /// </summary>
        private void CloseLiveSession()
        {
            string resetPositionName = string.Empty;

            Dispatcher.BeginInvoke((Action)(() =>
            {
                picLive.Visibility = Visibility.Hidden;
                picRec.Visibility = Visibility.Hidden;
                picMotionDetected.Visibility = Visibility.Hidden;
            }));
            timer.Stop();

            // With a home position set, the current stable position name is read; if none can be
            // read the name is null and no thumbnail is saved.
            if (isHomePositionSet)
            {
                if (!TryGetStableTransformPosition(out resetPositionName))
                    resetPositionName = null;
            }

            // A thumbnail is saved when no home position is set, or when the current position
            // equals this view item's stored dewarp position once the homePosition text is removed
            // from it.
            if (!isHomePositionSet || (isHomePositionSet && transform != null && resetPositionName != null && VideoDewarpDefinition.DewarpPosition.ContainsKey(_viewItemManager.Identifier) &&
                resetPositionName.Equals(VideoDewarpDefinition.DewarpPosition[_viewItemManager.Identifier].Replace(homePosition, ""))))
                SaveThumbNail(true);

            if (!isHomePositionSet)
                SaveDewarpPosition(false, isHomePositionSet);

            // The stop flag is set before waitForFrame is signalled, so a thread woken by the
            // signal can see the stop.
            _stopLive = true;
            previousGlobalShowOverlay = false;
            waitForFrame.Set();
            // Frames still queued are dropped under queueLock so none from the old session are
            // shown later.
            lock (queueLock)
            {
                queue.Clear();
            }
            lock (isAMVRunningLock)
            {
                if (!closed)
                {
                    if(isAMVRunning)
                    {
                        StopAMV();
                    }
                    isAMVRunning = false;
                }
            }
            // Timing values are reset for a fresh session, with timeOffset set back to
            // long.MaxValue.
            myAvgTimePerFrame = 0;
            myFirstReceiveTimeUTCNow = DateTime.MinValue;
            viewerRestarted = false;
            timeOffset = long.MaxValue;
            totalTimeOffsetDev = 0;
            timestampAdjustTimer.Reset();
            //Close Video source    
            if (_bitmapLiveSource != null)
            {
                // Events are detached before Close, and the field is set to null so ModeHandler's
                // null check skips a second close.
                _bitmapLiveSource.LiveContentEvent -= BitmapLiveSourceLiveContentEvent;
                _bitmapLiveSource.LiveStatusEvent -= BitmapLiveStatusEvent;
                _bitmapLiveSource.LiveModeStart = false;
                _bitmapLiveSource.Close();
                _bitmapLiveSource = null;
            }
            transformInited = false;
            hasTrackedOnce = false;
        }
    }
}
