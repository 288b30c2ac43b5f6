using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI.Util;
using GarlaLio.Client;
using PelreTro.Utility;
using CustomTransform.TransformTable;
using Newtonsoft.Json;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Login;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.SDK.Proxy.RecorderServices;
using Keys = System.Windows.Forms.Keys;
using Log = Telvonex.LoggerRegistryConfig.Log;
using Response = Telvonex.OptimizerCommon.DriverCommands.Response;

namespace PelreTro.Client
{
    /// <summary>
    /// Interaction logic for ZalmeLixViewItemWpfUserControl.xaml
    /// </summary>
    internal partial class ZalmeLixViewItemWpfUserControl : ViewItemWpfUserControl, ISendDriverCommands, System.Windows.Markup.IComponentConnector
    {
        #region Private fields

        private static Regex quadSettings = new Regex(@"QuadSettings:(-*\d*\.*\d*);(-*\d*\.*\d*);-*\d*\.*\d*;-*\d*\.*\d*;(-*\d*\.*\d*);(-*\d*\.*\d*);-*\d*\.*\d*;-*\d*\.*\d*;(-*\d*\.*\d*);(-*\d*\.*\d*);-*\d*\.*\d*;-*\d*\.*\d*;(-*\d*\.*\d*);(-*\d*\.*\d*);-*\d*\.*\d*;-*\d*\.*\d*;");
        private static bool useInitSnapshot = true;
        private static bool showOutputFramerate = false;
        private int _loadedTransformCount;
        #endregion Private fields

        #region Private methods
        public void HandleResponse(Response response)
        {
            if (response.IsError)
            {
                var errorMessage = "";

                Log.Error("Response failed: {0}", response.Message);
                if (response.Status == ResponseStatus.PlatformTooOld)
                {
                    errorMessage = Properties.Resources.P3807RequiresDriverCommands;
                }
                else
                {
                    switch ((RequestType)response.UserData)
                    {
                        case RequestType.IsSupported:
                        case RequestType.IsSupportedVersion:
                            Log.Error("Error when requesting api version from {0}: {1}", _viewItemManager.SelectedCamera.Name, response.Message);
                            errorMessage = string.Format(Properties.Resources.ClientSideDewarpingInitFailed, response.Message);
                            break;
                    }
                }
                ShowErrorDialog(errorMessage);
                return;
            }

            Log.Debug("Response: {0} (User data: {1})", response.Message, response.UserData);
            switch ((RequestType)response.UserData)
            {
                case RequestType.IsSupported:
                    var isDeviceDewarpingSupported =
                        Regex.IsMatch(response.Message, $"{identificationProperty}=yes");
                    if (isDeviceDewarpingSupported)
                        IsSupportedVersion(new Version(1, 0));
                    else
                        InitDewarp();
                    break;

                
                case RequestType.IsSupportedVersion:
                    var supportedVersions = JsonConvert.DeserializeObject<GetSupportedVersionsResponse>(response.Message);
                    var desiredVersion = new Version(1, 0);
                    if (supportedVersions.Data.ApiVersions.Any(v => v == desiredVersion))
                        ListTables();
                    else
                    {
                        Log.Error("Api version doesn't match!");
                        ListTables();
                        return;
                    }
                    break;

                case RequestType.ListTables:
                    var tableIndex = 0;
                    var transformList = JsonConvert.DeserializeObject<ListTableResponse>(response.Message);

                    var tableDescriptionList = transformList.Data.TableDescriptionList;
                    if (tableDescriptionList.Count() == 0 || tableIndex >= tableDescriptionList.Count())
                    {
                        Log.Info("No transform data available for the current table index:" + tableIndex);
                        InitCustomTransform(false);
                        break;
                    }

                    _transforms.ExpectedTransformCount = tableDescriptionList.Count();
                    _loadedTransformCount = 0;
                    foreach (TableDescription prop in tableDescriptionList)
                    {
                        Log.Info($"Loading transform table: {prop.Description} (id: {prop.Id})");
                        _transforms.Add(prop.Id, new Tuple<string, string>(prop.Description, prop.Description));
                        GetTable(prop);
                    }
                    break;

                case RequestType.GetTable:
                    var getTableResponse = JsonConvert.DeserializeObject<GetTableResponse>(response.Message);

                    if (getTableResponse.Data == null)
                    {
                        Tracker.Instance.TrackEvent("Transform table contained no data!");
                        InitCustomTransform(false);
                        break;
                    }

                    var dataBase64 = getTableResponse.Data.TableDataBase64;
                    var vectors = _transforms[getTableResponse.Data.Id];
                    _transforms[getTableResponse.Data.Id] = new Tuple<string, string>(dataBase64,vectors.Item2);
                    if (++_loadedTransformCount == _transforms.ExpectedTransformCount)
                    {
                        SaveCustomTransform();
                        InitCustomTransform(true);
                    }
                    break;
            }
        }

