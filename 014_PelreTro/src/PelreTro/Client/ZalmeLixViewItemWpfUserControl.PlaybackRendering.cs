/*
 * Runs a background loop that pulls recorded frames from a bitmap video source and hands them to
 * rendering, plus helpers that draw status text and read or drive the dewarp transform.
 * BitmapFetchThread swaps in a pending source from _bitmapVideoSourceNext, runs any one-shot
 * navigation command, then fetches the frame for _nextToFetchTime. Each fetched frame goes through
 * ShowBitmap, which records its time window, sends it to the client when the item is selected, and
 * sets _requestInProgress before RenderPlaybackFrame. Errors are shown with ShowText, and the
 * failing source is moved back into the pending slot so it is re-initialized after a 3-second
 * pause. UpdateRendering runs a chain of checks on a task before restarting the transform, and the
 * transform accessors take transformRestartLock before transformLock, each with a timeout.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.OptimizerCommon.UI.Util;
using Telvonex.OptimizerCommon.Util;
using PelreTro.Option;
using PelreTro.Properties;
using PelreTro.Utility;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;
using Transformer;
using BitmapData = VideoOS.Platform.Data.BitmapData;
using FontStyle = System.Drawing.FontStyle;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace PelreTro.Client
{
    /// <summary>
    /// Interaction logic for ZalmeLixViewItemWpfUserControl.xaml
    /// </summary>
    internal partial class ZalmeLixViewItemWpfUserControl : ViewItemWpfUserControl, ISendDriverCommands
    {
        /// <summary>
        /// Loops until _stop is set. Each pass handles a stop request, swaps in a pending source,
        /// runs a pending command, then does a time-based fetch. Passes are 10 ms apart, or 3000 ms
        /// once an error has been shown. The source is closed in finally on every exit, including
        /// an unhandled exception.
        /// </summary>
        private void BitmapFetchThread()
        {

			// Once an error message is shown, this makes every pass sleep 3 s and skip fetching,
			// so the message stays on screen. Only a source swap clears it. If the error hit while
			// no source was set, the pending slot is null and the loop keeps waiting until another
			// source is assigned to _bitmapVideoSourceNext.
			bool networkShown = false;
            try
            {
                while (!_stop)
                {
                    try
                    {
                        // On a stop request the current source is closed and dropped, and the
                        // pending command and fetch time are cleared, so nothing further is
                        // fetched from it. A pending source is still swapped in below during the
                        // same pass.
                        if (_stopPlayback)
                        {
                            if (_bitmapVideoSource != null)
                            {
                                _bitmapVideoSource.Close();
                            }

                            _bitmapVideoSource = null;
                            _nextCommand = MyPlayCommand.None;
                            _nextToFetchTime = DateTime.MinValue;
                        }

                        // The unlocked null test is only a quick check. The read, the close of the
                        // old source and the clearing of the pending slot happen together under
                        // _bitmapVideoSourceNextLock, so a source assigned by another thread
                        // cannot be lost between them.
                        if (_bitmapVideoSourceNext != null)
                        {
                            lock (_bitmapVideoSourceNextLock)
                            {
                                _bitmapVideoSource?.Close();
                                _bitmapVideoSource = _bitmapVideoSourceNext;
                                _bitmapVideoSourceNext = null;
                            }

                            // Init runs outside the lock. The format is BGR unless isYV12 is set,
                            // in which case it is YV12. Clearing networkShown lets this same pass
                            // go on to fetch from the new source.
                            _bitmapVideoSource?.Init(0, 0, isYV12 == false ? BitmapFormat.BGR : BitmapFormat.YUV_YV12);
                            networkShown = false;
                        }

                    }
                    catch (Exception e)
                    {
                        // A CommunicationMIPException gets the connection-lost text. Any other
                        // error shows the full exception text.
                        if (e is CommunicationMIPException)
                        {
                            string message = String.Format(Resources.ConnectionLost, cameraService.ModelName);
                            ShowText(Resources.DewarpNiceName, message);
                        }
                        else
                        {
                            string message = String.Format(Resources.UnexpectedError, cameraService.ModelName, e.ToString());
                            ShowText(Resources.DewarpNiceName, message);
                        }

                        networkShown = true;

                        // The failing source is parked as the pending one. After the 3 s wait, the
                        // swap step closes nothing (the current source is now null) and calls Init
                        // on the same source again.
                        _bitmapVideoSourceNext = _bitmapVideoSource;
                        _bitmapVideoSource = null;
                        _nextCommand = MyPlayCommand.None;
                        _nextToFetchTime = DateTime.MinValue;
                    }

                    if (networkShown)
                    {
                        Thread.Sleep(3000);
                        continue;
                    }

                    // The command is copied before it is cleared. This lets the time-based fetch
                    // below still tell which direction the user stepped.
                    MyPlayCommand myCommand = _nextCommand;
                    // A command runs only when a source exists and no render is in progress.
                    // Otherwise it stays pending for a later pass.
                    if (_nextCommand != MyPlayCommand.None && _bitmapVideoSource != null && !_requestInProgress)
                    {
                        try
                        {
                            BitmapData bitmapData = null;
                            // Each command maps to one navigation call on the source. For None,
                            // bitmapData stays null and nothing is shown.
                            switch (_nextCommand)
                            {
                                case MyPlayCommand.Start:
                                    bitmapData = _bitmapVideoSource.GetBegin();
                                    break;
                                case MyPlayCommand.End:
                                    bitmapData = _bitmapVideoSource.GetEnd();
                                    break;
                                case MyPlayCommand.PrevSequence:
                                    bitmapData = _bitmapVideoSource.GetPreviousSequence();
                                    break;
                                case MyPlayCommand.NextSequence:
                                    bitmapData = _bitmapVideoSource.GetNextSequence();
                                    break;
                                case MyPlayCommand.PrevFrame:
                                    bitmapData = _bitmapVideoSource.GetPrevious();
                                    break;
                                case MyPlayCommand.NextFrame:
                                    // The 'as' cast turns a result of another type into null, and
                                    // null is handled like no frame.
                                    bitmapData = _bitmapVideoSource.GetNext() as BitmapData;
                                    break;
                            }

                            if (bitmapData != null)
                            {
                                // A frame reached by an explicit command clears both the current
                                // and the remembered grey flags.
                                makeGrey = oldMakeGrey = false;
                                ShowBitmap(bitmapData);
                                // Only while this item is selected, a Goto playback command
                                // carrying the frame's time is posted.
                                if (Selected)
                                {
                                    EnvironmentManager.Instance.PostMessage(new VideoOS.Platform.Messaging.Message(
                                        MessageId.SmartClient.PlaybackCommand,
                                        new PlaybackCommandData()
                                        {
                                            Command = PlaybackCommand.Goto,
                                            DateTime = bitmapData.DateTime
                                        }));

                                }

                                bitmapData.Dispose();
                            }
                        }
                        catch (Exception e)
                        {
                            // Unlike the other error paths, this one sleeps and continues before
                            // the command is cleared. _nextCommand therefore survives and is
                            // retried once the parked source has been re-initialized on the next
                            // pass.
                            if (e is CommunicationMIPException)
                            {
                                string message = String.Format(Resources.ConnectionLost, cameraService.ModelName);
                                ShowText(Resources.DewarpNiceName, message);
                            }
                            else
                            {
                                string message = string.Format("{0}\n{1}", cameraService.ModelName, e.Message);
                                ShowText(Resources.DewarpNiceName, message);
                            }

                            networkShown = true;

                            _bitmapVideoSourceNext = _bitmapVideoSource;
                            _bitmapVideoSource = null;
                            Thread.Sleep(3000);
                            continue;
                        }
                        
                        // The command is cleared after a successful call, even when that call
                        // returned no frame.
                        _nextCommand = MyPlayCommand.None;
                    }

                    // Always show current frame
                    try
                    {
                        // A fetch is made only when a time is requested and it differs from
                        // _currentShownTime, or when _redisplay forces one.
                        if (_nextToFetchTime != DateTime.MinValue)
                        {
                            if (_nextToFetchTime != VideoDewarpDefinition._currentShownTime || _redisplay)
                            {
                                if (_bitmapVideoSource != null && !_requestInProgress)
                                {
                                    DateTime nextToFetchTime = _nextToFetchTime;
                                    // A Local time is converted to UTC. Utc and Unspecified times
                                    // are used as they are for the comparisons and source calls
                                    // below.
                                    DateTime requestedTime = ((nextToFetchTime.Kind == DateTimeKind.Local) ? nextToFetchTime.ToUniversalTime() : nextToFetchTime);

                                    // Is the current frame valid for the requested time?
                                    bool timeCached = _currentTimeInformation != null &&
                                                      (_currentTimeInformation?.NextTime > requestedTime &&
                                                       _currentTimeInformation?.PreviousTime < requestedTime);

                                    // The request is cleared before fetching, so a newer time set
                                    // while the fetch runs, including the one ShowBitmap sets, is
                                    // picked up on a later pass.
                                    _nextToFetchTime = DateTime.MinValue;
                                    if (_currentTimeInformation != null)
                                    {
                                        // && binds tighter than ||, so this means (current frame
                                        // later than requested while stepping forward) or (current
                                        // frame earlier while stepping back). For example, current
                                        // 10:00:05, requested 10:00:04 and NextFrame skips the
                                        // fetch. The continue also skips the 10 ms sleep.
                                        if (_currentTimeInformation.CurrentTime > requestedTime &&
                                            myCommand == MyPlayCommand.NextFrame ||
                                            _currentTimeInformation.CurrentTime < requestedTime &&
                                            myCommand == MyPlayCommand.PrevFrame)
                                        {
                                            // Don't show a frame in wrong direction
                                            myCommand = MyPlayCommand.None;
                                            Log.Debug("Current time would show a frame in wrong direction.");
                                            continue;
                                        }
                                    }
                                    // A gap means there is no time information yet, or the next
                                    // frame lies more than 2 s after the requested time while the
                                    // previous one lies before it. For example, previous 10:00:00,
                                    // next 10:00:05 and requested 10:00:01 gives 10:00:03 <
                                    // 10:00:05, so makeGrey is set.
                                    if (_currentTimeInformation == null ||
                                        (_currentTimeInformation?.NextTime > requestedTime.AddSeconds(2) &&
                                         _currentTimeInformation?.PreviousTime < requestedTime))
                                    {
                                        makeGrey = true;
                                        // Entering the grey state forces one redisplay. While it
                                        // stays grey, a redisplay is forced only if the
                                        // even-rounded window size differs from the last output
                                        // size.
                                        if (!oldMakeGrey)
                                        {
                                            _redisplay = true;
                                        }
                                        else
                                        {
                                            // checking if image is resized Or we need to show
                                            if (make_even(GetVideoWindowDimensions().Width) != myPreviousOutputWidth ||
                                                 make_even(GetVideoWindowDimensions().Height) != myPreviousOutputHeight)
                                            {
                                                _redisplay = true;
                                            }
                                            else
                                            {
                                                _redisplay = false;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        makeGrey = false;
                                    }

                                    oldMakeGrey = makeGrey;

                                    if (!timeCached)
                                    {
                                        // Elapsed.Milliseconds is only the 0–999 component of the
                                        // elapsed time, so this is zero for a stopwatch reset and
                                        // not yet running, and also at whole-second marks. When
                                        // zero, picYellow is shown and the stopwatch restarts.
                                        if (timeSinceLastRenderedFrame.Elapsed.Milliseconds == 0)
                                        {
                                            this.ChangeVisibility(this.picYellow, true);
                                            timeSinceLastRenderedFrame.Restart();
                                        }
                                    }
                                    if (timeCached == false || _redisplay == true)
                                    {
                                        // In Stop mode the source is first moved to the requested
                                        // time with "Reverse" before GetAtOrBefore reads the
                                        // frame.
                                        if (playbackMode == "Stop")
                                        {
                                            _bitmapVideoSource.GoTo(requestedTime, "Reverse");
                                        }
                                        BitmapData bitmap =
                                            _bitmapVideoSource.GetAtOrBefore(requestedTime) as BitmapData;
                                        // With no earlier frame available, a previous time is made
                                        // up: 10 ms before the requested time if that is earlier
                                        // than the frame, otherwise the frame time itself. For
                                        // example, requested .100 and frame .050 gives .090, which
                                        // is not < .050, so previous becomes .050.
                                        if (bitmap != null && bitmap.IsPreviousAvailable == false)
                                        {
                                            if (requestedTime - TimeSpan.FromMilliseconds(10) < bitmap.DateTime)
                                            {
                                                bitmap.PreviousDateTime = requestedTime - TimeSpan.FromMilliseconds(10);
                                            }
                                            else
                                            {
                                                bitmap.PreviousDateTime = bitmap.DateTime;
                                            }
                                        }

                                        if (bitmap != null)
                                        {
                                            // For the first frame ever shown, the grey flag is
                                            // decided from the fetched frame itself using the same
                                            // 2-second rule.
                                            if (_currentTimeInformation == null)
                                            {
                                                if (bitmap.NextDateTime > requestedTime.AddSeconds(2) &&
                                                    bitmap != null && bitmap.PreviousDateTime < requestedTime)
                                                {
                                                    makeGrey = true;
                                                }
                                                else
                                                {
                                                    makeGrey = false;
                                                }
                                                oldMakeGrey = makeGrey;
                                            }
                                            ShowBitmap(bitmap);
                                            bitmap.Dispose();
                                        }
                                        else if (_currentTimeInformation == null)
                                        {
                                            string message = String.Format(Resources.NoRecordingsAvailable, cameraService.ModelName);
                                            ShowText(Resources.DewarpNiceName, message);
                                        }
                                    }
                                }
                            }
                        }

                        // In Stop mode, right after leaving another mode or when
                        // amvActiveCalledWithoutStart is set, the frame at _currentShownTime is
                        // fetched again and rendered with _redisplay forced, so ShowBitmap does
                        // not drop it as a duplicate.
                        if (!_stopPlayback)
                        {
                            if (playbackMode == "Stop")
                            {
                                if (myPreviousPlaybackMode != "Stop" || amvActiveCalledWithoutStart)
                                {
                                    if (_bitmapVideoSource != null && VideoDewarpDefinition._currentShownTime != DateTime.MinValue)
                                    {
                                        BitmapData bm = _bitmapVideoSource.GetAtOrBefore(VideoDewarpDefinition._currentShownTime.ToUniversalTime()) as BitmapData;
                                        if (bm != null && bm.IsPreviousAvailable == false)
                                        {
                                            bm.PreviousDateTime = bm.DateTime.AddMilliseconds(0);
                                            bm.DateTime = bm.DateTime.AddMilliseconds(0);
                                            bm.NextDateTime = bm.NextDateTime.AddMilliseconds(0);
                                        }

                                        if (bm != null)
                                        {
                                            Log.Debug("Send extra frame! " + bm.DateTime.ToLocalTime().ToString("HH.mm.ss.fff") + "," +
                                                     string.Format(" Mode={0} ActiveCalled:{1}", playbackMode, amvActiveCalledWithoutStart));
                                            // The flag is cleared once the extra frame is sent, so
                                            // that trigger fires once.
                                            amvActiveCalledWithoutStart = false;
                                            _redisplay = true;
                                            ShowBitmap(bm);
                                            bm.Dispose();
                                        }
                                    }
                                }

                            }
                        }

                        Thread.Sleep(10);
                    }
                    catch (Exception e)
                    {
                        // This error path sleeps first and then parks the source for
                        // re-initialization, as the others do.
                        if (e is CommunicationMIPException)
                        {
                            string message = String.Format(Resources.ConnectionLost, cameraService.ModelName);
                            ShowText(Resources.DewarpNiceName, message);
                        }
                        else
                        {
                            string message = cameraService.ModelName + "\n" + e.Message;
                            ShowText(Resources.DewarpNiceName, message);
                        }
                        
                        Thread.Sleep(3000);

                        networkShown = true;

                        _bitmapVideoSourceNext = _bitmapVideoSource;
                        _bitmapVideoSource = null;
                    }
                }
            }
            catch (Exception e)
            {
                // An exception escaping the loop is tracked and passed to the platform exception
                // handler, and the thread then ends through finally.
                Tracker.Instance.TrackException(e, "Unhandled Exception at BitmapFetchThread");
                EnvironmentManager.Instance.ExceptionHandler("BitmapFetchThread", e);
            }
            finally
            {
                if (_bitmapVideoSource != null)
                {
                    _bitmapVideoSource.Close();
                    _bitmapVideoSource = null;
                }

                // _fetchThread is cleared under closeLock only if it still refers to this thread,
                // so a replacement thread already registered keeps its entry.
                lock (closeLock)
                {
                    if (_fetchThread == Thread.CurrentThread)
                    {
                        _fetchThread = null;
                    }
                }
            }

        }


        /// <summary>
        /// Calls from other threads are queued to the dispatcher without waiting. With a canvas of
        /// zero or negative size, only an error is logged. Otherwise a text bitmap is built and
        /// placed in the picture box.
        /// </summary>
        private void ShowText(String title, String text)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new ShowTextDelegate(ShowText), title, text);
                return;
            }
            if ((int)canvasMain.ActualWidth <= 0 || (int)canvasMain.ActualHeight <= 0)
            {
                Log.Error("Cannot show text message");
                return;
            }

            Bitmap operationalBitmap = CreateBitmapAndDrawText(title, text);
            UpdatePictureBoxImage(operationalBitmap);
        }
        /// <summary>
        /// Hides with Collapsed, which removes the host from layout, rather than Hidden. Calls from
        /// other threads are queued to the dispatcher.
        /// </summary>
        private void ChangeWFHVisibility(bool visible)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new ChangeWFHVisibilityDelegate(ChangeWFHVisibility), visible);
                return;
            }
            this.windowsFormsHost.Visibility = (visible ? Visibility.Visible : Visibility.Collapsed);
        }

        /// <summary>
        /// The change applies only when the control is attached to an HwndSource. Otherwise the
        /// request is dropped without notice.
        /// </summary>
        private void ChangeVisibility(System.Windows.Controls.Image theImage, bool visible)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new ChangeVisibilityDelegate(ChangeVisibility), theImage, visible);
                return;
            }
            if ((HwndSource)PresentationSource.FromVisual(this) != null)
            {
                theImage.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The bitmap matches the video window size. The Graphics object is disposed here, while
        /// the returned bitmap belongs to the caller.
        /// </summary>
        private Bitmap CreateBitmapAndDrawText(string title, string text)
        {
            Size videoWindowSize = GetVideoWindowDimensions();
            Bitmap textBitmap = new Bitmap(videoWindowSize.Width, videoWindowSize.Height);

            using (Graphics g = Graphics.FromImage(textBitmap))
            {
                DrawBackground(g);
                DrawText(title, text, textBitmap, g);
            }

            return textBitmap;
        }

        /// <summary>
        /// Font sizes depend on canvas width. At or below 260 WPF units converted to pixels, the
        /// title and body are both 8 pt (title bold). Otherwise the title is 24 pt and the body 12
        /// pt.
        /// </summary>
        private void DrawText(String title, String text, Bitmap textBitmap, Graphics g)
        {
            Font theFont;
            Font textFont;

            if (((int)canvasMain.ActualWidth) <= Converter.WpfUnitsToPixels(260, 260).Width)
            {
                theFont = CreateFont(8, System.Drawing.FontStyle.Bold);
                textFont = CreateFont(8, System.Drawing.FontStyle.Regular);
            }
            else
            {
                theFont = CreateFont(24, System.Drawing.FontStyle.Regular);
                textFont = CreateFont(12, System.Drawing.FontStyle.Regular);
            }

            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;
            Rectangle layoutRectangle = new Rectangle(new Point(0, 0), textBitmap.Size);
            Rectangle layoutRectangleShadow = layoutRectangle;
            layoutRectangleShadow.Offset(1, 1);

            // The title is drawn twice: first with DraraDex.Grey9 shifted one pixel right and
            // down, then with DraraDex.Grey4 on top at the true position.
            g.DrawString(title, theFont, new SolidBrush(DraraDex.Grey9), layoutRectangleShadow, sf);
            g.DrawString(title, theFont, new SolidBrush(DraraDex.Grey4), layoutRectangle, sf);

            if (!string.IsNullOrEmpty(text))
            {
                Rectangle bodyRectangle = layoutRectangle;
                int numOfLines = GetNumOfLines(title, layoutRectangle.Width, theFont);
                // Both texts are centred in the full bitmap, so the body is pushed down by the
                // wrapped title height plus half a body line. For example, 2 title lines of height
                // 43 and a body font of height 21 give 86 + 10 = 96 pixels.
                bodyRectangle.Offset(0, (numOfLines * theFont.Height) + textFont.Height / 2);

                g.DrawString(text, textFont, new SolidBrush(DraraDex.Grey4), bodyRectangle, sf);
            }
        }

        /// <summary>
        /// A snapshot from snapshotService becomes a half-brightness grey background. Without one,
        /// the window area is filled black.
        /// </summary>
        private void DrawBackground(Graphics g)
        {
            Bitmap bitmap = snapshotService.GetBitmap();

            if (bitmap != null)
            {
                DrawGrayScaleImage(g, bitmap, .5f);
            }
            else
            {
                Size videoWindowSize = GetVideoWindowDimensions();
                g.FillRectangle(Brushes.Black, 0, 0, videoWindowSize.Width, videoWindowSize.Height);
            }
        }

        /// <summary>
        /// Counts wrapped lines as the ceiling of total wrapped height over the height of one "W"
        /// line. Both heights are truncated to int first. For example, 100 / 45 = 2.22 gives 3
        /// lines. The 1×1 bitmap only supplies a Graphics object for measuring.
        /// </summary>
        private int GetNumOfLines(string text, int wrapWidth, Font font)
        {
            StringFormat sf = new StringFormat(StringFormatFlags.LineLimit);

            Bitmap bmp = new Bitmap(1, 1);
            using (var graphics = Graphics.FromImage(bmp))
            {
                var stringHeight = (int)graphics.MeasureString(text, font, wrapWidth, sf).Height;
                var lineHeight = (int)graphics.MeasureString("W", font, wrapWidth, sf).Height;
                return (int)Math.Ceiling((double)stringHeight / lineHeight);
            }
        }

        private Font CreateFont(float emSize, FontStyle style)
        {
            // Uses Segoe UI sized in points, with character set 0.
            return new Font("Segoe UI", emSize, style, GraphicsUnit.Point, ((byte)(0)));
        }

        private void DrawGrayScaleImage(Graphics g, Image image, float intensity)
        {
            // Rows weight the input R, G and B. Each output colour channel receives 0.3R + 0.59G +
            // 0.11B times the intensity, and alpha passes through unchanged. For example, white at
            // intensity 0.5 becomes mid grey.
            ColorMatrix colorMatrix = new ColorMatrix(new float[][]
            {
                /*xr*/ new float[] {0.3f*intensity, 0.3f*intensity, 0.3f*intensity, 0, 0},
                /*yg*/ new float[] {0.59f*intensity, 0.59f*intensity, 0.59f*intensity, 0, 0},
                /*zb*/ new float[] {0.11f*intensity, 0.11f*intensity, 0.11f*intensity, 0, 0},
                /*wa*/ new float[] {0, 0, 0, 1, 0},
                /*l*/ new float[] {0, 0, 0, 0, 1}
            });

            ImageAttributes attributes = new ImageAttributes();
            attributes.SetColorMatrix(colorMatrix);

            // The image is scaled to the clip height and centred horizontally. For example, a
            // 1920×1080 image in an 800×600 clip is 1067 wide at x = -133, so both sides are
            // cropped. A narrower image leaves black bars from the fill.
            double originalImageAspectRatio = (double)image.Width / image.Height;
            int imageWidth = (int)Math.Round(g.VisibleClipBounds.Height * originalImageAspectRatio);
            int imageHeight = (int)g.VisibleClipBounds.Height;
            int imageX = (int)((g.VisibleClipBounds.Width - imageWidth) / 2);
            Rectangle rect = new Rectangle(imageX, 0, imageWidth, imageHeight);

            g.FillRectangle(new SolidBrush(Color.Black), g.VisibleClipBounds);
            g.DrawImage(image, rect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
        }

        /// <summary>
        /// Both null guards record an error with the tracker and return without rendering.
        /// </summary>
        private void ShowBitmap(BitmapData bitmapData)
        {
            if (bitmapData == null)
            {
                Tracker.Instance.TrackError("bitmapData == null");
                return;
            }

            if (_viewItemManager == null)
            {
                Tracker.Instance.TrackError("_viewItemManager == null");
                return;
            }

            // Unless _redisplay forces it, a frame whose time lies strictly inside the current
            // previous/next window counts as a duplicate. The stored information is re-sent while
            // selected, and the method returns without rendering and without setting
            // _requestInProgress.
            if (_redisplay == false && _currentTimeInformation != null)
            {
                if (_currentTimeInformation.PreviousTime < bitmapData.DateTime
                    && _currentTimeInformation.NextTime > bitmapData.DateTime)
                {
                    Log.Debug("----> Duplicate bitmap at " + bitmapData.DateTime);
                    if (Selected)
                    {
                        EnvironmentManager.Instance.SendMessage(
                            new VideoOS.Platform.Messaging.Message(MessageId.SmartClient.PlaybackDeviceInformation,
                                _currentTimeInformation), null, _viewItemManager.FQID);
                    }

                    return;
                }
            }

            // The new frame becomes the current time window, and its time becomes the next time
            // the fetch loop compares against _currentShownTime.
            _nextToFetchTime = bitmapData.DateTime;
            _currentTimeInformation = new PlaybackTimeInformationData()
            {
                Item = _selectedItem.FQID,
                CurrentTime = bitmapData.DateTime,
                NextTime = bitmapData.NextDateTime,
                PreviousTime = bitmapData.PreviousDateTime
            };
            if (Selected)
            {
                EnvironmentManager.Instance.SendMessage(
                    new VideoOS.Platform.Messaging.Message(MessageId.SmartClient.PlaybackDeviceInformation,
                        _currentTimeInformation), null, _viewItemManager.FQID);
            }

            // The flag is set before rendering starts. While it is set, the fetch loop issues no
            // command or time-based fetch.
            _requestInProgress = true;
            RenderPlaybackFrame(bitmapData);
        }

        /// <summary>
        /// Runs on the thread pool. Processing stops early if nothing changed, if no transform
        /// position can be obtained, or if the restart under lock fails. The new parameters are
        /// stored and calibration is considered only after a successful restart. A custom transform
        /// applies for stitching cameras or a non-empty CustomTransform.
        /// </summary>
        private Task UpdateRendering(int theInputWidth, int theInputHeight, int theOutputWidth, int theOutputHeight, long theAvgTimePerFrame)
        {
            return Task.Run(() =>
            {
                if (!HasRenderingParamsChanged(theInputWidth, theInputHeight, theOutputWidth, theOutputHeight, theAvgTimePerFrame))
                {
                    return;
                }

                bool usesCustomTransform = cameraService.IsStitching() || !string.IsNullOrEmpty(_viewItemManager?.CustomTransform);
                bool wasRunning = isAMVRunning;

                (double pitch, double roll) = ResolveRollPitch(usesCustomTransform);
                string position = CapturePositionAndFrame(wasRunning);
                if (position == null)
                {
                    Log.Debug("Could not get stable transform position, skipping rendering update.");
                    return;
                }

                bool shouldLimitFps = CalculateFrameRate();

                if (!RestartTransformUnderLock(theInputWidth, theInputHeight, theOutputWidth, theOutputHeight, position, pitch, roll, wasRunning, shouldLimitFps))
                {
                    Log.Debug("Transform restart did not complete, rendering state left unchanged.");
                    return;
                }

                UpdateRenderingState(theInputWidth, theInputHeight, theOutputWidth, theOutputHeight, theAvgTimePerFrame);
                TryOpenCalibrationIfNeeded(usesCustomTransform);
            });
        }

        /// <summary>
        /// Returns true when the transform is not running, any of the five size or frame-time
        /// values differs, a restart is flagged, or the camera mount differs from the stored one.
        /// </summary>
        private bool HasRenderingParamsChanged(int theInputWidth, int theInputHeight, int theOutputWidth, int theOutputHeight, long theAvgTimePerFrame)
        {
            return !(isAMVRunning &&
                     myPreviousInputWidth == theInputWidth &&
                     myPreviousInputHeight == theInputHeight &&
                     myPreviousOutputHeight == theOutputHeight &&
                     theOutputWidth == myPreviousOutputWidth &&
                     theAvgTimePerFrame == myAvgTimePerFrame &&
                     !isAMVRestartRequired &&
                     previousCameraMount.Equals(_viewItemManager?.CameraMount));
        }

        /// <summary>
        /// Returns (0, 0) without a custom transform. Saved settings keyed by the camera's object
        /// id take priority, with X as pitch and Y as roll. When the view item has no RollPitch
        /// string yet, it is seeded as "roll;pitch" on the dispatcher without waiting.
        /// </summary>
        private (double pitch, double roll) ResolveRollPitch(bool usesCustomTransform)
        {
            double pitch = 0;
            double roll = 0;
            if (!usesCustomTransform)
            {
                return (pitch, roll);
            }

            FollowServerSettings theSettings = followServerSettingsService.Load();
            Guid dewarpGuid = _viewItemManager.SelectedCamera.FQID.ObjectId;
            if (theSettings.CustomTransformRollPitch.ContainsKey(dewarpGuid))
            {
                pitch = theSettings.CustomTransformRollPitch[dewarpGuid].X;
                roll = theSettings.CustomTransformRollPitch[dewarpGuid].Y;

                if (_viewItemManager.RollPitch.Length < 1)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Initial setting of rollpitch
                        _viewItemManager.RollPitch = roll + ";" + pitch;
                    }));
                }
            }
            else if (_viewItemManager.RollPitch.Length > 1)
            {
                // The stored string is read back in the same "roll;pitch" order it was written.
                string[] localrollpitch = _viewItemManager.RollPitch.Split(';');
                roll = Converter.StringToDouble(localrollpitch[0]);
                pitch = Converter.StringToDouble(localrollpitch[1]);
            }
            else
            {
                // With neither saved settings nor a stored string of more than one character,
                // initial calibration is flagged and zeros are returned.
                customTransformInitialCalibration = true;
            }

            return (pitch, roll);
        }

        private string CapturePositionAndFrame(bool wasRunning)
        {
            // While running, the position is read under the locks, and a copy of the current image
            // is put in the picture box. A null position, when the locks or the transform are
            // unavailable, makes UpdateRendering skip the update.
            if (wasRunning)
            {
                string capturedPosition;
                TryGetStableTransformPosition(out capturedPosition);
                Bitmap curImage = GetCurrentImage(true);
                if (curImage != null)
                {
                    UpdatePictureBoxImage(new Bitmap(curImage));
                }

                return capturedPosition;
            }

            // When not running, the stored dewarp position is used with the homePosition text
            // removed.
            return dewarpPosition.Replace(homePosition, "");
        }

        private bool CalculateFrameRate()
        {
            myFrameRate = cameraService.Framerate;
            if (myFrameRate > 0)
            {
                Log.Info("Framerate:{0}", myFrameRate);
                // Time per frame is in 100-ns ticks: 10,000,000 / fps. For example, 25 fps gives
                // 400000.
                myAvgTimePerFrame = (long)(10000000.0 / myFrameRate);
                // True only for rates that divide 25 but not 30. For example, 25 gives true (30 %
                // 25 = 5). 5 and 1 give false, since both divide 30.
                return (25 % myFrameRate == 0) && !(30 % myFrameRate == 0);
            }

            return false;
        }

        /// <summary>
        /// Waits at most PreventDeadlockTimeout for each lock and returns false if either is
        /// unavailable. A non-empty position is also kept in lastKnownTransformPosition. An empty
        /// result returns false but is still left in position.
        /// </summary>
        private bool TryGetStableTransformPosition(out string position)
        {
            position = null;

            if (transform == null)
            {
                return false;
            }

            // Take transformRestartLock before transformLock, the same order as the transform restart, to avoid deadlocks.
            if (!Monitor.TryEnter(transformRestartLock, PreventDeadlockTimeout))
            {
                Log.Debug("Could not acquire transformRestartLock in TryGetStableTransformPosition");
                return false;
            }

            try
            {
                if (!Monitor.TryEnter(transformLock, PreventDeadlockTimeout))
                {
                    Log.Debug("Could not acquire transformLock in TryGetStableTransformPosition");
                    return false;
                }

                try
                {
                    position = transform.GetPosition();
                    if (!string.IsNullOrEmpty(position))
                    {
                        lastKnownTransformPosition = position;
                        return true;
                    }

                    return false;
                }
                catch (Exception ex)
                {
                    Tracker.Instance.TrackException(ex, "Failed to get stable transform position");
                    return false;
                }
                finally
                {
                    Monitor.Exit(transformLock);
                }
            }
            finally
            {
                Monitor.Exit(transformRestartLock);
            }
        }
        private void RequestTransformPositionRefresh()
        {
            // Requests collapse into a single flag value of 1, so several requests before the next
            // refresh cause one refresh.
            Interlocked.Exchange(ref transformPositionRefreshRequested, 1);
        }
        private void RefreshTransformPositionIfRequested()
        {
            // The atomic swap both tests and clears the flag, so each request is consumed by
            // exactly one refresh.
            if (Interlocked.Exchange(ref transformPositionRefreshRequested, 0) == 0)
            {
                return;
            }

            try
            {
                Log.Debug("Commanding GetPosition in callbackLoop");
                // This refresh takes no locks. A failure is only logged, and the cached position
                // stays unchanged.
                string position = transform?.GetPosition();
                if (!string.IsNullOrEmpty(position))
                {
                    lastKnownTransformPosition = position;
                }
            }
            catch (Exception ex)
            {
                Log.Debug("Could not refresh transform position: " + ex.Message);
            }
        }
        /// <summary>
        /// Uses the same lock order and timeouts as the position read. Pitch and roll stay 0
        /// whenever false is returned.
        /// </summary>
        private bool TryGetStablePitchRoll(out float pitch, out float roll)
        {
            pitch = 0;
            roll = 0;

            if (transform == null)
            {
                return false;
            }

            // Use the same lock ordering as the transform restart to avoid deadlocks
            if (!Monitor.TryEnter(transformRestartLock, PreventDeadlockTimeout))
            {
                Log.Debug("Could not acquire transformRestartLock in TryGetStablePitchRoll");
                return false;
            }

            try
            {
                if (!Monitor.TryEnter(transformLock, PreventDeadlockTimeout))
                {
                    Log.Debug("Could not acquire transformLock in TryGetStablePitchRoll");
                    return false;
                }

                try
                {
                    // The transform is checked again after the locks are taken, because it may
                    // have been cleared while this thread was waiting.
                    if (transform == null)
                    {
                        return false;
                    }

                    transform.GetPitchRoll(ref pitch, ref roll);
                    return true;
                }
                catch (Exception ex)
                {
                    Tracker.Instance.TrackException(ex, "Failed to get stable pitch and roll");
                    return false;
                }
                finally
                {
                    Monitor.Exit(transformLock);
                }
            }
            finally
            {
                Monitor.Exit(transformRestartLock);
            }
        }

        /// <summary>
        /// The key press is dropped, with a log entry, when either lock cannot be taken. The inner
        /// wait uses RenderLockWaitMs instead of PreventDeadlockTimeout.
        /// </summary>
        private void TrySetTransformKeyDown(int key)
        {
            if (transform == null)
            {
                return;
            }

            if (!Monitor.TryEnter(transformRestartLock, PreventDeadlockTimeout))
            {
                Log.Debug("Could not acquire transformRestartLock in TrySetTransformKeyDown");
                return;
            }

            try
            {
                if (!Monitor.TryEnter(transformLock, RenderLockWaitMs))
                {
                    Log.Debug("Could not acquire transformLock in TrySetTransformKeyDown");
                    return;
                }

                try
                {
                    // The transform is read once into a local variable and re-checked under the
                    // lock before the key is sent.
                    Transform localTransform = transform;
                    if (localTransform == null)
                    {
                        return;
                    }

                    localTransform.SetKeyDown(key);
                }
                finally
                {
                    Monitor.Exit(transformLock);
                }
            }
            finally
            {
                Monitor.Exit(transformRestartLock);
            }
        }
    }
}
