/*
 * Holds the context-menu, view-mode, horizon-calibration and shutdown logic of a dewarping video
 * view item that hosts a WinForms render surface inside WPF. CreatePopUpMenu builds the menu from
 * admin or operator rights, the transform count, stitching and a role feature. ShowConfigMenu then
 * enables entries and shows the menu near the control's bottom-right corner. Menu clicks write the
 * chosen mount, view type, home position or wide mode into _viewItemManager and pass it on to
 * transform. Horizon calibration opens a floating form whose save event feeds back into the
 * calibration click handler, which stores roll and pitch for each camera on exit. Close runs its
 * teardown once, guarded by closeLock, which it shares with the thread starters; it joins the
 * threads and disposes transform off the UI thread, then disposes the host back on the dispatcher.
 */
using System;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.OptimizerCommon.Joystick;
using Telvonex.OptimizerCommon.RoleSettings;
using Telvonex.OptimizerCommon.UI.Util;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using PelreTro.Client.Forms;
using PelreTro.Option;
using PelreTro.Properties;
using PelreTro.Utility;

namespace PelreTro.Client
{
    internal partial class ZalmeLixViewItemWpfUserControl : ViewItemWpfUserControl, ISendDriverCommands
    {
        /// <summary>
        /// Shows select mount dialog.
        /// </summary>
        /// <param name="newCamera">Dialog shown because of new camera -> current position not set.</param>
        private void ShowSelectMountDialog(bool newCamera)
        {
            // mountTypeForm is a dialog that lets users select camera mount type manually, if the camera data file can not be found from AG
            if (_viewItemManager == null || mountTypeForm == null)
            {
                // The error text names _viewItemManager when that is null, otherwise the form; the
                // method returns without showing anything.
                Tracker.Instance.TrackError(_viewItemManager == null ? "_viewItemManager" : "aform was null!");
                return;
            }

            try
            {
                // A manual start position makes the form use the Location assigned below instead
                // of choosing its own place.
                mountTypeForm.StartPosition = FormStartPosition.Manual;
                // PointToScreen gives the control's top-left corner in screen pixels, but
                // ActualWidth and ActualHeight are WPF device-independent units, so the size is
                // converted to pixels before the two are combined.
                var screenPosition = PointToScreen(new System.Windows.Point(0, 0));
                var size = Converter.WpfUnitsToPixels(ActualWidth, ActualHeight);
                // Centers the dialog over the control: left edge = control left + half the control
                // width − half the form width. For a control at x 100 that is 800 px wide and a
                // form 300 px wide, this gives 100 + 400 − 150 = 350.
                double x = screenPosition.X + size.Width / 2.0 - mountTypeForm.Width / 2.0;
                double y = screenPosition.Y + size.Height / 2.0 - mountTypeForm.Height / 2.0;
                mountTypeForm.Location = new System.Drawing.Point((int)x, (int)y);

                // A new camera has no stored mount yet, so the dialog is preselected with Ceiling;
                // otherwise it shows the mount string already stored on the manager.
                if (newCamera)
                {
                    mountTypeForm.SetValue(Data.CameraMountDescription.AsString(Data.DeviceMount.Ceiling));
                }
                else
                {
                    mountTypeForm.SetValue(_viewItemManager.CameraMount);
                }

                // ShowDialog blocks until the user closes the dialog, and only an OK result
                // changes any state.
                mountTypeForm.ShowDialog();

                if (mountTypeForm.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    // The previous mount is captured before it is overwritten, so that a real
                    // change can be detected further down.
                    string oldValue = _viewItemManager.CameraMount;

                    _viewItemManager.CameraMount = mountTypeForm?.MountType;
                    transform?.SetCameraMount(_viewItemManager?.CameraMount);

                    // A wall mount combined with Quad view falls back to Normal view;
                    // ShowConfigMenu likewise removes Quad from the menu for wall mounts.
                    if (_viewItemManager.CameraMount.Equals(Data.CameraMountDescription.AsString(Data.DeviceMount.Wall)) &&
                        _viewItemManager.CameraView != null &&
                        _viewItemManager.CameraView.Equals(Data.ViewTypeDescription.AsString(Data.ViewType.Quad)))
                    {
                        Set_MenuViewType_Normal();
                    }

                    // The dewarp position is reset only when the mount actually changed; picking
                    // the same mount again keeps the current view.
                    if (oldValue != mountTypeForm?.MountType)
                    {
                        transform?.SetDewarpPosition("reset");
                    }
                }
            }
            catch (NullReferenceException ex)
            {
                // Only NullReferenceException is caught; the message names the first null among
                // the manager and the form, or "Something" when neither is null.
                var obj = this._viewItemManager == null ? "_viewItemManager" : (mountTypeForm == null) ? "aform" : "Something";
                Tracker.Instance.TrackError(obj + " was null! Error:" + ex.Message);
            }
        }
        /// <summary>
        /// Populates the drop down list that handles dewarp display context
        /// </summary>
        private void CreatePopUpMenu()
        {
            // The menu is emptied on each call before the shared item instances are added again,
            // so the top-level list holds only what the chosen branch adds.
            _myMenu.Items.Clear();
            _myMenu.ShowCheckMargin = false;
            _myMenu.ShowImageMargin = false;

            // Disable context menu if we are not admins and if operator control is disabled
            if (!VideoDewarpDefinition.isAdmin & !VideoDewarpDefinition.AllowOperatorControl)
            {
                // With neither admin rights nor operator control, the menu holds only the disabled
                // placeholder item.
                MenuSettingsDisabled.Enabled = false;
                _myMenu.Items.Add(MenuSettingsDisabled);
            }
            //Option for A-Series Cameras
            else if (_transforms.Count == 0 && !cameraService.IsStitching())
            {
                // This branch covers a camera with no transforms that is not stitching; the Quad
                // entry's click handler is attached here.
                MenuViewType_Quad.Click += MenuViewType_Quad_Click;
                // The DewarpingEditHomePosition role feature decides whether the Set and Clear
                // home items come before the view-type submenu; both layouts keep the go-to-home,
                // reset and edit entries.
                if (((IRolePermissionService)new RolePermissionService()).IsFeatureEnabled(Features.DewarpingEditHomePosition))
                    _myMenu.Items.AddRange(new ToolStripItem[] { MenuSetHomePosition, MenuClearHomePosition, new ToolStripSeparator(), MenuViewType, new ToolStripSeparator(), MenuGotoHomePosition, new ToolStripSeparator(), MenuViewType_ResetView, MenuViewType_EditView });
                else
                    _myMenu.Items.AddRange(new ToolStripItem[] { MenuViewType, new ToolStripSeparator(), MenuGotoHomePosition, new ToolStripSeparator(), MenuViewType_ResetView, MenuViewType_EditView });
            }
            // Option for F-Series Cameras
            else if (isFasettConfigEnabled)
            {
                // In the Fasett branch a leading "None" item is followed by one checkable item per
                // entry of _transforms, all inside MenuViewTypeFasett.
                var nonetoolStripMenuitem = CreateMenuItem("None", null, _viewItemManager.SelectedTransform == "None", null);
                MenuViewTypeFasett.DropDownItems.Clear();
                MenuViewTypeFasett.DropDownItems.Add(nonetoolStripMenuitem);
                foreach (var item in _transforms)
                {
                    // An item is checked when its key matches SelectedTransform, and also whenever
                    // SelectedTransform is the empty string.
                    var toolStripMenuitem = CreateMenuItem(item.Key, item.Value.Item2, _viewItemManager.SelectedTransform == item.Key | _viewItemManager.SelectedTransform == "", item);
                    MenuViewTypeFasett.DropDownItems.Add(toolStripMenuitem);
                }
                _myMenu.Items.AddRange(new ToolStripItem[] { MenuViewTypeFasett });
            }
            else if (((IRolePermissionService)new RolePermissionService()).IsFeatureEnabled(Features.DewarpingEditHomePosition))
            {
                // The view-type submenu is cleared and given only the wide-mode toggle here;
                // ShowConfigMenu adds further view entries only for cameras that are neither
                // Fasett nor stitching.
                MenuViewType.DropDownItems.Clear();
                MenuViewType.DropDownItems.Add(MenuViewTypeFasettWide);
                _myMenu.Items.AddRange(new ToolStripItem[] { MenuSetHomePosition, MenuClearHomePosition, new ToolStripSeparator(), MenuViewType, new ToolStripSeparator(), MenuViewTypeFasettCalibration, new ToolStripSeparator(), MenuGotoHomePosition });
            }
            else
            {
                // Without the feature, only calibration and go-to-home remain in the menu.
                _myMenu.Items.AddRange(new ToolStripItem[] { MenuViewTypeFasettCalibration, new ToolStripSeparator(), MenuGotoHomePosition });
            }
            // The themed renderer and the left drop direction apply to whichever branch built the
            // items, including the disabled one.
            _myMenu.Renderer = ThemeToolStripRenderer.Create();
            _myMenu.DefaultDropDownDirection = ToolStripDropDownDirection.Left;
        }