        private delegate void SetHeaderSizeDelegate();
        private delegate void ChangeVisibilityDelegate(System.Windows.Controls.Image theImage, bool visible);
        private delegate void ChangeWFHVisibilityDelegate(bool visible);
        private delegate void ShowTextDelegate(string title, string text);
        private delegate void UpdateLabelNameDelegate(string str);
        private delegate void UpdatePictureBoxImageDelegate(Bitmap image);

        private enum MyPlayCommand
        {
            None = 0,
            Start = 1,
            End = 2,
            NextSequence = 3,
            PrevSequence = 4,
            NextFrame = 5,
            PrevFrame = 6
        }

        private void DeferredInit()
        {
            if (closed)
            {
                Log.Debug("Skipping deferred init, the view item is closing.");
                return;
            }

            SetupTextOverlay();

            timer.Interval = TimerInterval;
            timer.Tick += timer_Tick;
            timer.Start();
            SetUpApplicationEventListeners();
            InitiateJoystick();
        }

        private void ShowSelectMountDialogForced()
        {
            ShowSelectMountDialog(true);
        }

        private void OnStartManualRecordCompleted(Task<ManualRecordingResult> task)
        {
            var result = task.Status == TaskStatus.RanToCompletion ? task.Result : null;
            if (result == null || result.ResultCode != 0)
            {
                var errorMessage = string.IsNullOrEmpty(result?.Message) ? Properties.Resources.StartRecFailed : result.Message;
                ShowErrorDialog(errorMessage);
                SetRecordingButtonState(false);
            }
            TrackerHelper.TrackTaskResult(Tracker.Instance, task, "Start manual record", null);
        }

        private void canvasMain_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (playbackMode == "Stop")
            {
                _nextToFetchTime = VideoDewarpDefinition._currentShownTime;
                _redisplay = true;
            }

            if (resolutionService != null)
            {
                if (resolutionService.OutPutResolutionDynamic.Width > 0)
                {
                    resolutionService.ViewResolution = GetVideoWindowDimensions();
                    UpdateLiveResolution();
                }
            }
            myTimeSinceLastResize.Restart();
        }

        public System.Drawing.Size GetVideoWindowDimensions()
        {
            return Converter.WpfUnitsToPixels(canvasMain.ActualWidth, canvasMain.ActualHeight);
        }