        private ToolStripMenuItem CreateMenuItem(string text, string toolTipText, bool isChecked, object tag)
        {
            // Tag carries the transform key/value pair, or null for the "None" item, and every
            // item built here routes its clicks to MenuItem_Click.
            var menuItem = new ToolStripMenuItem
            {
                Text = text,
                DropDownDirection = ToolStripDropDownDirection.Left,
                Checked = isChecked,
                Tag = tag
            };

            // A null or empty tooltip leaves ToolTipText at its default.
            if (!String.IsNullOrEmpty(toolTipText))
            {
                menuItem.ToolTipText = toolTipText;
            }

            menuItem.Click += MenuItem_Click;

            return menuItem;
        }

        private void ShowConfigMenu()
        {
            Tracker.Instance.TrackEvent("Show Config Clicked");

            // Entries are enabled and filled only for admins, for operator control or for
            // stitching cameras; otherwise the menu is shown as it was last built.
            if (VideoDewarpDefinition.isAdmin || VideoDewarpDefinition.AllowOperatorControl || cameraService.IsStitching())
            {
                // Let users select between normal and 360 view
                if (_viewItemManager?.CameraView != null)
                {
                    // Home-position entries are usable only online and in Normal view (or when
                    // stitching), and never while the horizon overlay is visible; Clear and Go-to
                    // also need a home position to be set.
                    if (!EnvironmentManager.Instance.SmartClientInOfflineMode && (_viewItemManager.CameraView.Equals(Data.ViewTypeDescription.AsString(Data.ViewType.Normal)) || cameraService.IsStitching()))
                    {
                        MenuSetHomePosition.Enabled = !horizon.Visible;
                        MenuClearHomePosition.Enabled = isHomePositionSet & !horizon.Visible;
                        MenuGotoHomePosition.Enabled = isHomePositionSet & !horizon.Visible;
                    }
                    else
                    {
                        MenuGotoHomePosition.Enabled = false;
                        MenuSetHomePosition.Enabled = false;
                        MenuClearHomePosition.Enabled = false;
                    }

                    // For cameras that are neither Fasett nor stitching, the view-type submenu is
                    // filled here; Quad is added for non-wall mounts and removed for wall mounts,
                    // matching the fallback in ShowSelectMountDialog.
                    if (!cameraService.IsFasettCamera() && !cameraService.IsStitching()) // quad view is not supported with F-Series. 
                    {
                        if (!_viewItemManager.CameraMount.Equals(Data.CameraMountDescription.AsString(Data.DeviceMount.Wall)))
                        {
                            MenuViewType?.DropDownItems?.Add(MenuViewType_Quad);
                        }
                        else
                        {
                            MenuViewType?.DropDownItems?.Remove(MenuViewType_Quad);
                        }

                        // Normal, Normal overview and Panorama are added after the Quad decision
                        // each time the menu opens.
                        MenuViewType?.DropDownItems?.AddRange(new ToolStripItem[]
                        {
                            MenuViewType_Normal,
                            MenuViewType_NormalOverview,
                            MenuViewType_Panorama
                        });
                    }

                    // Passing true refreshes only the check marks and field of view; the Edit item
                    // text and the transform's edit state stay as they are.
                    SetCheckMenuViewType(true);
                }
            }

            // PresentationSource is null when the control is not connected to a presentation
            // source, and PointToScreen would then throw, so the menu is not shown in that case.
            if (System.Windows.PresentationSource.FromVisual(this) != null)
            {
                // The menu's bottom-right corner is anchored at the control's right edge, 30 units
                // above its bottom edge.
                var pos = new System.Drawing.Point((int)(this.PointToScreen(new System.Windows.Point(ActualWidth, 0)).X - _myMenu.Width),
                    (int)(this.PointToScreen(new System.Windows.Point(0, ActualHeight - 30)).Y - _myMenu.Height));
                _myMenu?.Show(pos);
            }
        }

        /// <summary>
        /// Updates menu item check marks according to selected view type.
        /// </summary>
        /// <param name="onlyExpand">Only expand the menu to show available view modes.</param>
        private void SetCheckMenuViewType(bool onlyExpand = false)
        {
            if (_viewItemManager != null)
            {
                // The default field-of-view limit is 180; Quad, and Panorama on a non-wall mount,
                // raise it to 360 before it is written to resolutionService.
                double fieldOfViewMax = 180;

                // All view-type check marks are cleared first, so at most one ends up checked.
                MenuViewType_Normal.Checked = false;
                MenuViewType_NormalOverview.Checked = false;
                MenuViewType_Quad.Checked = false;
                MenuViewType_Panorama.Checked = false;
                MenuViewType_EditView.Visible = true;
                // A full update resets the Edit item to its default text, hides Reset and takes
                // the transform out of quad/panorama edit mode.
                if (!onlyExpand)
                {
                    MenuViewType_EditView.Text = PelreTro.Properties.Resources.ViewEdit;
                    MenuViewType_ResetView.Visible = false;
                    transform?.EditQuadPanoramaViewTypes(false);
                }
                // Normal view hides the edit and reset entries; CameraViewCheckBox chooses between
                // the Normal and Normal overview check marks.
                if (_viewItemManager.CameraView.Equals(Data.ViewTypeDescription.AsString(Data.ViewType.Normal)))
                {
                    MenuViewType_EditView.Visible = false;
                    MenuViewType_EditView.Text = PelreTro.Properties.Resources.ViewEdit;
                    MenuViewType_ResetView.Visible = false;
                    transform?.EditQuadPanoramaViewTypes(false);
                    if (_viewItemManager.CameraViewCheckBox)
                    {
                        MenuViewType_NormalOverview.Checked = true;
                    }
                    else
                    {
                        MenuViewType_Normal.Checked = true;
                    }
                }
                else if (_viewItemManager.CameraView.Equals(Data.ViewTypeDescription.AsString(Data.ViewType.Quad)))
                {
                    MenuViewType_Quad.Checked = true;
                    fieldOfViewMax = 360;
                }
                else if (_viewItemManager.CameraView.Equals(Data.ViewTypeDescription.AsString(Data.ViewType.Panorama)))
                {
                    MenuViewType_Panorama.Checked = true;

                    // Only use restricted, full size view, if BOTH camera is mounted to wall AND current view mode is Panorama
                    // For any other combination full zoom should be set.
                    if (!_viewItemManager.CameraMount.Equals(Data.CameraMountDescription.AsString(Data.DeviceMount.Wall)))
                    {
                        fieldOfViewMax = 360;
                    }
                }
                // For example, Panorama on a wall mount leaves 180, while Panorama on a ceiling
                // mount or Quad on any mount writes 360.
                resolutionService.FieldOfViewMax = fieldOfViewMax;
            }
        }