        private void RenderSurfacePictureBoxClick(object sender, EventArgs e)
        {
            picMotionDetected.Visibility = Visibility.Collapsed;
            activeWindow = currentWindow;
            FireClickEvent();
        }
        private void DewarpWpfUserControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (VideoDewarpDefinition.isAdmin || VideoDewarpDefinition.AllowOperatorControl)
            {
                var key = (Keys)KeyInterop.VirtualKeyFromKey(e.Key);
                switch (key)
                {
                    case Keys.W:
                    case Keys.A:
                    case Keys.S:
                    case Keys.D:
                    case Keys.Add:
                    case Keys.Subtract:
                    case Keys.Left:
                    case Keys.Right:
                    case Keys.Up:
                    case Keys.Down:
                        TrySetTransformKeyDown((int)key);
                        break;
                }

                if (((Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) && (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))))
                {
                    if (key == Keys.P)//Intentional CTRL+SHIFT+P to change to per-frame.
                    {
                        useInitSnapshot = !useInitSnapshot;
                        return;
                    }

                    if (key == Keys.I)
                    {
                        showOutputFramerate = !showOutputFramerate;
                        return;
                    }

                    if(key == Keys.T)
                    {
                        alwaysShowToolbarArea = !alwaysShowToolbarArea;
                    }

                    if(key == Keys.L)
                    {
                        showToolbarExpansion = !showToolbarExpansion;
                    }
                }
            }
        }
        private void gridMain_MouseDown(object sender, MouseButtonEventArgs e)
        {
            picMotionDetected.Visibility = Visibility.Collapsed;
            activeWindow = currentWindow;
            renderSurfacePictureBox.Focus();
            FireClickEvent();
        }

        private void labelName_MouseDown(object sender, MouseButtonEventArgs e)
        {
            picMotionDetected.Visibility = Visibility.Collapsed;
            activeWindow = currentWindow;

            renderSurfacePictureBox.Focus();
            FireClickEvent();
        }

        private void gridMain_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!smallHeader && gridMain.ActualHeight < 350)//arbitrary height
            {
                SetHeaderSize();
            }
            else if (smallHeader && gridMain.ActualHeight >= 350)//arbitrary height
            {
                SetHeaderSize();
            }
        }

        private void SetHeaderSize()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new SetHeaderSizeDelegate(SetHeaderSize));
            }
            else
            {
                if (gridMain.ActualHeight < 350)
                {
                    smallHeader = true;
                    gridMain.RowDefinitions[0].Height = new GridLength(isExportSelectionVisible ? exportButtonBottom : 13);
                    labelName.FontSize = 10;
                }
                else if (gridMain.ActualHeight >= 350)
                {
                    smallHeader = false;
                    gridMain.RowDefinitions[0].Height = new GridLength(isExportSelectionVisible ? exportButtonBottom : 22);
                    labelName.FontSize = 16;
                }
            }
        }

        #endregion Private methods

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/PelreTro;component/client/zalmelixviewitemusercontrol.x" +
                    "aml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    this.DewarpWpfUserControl = ((ZalmeLixViewItemWpfUserControl)(target));
                    this.DewarpWpfUserControl.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(this.DewarpWpfUserControl_PreviewKeyDown);
                    return;
                case 2:
                    this.gridMain = ((System.Windows.Controls.Grid)(target));
                    this.gridMain.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.gridMain_MouseDown);
                    this.gridMain.SizeChanged += new System.Windows.SizeChangedEventHandler(this.gridMain_SizeChanged);
                    return;
                case 3:
                    this.windowsFormsHost = ((System.Windows.Forms.Integration.WindowsFormsHost)(target));
                    return;
                case 4:
                    this.picLive = ((System.Windows.Controls.Image)(target));
                    return;
                case 5:
                    this.picMotionDetected = ((System.Windows.Controls.Image)(target));
                    return;
                case 6:
                    this.picRec = ((System.Windows.Controls.Image)(target));
                    return;
                case 7:
                    this.picGrey = ((System.Windows.Controls.Image)(target));
                    return;
                case 8:
                    this.picYellow = ((System.Windows.Controls.Image)(target));
                    return;
                case 9:
                    this.picCameraDisconnected = ((System.Windows.Controls.Image)(target));
                    return;
                case 10:
                    this.canvasMain = ((System.Windows.Controls.Canvas)(target));
                    this.canvasMain.SizeChanged += new System.Windows.SizeChangedEventHandler(this.canvasMain_SizeChanged);
                    return;
                case 11:
                    this.imageMain = ((System.Windows.Controls.Image)(target));
                    return;
                case 12:
                    this.labelName = ((System.Windows.Controls.TextBlock)(target));
                    return;
                default:
                    this._contentLoaded = true;
                    return;
            }
        }
    }
}