        private void MenuViewTypeFasettCalibration_Click(object sender, EventArgs e)
        {
            // The Calibrate item's text serves as the mode flag: the enter text opens calibration,
            // and any other text ends it. The calibration form's SaveEvent is wired to this
            // handler, so saving from the form also takes the exit path.
            if (_myMenu.Items["Calibrate"].Text.Equals(PelreTro.Properties.Resources.HorizonCalibration))
            {
                OpenHorizonCalibration();
            }
            else
            {
                // Exit order: close the form and overlay, take the transform out of calibration
                // mode, clear the home-position flag, then store the resulting roll and pitch.
                CloseHorizonCalibration();

                transform.IsCalibrationMode(false);
                isHomePositionSet = false;

                SavePitchAndRoll();
            }
        }

        private void MenuViewTypeFasettWide_Click(object sender, EventArgs e)
        {
            // Toggles the check mark, applies the new state to the transform and copies it onto
            // the view item manager's WideView.
            if (MenuViewTypeFasettWide.Checked == false)
            {
                MenuViewTypeFasettWide.Checked = true;
                transform.SetWideMode(true);                
            }
            else
            {
                MenuViewTypeFasettWide.Checked = false;
                transform.SetWideMode(false);
            }
            _viewItemManager.WideView = MenuViewTypeFasettWide.Checked;
        }

        private void SavePitchAndRoll()
        {
            try
            {
                // Settings are loaded fresh, updated for the selected camera and saved back; an
                // exception is only tracked, and the previously saved values stay in place.
                FollowServerSettings followServerSettings = followServerSettingsService.Load();
                float roll, pitch, transformRoll, transformPitch;

                // Without a stable roll and pitch nothing is written at all, not even the
                // position.
                if (!TryGetStablePitchRoll(out roll, out pitch))
                {
                    Log.Debug("Skipping save of roll and pitch, no stable transform available.");
                    return;
                }

                string stablePosition;
                bool hasStablePosition = TryGetStableTransformPosition(out stablePosition);

                transformRoll = roll;
                transformPitch = pitch;
                // Roll and pitch are keyed by the camera's ObjectId and stored as Point(X = roll,
                // Y = pitch); an existing entry is replaced.
                if (followServerSettings.CustomTransformRollPitch.ContainsKey(_viewItemManager.SelectedCamera.FQID.ObjectId))
                {
                    followServerSettings.CustomTransformRollPitch[_viewItemManager.SelectedCamera.FQID.ObjectId] = new System.Windows.Point(transformRoll, transformPitch);
                }
                else
                {
                    followServerSettings.CustomTransformRollPitch.Add(_viewItemManager.SelectedCamera.FQID.ObjectId, new System.Windows.Point(transformRoll, transformPitch));
                }

                // update the current position property only if a stable transform position is available
                if (hasStablePosition)
                {
                    _viewItemManager.Position = stablePosition;
                }

                // The string puts pitch first, then roll, separated by ';', which is the reverse
                // of the Point's X/Y order; for example, roll 2.5 and pitch -1 give "-1;2.5".
                // float.ToString uses the current culture's decimal separator.
                _viewItemManager.RollPitch = transformPitch.ToString() + ";" + transformRoll.ToString();

                followServerSettingsService.Save(followServerSettings);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackError("Exception when trying to save roll and pitch:" , ex);
            }
        }

        private void OpenHorizonCalibration()
        {
            // The overlay is positioned before it becomes visible; the transform then enters
            // calibration mode, and the menu text switches to the exit text that
            // MenuViewTypeFasettCalibration_Click checks.
            UpdateHorizonLocation();
            horizon.Visible = true;

            transform.IsCalibrationMode(true);
            _myMenu.Items["Calibrate"].Text = PelreTro.Properties.Resources.ExitHorizonCalibration;

            // A new form is created on each opening; its save, reset, calibration and key events
            // are wired here and removed one for one in CloseHorizonCalibration.
            horizonCalibrationForm = new HorizonCalibration();
            var pos = PointToScreen(new System.Windows.Point(ActualWidth - horizonCalibrationForm.Width - 30, 50));
            horizonCalibrationForm.SaveEvent += this.MenuViewTypeFasettCalibration_Click;
            horizonCalibrationForm.ResetEvent += this.HorizonCalibrationResetEvent;
            horizonCalibrationForm.CalibrationEvent += this.CalibrationEventHandler;
            horizonCalibrationForm.OnKeyDownEvent += ViewItemUserControlKeyDown;
            horizonCalibrationForm.Show();
            horizonCalibrationForm.Location = new System.Drawing.Point((int)pos.X, (int)pos.Y);
        }

        private void CloseHorizonCalibration()
        {
            // Nothing happens when no form is open, so Close can call this unconditionally.
            if (horizonCalibrationForm != null)
            {
                _myMenu.Items["Calibrate"].Text = PelreTro.Properties.Resources.HorizonCalibration;

                horizonCalibrationForm.SaveEvent -= this.MenuViewTypeFasettCalibration_Click;
                horizonCalibrationForm.ResetEvent -= this.HorizonCalibrationResetEvent;
                horizonCalibrationForm.CalibrationEvent -= this.CalibrationEventHandler;
                horizonCalibrationForm.OnKeyDownEvent -= ViewItemUserControlKeyDown;
                horizonCalibrationForm.Close();

                // Clearing the reference makes later calls do nothing until calibration is opened
                // again.
                horizonCalibrationForm = null;
                horizon.Visible = false;
            }
        }

        void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            //Check if session change event type is Session unlock
            if ((e.Reason == SessionSwitchReason.SessionUnlock) && (!DewarpSettingsManager.PrivateStore.Options.IsCompatibilityMode))
            {
                // Only a session unlock outside compatibility mode sets the AMV restart flag;
                // other switch reasons leave it unchanged.
                isAMVRestartRequired = true; //Set variable to true to restart AMV
            }
            return;
        }

        private void MenuViewType_Normal_Click(object sender, EventArgs e)
        {
            Tracker.Instance.TrackEvent("Change View Type", "ViewType", Data.ViewTypeDescription.AsString(Data.ViewType.Normal));
            Set_MenuViewType_Normal();
        }

        private void MenuSetHomePosition_Click(object sender, EventArgs e)
        {
            // Order: enable Clear and Go-to, save the current dewarp position as home, copy
            // dewarpPosition onto the view item, then store a thumbnail.
            isHomePositionSet = true;
            MenuClearHomePosition.Enabled = true;
            MenuGotoHomePosition.Enabled = true;

            SaveDewarpPosition(true, true);
            _viewItemManager.Position = dewarpPosition;
            SaveThumbNail(true);
            Tracker.Instance.TrackEvent("Set Home Position", "Set Home Position", isHomePositionSet.ToString());

        }

        private void MenuGotoHomePosition_Click(object sender, EventArgs e)
        {
            // The empty default stays when no entry exists for this view item's Identifier, so
            // SetDewarpPosition then receives an empty string; the homePosition marker is stripped
            // from a stored value before it is applied.
            var savedPosition = "";
            FollowServerSettings followServerSettings = followServerSettingsService.Load();
            if (followServerSettings.Position.ContainsKey(_viewItemManager.Identifier))
                savedPosition = followServerSettings.Position[_viewItemManager.Identifier];
            transform?.SetDewarpPosition(savedPosition.Replace(homePosition, ""));
            Tracker.Instance.TrackEvent("Go to Home position", "Go to Home Position", isHomePositionSet.ToString());
        }

        private void MenuClearHomePosition_Click(object sender, EventArgs e)
        {
            // Clearing only lowers the flag and disables the entries; no saved settings are
            // changed here.
            MenuClearHomePosition.Enabled = false;
            MenuGotoHomePosition.Enabled = false;

            isHomePositionSet = false;

            Tracker.Instance.TrackEvent("Clear Home position", "Clear Home Position", isHomePositionSet.ToString());
        }

        private void Set_MenuViewType_Normal()
        {
            // Choosing Normal always turns overview off, and SetCheckMenuViewType(false) then
            // refreshes the check marks and field of view.
            _viewItemManager.CameraView = Data.ViewTypeDescription.AsString(Data.ViewType.Normal);
            transform?.SetViewMode(_viewItemManager.CameraView);
            _viewItemManager.CameraViewCheckBox = false;
            transform?.SetOverviewMode(_viewItemManager.CameraViewCheckBox);
            SetCheckMenuViewType(false);
        }

        private void MenuViewType_NormalOverview_Click(object sender, EventArgs e)
        {
            Tracker.Instance.TrackEvent("Change View Type", "ViewType", "NormalOverview");
            _viewItemManager.CameraView = Data.ViewTypeDescription.AsString(Data.ViewType.Normal);
            transform?.SetViewMode(_viewItemManager.CameraView);
            _viewItemManager.CameraViewCheckBox = true;
            transform?.SetOverviewMode(_viewItemManager.CameraViewCheckBox);
            SetCheckMenuViewType(false);
        }

        private void MenuViewType_Quad_Click(object sender, EventArgs e)
        {
            // Raising the Clear item's click drops the home position through the same handler the
            // menu uses before the view switches to Quad.
            MenuClearHomePosition.PerformClick();
            Tracker.Instance.TrackEvent("Change View Type", "ViewType", Data.ViewTypeDescription.AsString(Data.ViewType.Quad));
            _viewItemManager.CameraView = Data.ViewTypeDescription.AsString(Data.ViewType.Quad);
            transform?.SetViewMode(_viewItemManager.CameraView);
            SetCheckMenuViewType(false);
        }

        private void MenuViewType_Panorama_Click(object sender, EventArgs e)
        {
            // Panorama, like Quad, clears the home position before changing the view mode.
            MenuClearHomePosition.PerformClick();
            Tracker.Instance.TrackEvent("Change View Type", "ViewType", Data.ViewTypeDescription.AsString(Data.ViewType.Panorama));
            _viewItemManager.CameraView = Data.ViewTypeDescription.AsString(Data.ViewType.Panorama);
            transform?.SetViewMode(_viewItemManager.CameraView);
            SetCheckMenuViewType(false);
        }

        /// <summary>
        /// Marks the control as closed. Only one caller succeeds; used to prevent multiple Close() teardown passes.
        /// </summary>
        private bool TryBeginClose()
        {
            // closeLock is shared with the two thread starters, so no worker thread can start once
            // closed is set, and only the first caller gets true.
            lock (closeLock)
            {
                if (closed)
                {
                    return false;
                }
                closed = true;
                return true;
            }
        }

        /// <summary>
        /// Starts the camera frame fetch thread unless Close() has already marked the control closed.
        /// </summary>       
        private void StartFetchThreadIfNotClosed()
        {
            lock (closeLock)
            {
                if (closed)
                {
                    Log.Debug("Skipping fetch thread start, the view item is closing.");
                    return;
                }
                // A repeated call does not create a second fetch thread.
                if (_fetchThread != null)
                {
                    Log.Info("BitmapFetchThread already created.");
                    return;
                }
                _fetchThread = new Thread(BitmapFetchThread);
                _fetchThread.Start();
            }
        }
        private void StartLiveViewThreadIfNotClosed()
        {
            lock (closeLock)
            {
                if (closed)
                {
                    Log.Debug("Skipping live view thread start, the view item is closing.");
                    return;
                }
                // Same two guards as the fetch thread: no start after close, and at most one live
                // view thread.
                if (liveViewThread != null)
                {
                    Log.Info("LiveViewThread already created.");
                    return;
                }
                liveViewThread = new Thread(LiveViewThread);
                liveViewThread.Start();
            }
        }
        /// <summary>
        /// Stops AMV, detaches transform events.
        /// </summary>
        private System.Threading.Tasks.Task<bool> ShutDownWorkerThreadsAndDisposeTransformAsync()
        {
            Thread fetchThreadToJoin;
            Thread liveThreadToJoin;
            lock (closeLock)
            {
                // The thread references are copied under the lock; once closed is set, the
                // starters create no new threads, so these copies stay current.
                fetchThreadToJoin = _fetchThread;
                liveThreadToJoin = liveViewThread;
            }
            // The calling thread is captured so that a worker which is itself running Close counts
            // as stopped instead of being waited on.
            Thread currentThread = Thread.CurrentThread;
            return System.Threading.Tasks.Task.Run(() =>
            {

                // Run blocking worker join and potentially slow COM/AMV teardown off the UI thread.
                StopAMVForShutdown();
                // Each worker counts as stopped if it never existed, is the closing thread, or
                // ends within WorkerThreadJoinTimeoutMs.
                bool fetchStopped = fetchThreadToJoin == null || ReferenceEquals(fetchThreadToJoin, currentThread) || fetchThreadToJoin.Join(WorkerThreadJoinTimeoutMs);
                bool liveStopped = liveThreadToJoin == null || ReferenceEquals(liveThreadToJoin, currentThread) || liveThreadToJoin.Join(WorkerThreadJoinTimeoutMs);
                // On a timeout the transform is left in place and false is returned, which makes
                // DisposeHostWhenWorkersStopped skip disposing the host.
                if (!fetchStopped || !liveStopped)
                {
                    Tracker.Instance.TrackError("Worker Thread Timeout", null, $"Close timeout. fetchStopped={fetchStopped}, liveStopped={liveStopped}");
                    return false;
                }

                // Both locks are taken in the order transformRestartLock, then transformLock.
                lock (transformRestartLock)
                {
                    lock (transformLock)
                    {
                        if (transform == null)
                        {
                            return true;
                        }

                        // Handlers are detached before Dispose so no stream callbacks reach this
                        // control afterwards; nulling transform makes later transform?. calls do
                        // nothing.
                        transform.OnStreamInfoHandler -= OnStreamInfo;
                        transform.OnBeginStreamResetHandler -= OnBeginStreamReset;
                        transform.OnEndStreamResetHandler -= OnEndStreamReset;
                        transform.Dispose();
                        transform = null;
                        return true;
                    }
                }
            });
        }

        private void StopAMVForShutdown()
        {
            // Checking isAMVRunning under its lock makes a repeated stop do nothing and keeps it
            // from overlapping StartRendering, which holds the same lock.
            lock (isAMVRunningLock)
            {
                if (!isAMVRunning)
                {
                    return;
                }

                StopAMV();
                isAMVRunning = false;
            }
        }

        /// <summary>Disposes the WindowsFormsHost on the UI thread once the worker threads have stopped.</summary>
        private void DisposeHostWhenWorkersStopped(System.Threading.Tasks.Task<bool> shutdownTask)
        {
            shutdownTask.ContinueWith(completed =>
            {
                // Success requires the task to run to completion and return true; a faulted or
                // cancelled task counts as not stopped.
                bool workersStopped = completed.Status == System.Threading.Tasks.TaskStatus.RanToCompletion && completed.Result;
                // Flatten unwraps nested AggregateExceptions, and the first inner exception is
                // reported.
                Exception shutdownFailure = completed.IsFaulted ? completed.Exception?.Flatten().InnerException : null;

                // The continuation runs outside the UI thread, so the host is disposed through the
                // control's Dispatcher at Background priority.
                base.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (!workersStopped)
                    {
                        if (shutdownFailure != null)
                        {
                            Tracker.Instance.TrackException(
                                shutdownFailure,
                                "Shutdown task failed, skipping WindowsFormsHost dispose");
                        }
                        else
                        {
                            Tracker.Instance.TrackError(
                                "Dispose Host Error",
                                null,
                                "Skipping WindowsFormsHost dispose, worker threads still running");
                        }
                        Log.Debug("Dewarp closed");
                        return;
                    }

                    try
                    {
                        windowsFormsHost.Dispose();
                        Log.Debug("Dewarp closed");
                    }
                    catch (Exception ex)
                    {
                        Tracker.Instance.TrackException(ex, "Unhandled Exception at deferred Close()");
                    }
                }), System.Windows.Threading.DispatcherPriority.Background);
            });
        }

        /// <summary>
        /// Stops the shared primary-window joystick. Guarded to run only once, from the primary (Guid.Empty) window.
        /// </summary>
        private void StopJoystickIfPrimaryWindow()
        {
            // Guid.Empty marks the primary window; other windows leave the shared joystick
            // running.
            if (currentWindow == Guid.Empty)
            {
                TelvonexJoystick.JoystickStop();
                TelvonexJoystick.JoystickMove -= OnJoystickMove;
            }
        }

        public override void Close()
        {
            // Second and later calls return at once.
            if (!TryBeginClose())
            {
                return;
            }

            try
            {
                // Cancellation is signalled first, so work tied to this source is cancelled before
                // its resources are torn down.
                closeCancellation.Cancel();
                CloseHorizonCalibration();
                ((Form)progressDisplay)?.Close();
                timer.Stop();

                RemoveApplicationEventListeners(); 
                UnregisterBackgroundReceivers();

                driverCommandService?.RemoveSender(this);
                StopJoystickIfPrimaryWindow();
                UnsubscribeMouseEvents();

                // Workers are signalled before the position is saved and the sessions are closed;
                // the finally block signals again so this also happens when a step above throws.
                SignalWorkersToStop();

                // Save the current position if home position is not set.
                if (!isHomePositionSet)
                {
                    TrySaveDewarpPositionOnClose();
                }

                
                ClosePlaybackSessionSafe();
                CloseLiveSessionSafe();


                // Only the flag is cleared here; the transform object itself is disposed later on
                // a pool thread.
                transformInited = false;

            }
            catch (Exception closeError)
            {
                Tracker.Instance.TrackException(closeError, "Unhandled Exception at Close()");
            }
            finally
            {
                SignalWorkersToStop();
                // Close returns without waiting, and the host is disposed only after the
                // asynchronous shutdown reports that both workers stopped.
                DisposeHostWhenWorkersStopped(ShutDownWorkerThreadsAndDisposeTransformAsync());
            }
        }
        private void SignalWorkersToStop()
        {
            // Sets the three stop flags, then sets waitForFrame so a worker waiting on that handle
            // wakes up.
            _stop = true;
            _stopLive = true;
            _stopPlayback = true;
            try
            {  //wake the worker threads in case they are waiting
                waitForFrame?.Set();
            }
            catch (ObjectDisposedException)
            {
                // Ignored: the wait handle was already disposed during a previous close pass.
            }
        }

        private void TrySaveDewarpPositionOnClose()
        {
            try
            {
                // Close calls this only when isHomePositionSet is false, so that value is what is
                // passed here.
                SaveDewarpPosition(true, isHomePositionSet);
            }
            catch (Exception savePositionError)
            {
                Tracker.Instance.TrackException(savePositionError, "Failed to save dewarp position at Close()");
            }
        }

        private void UnsubscribeMouseEvents()
        {
            // Every render-surface handler removed here stops mouse input and handle events from
            // reaching the closing control.
            renderSurfacePictureBox.MouseMove -= RenderSurfacePictureBoxMouseMove;
            renderSurfacePictureBox.MouseUp -= RenderSurfacePictureBoxMouseUp;
            renderSurfacePictureBox.MouseDown -= RenderSurfacePictureBoxMouseDown;
            renderSurfacePictureBox.MouseWheel -= RenderSurfacePictureBoxMouseWheel;
            renderSurfacePictureBox.MouseDoubleClick -= RenderSurfacePictureBoxMouseDoubleClick;
            renderSurfacePictureBox.MouseClick -= RenderSurfacePictureBoxClick;
            renderSurfacePictureBox.HandleCreated -= RenderSurfacePictureBoxHandleCreated;
            renderSurfacePictureBox.HandleDestroyed -= RenderSurfacePictureBoxHandleDestroyed;
        }

        /// <summary>
        /// Closes the playback session  and releases the export mode listener 
        /// under the playback-session lock.
        /// </summary>
        private void ClosePlaybackSessionSafe()
        {
            // The null check, the close and the release of exportModeListener happen as one step
            // with respect to other code holding this lock.
            lock (openPlaybackSessionLock)
            {
                if (_bitmapVideoSource != null)
                {
                    ClosePlaybackSession();
                }
                exportModeListener?.Dispose();
                exportModeListener = null;
            }
        }

        /// <summary>
        /// Closes the live session if it was opened, under the live-session lock.
        /// </summary>
        private void CloseLiveSessionSafe()
        {
            lock (openLiveSessionLock)
            {
                // The live session is closed only if a live source exists.
                if (_bitmapLiveSource != null)
                {
                    CloseLiveSession();
                }
            }
        }

        /// <summary>
        /// Unregisters background message receivers (timeline, PTZ, bookmarks, etc.).
        /// </summary>
        private void UnregisterBackgroundReceivers()
        {
            // Receivers are unregistered one by one and the list is emptied, so a repeated call
            // does nothing.
            foreach (object registrationObject in _messageRegistrationObjects)
            {
                EnvironmentManager.Instance.UnRegisterReceiver(registrationObject);
            }
            _messageRegistrationObjects.Clear();
        }
        private void StartRendering()
        {
            // If AMV is already running nothing happens; holding the lock keeps starting from
            // overlapping StopAMVForShutdown.
            lock (isAMVRunningLock) {
                if (isAMVRunning)
                    return;
                try
                {
                    // Rendering is updated only when a frame time and a non-zero dynamic output
                    // size are both known; otherwise the method goes straight to the workspace
                    // check.
                    if (myAvgTimePerFrame != 0)
                    {
                        if (resolutionService.OutPutResolutionDynamic.Width != 0 && resolutionService.OutPutResolutionDynamic.Height != 0)
                        {
                            var renderUpdateTask = UpdateRendering(resolutionService.OutPutResolutionDynamic.Width, resolutionService.OutPutResolutionDynamic.Height, _newWidth, _newHeight, myAvgTimePerFrame);
                            // The wait is bounded by RenderingWaitTimeoutMs; on a timeout the
                            // method returns before the workspace step, and a continuation reports
                            // the task if it later faults.
                            if (!renderUpdateTask.Wait(RenderingWaitTimeoutMs))
                            {
                                Tracker.Instance.TrackError(
                                    "Rendering Update Timeout",
                                    null,
                                    $"The rendering update did not complete within {RenderingWaitTimeoutMs} ms. " +
                                    "Released the UI thread to avoid a deadlock; the next timer tick will retry.");

                                renderUpdateTask.ContinueWith(faulted =>
                                {
                                    Tracker.Instance.TrackError(
                                        "Rendering Update Faulted",
                                        faulted.Exception,
                                        "Rendering update failed after the wait timed out");
                                }, TaskContinuationOptions.OnlyOnFaulted);

                                return;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Any exception, including one from Wait wrapping a faulted task, ends the
                    // call without rendering or replaying state.
                    return;
                }

                // Only in the Guid.Empty workspace are the mode handler and the property-changed
                // handler called to apply the current state, the latter with null arguments.
                if (currentWorkSpace == Guid.Empty)
                {
                    CallModeHandlerWithCurrentState();
                    ViewItemManagerPropertyChangedEvent(null, null);
                }
            }
        }
    }
}
