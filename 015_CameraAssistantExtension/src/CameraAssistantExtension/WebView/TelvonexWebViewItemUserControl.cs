/*
 * Hosts a browser control inside a Smart Client view item. Construction first picks the address,
 * either from a saved value or from a modal URL dialog. It then initializes the browser engine
 * with a path that includes the login's user id, subscribes to theme changes, and finally creates
 * the browser and loads the page. A floating WPF zoom window is created on the first request and
 * is afterwards only hidden and shown again; its buttons change the browser zoom in steps of ten
 * percent. Theme changes recolor both the browser and the zoom window, and Close raises OnClose,
 * drops the theme receiver and releases both controls.
 */
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.UI.Util;
using Telvonex.OptimizerCommon.UI.Wpf;
using Telvonex.WebBrowser.Client;
using CameraAssistantExtension.Properties;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Login;
using VideoOS.Platform.Messaging;
using Point = System.Drawing.Point;
using Color = System.Drawing.Color;

namespace CameraAssistantExtension.WebView
{
	public class TelvonexWebViewItemUserControl : ViewItemUserControl
	{
		private WebBrowserControl webControl;

		private object themeChangedReceiver;

		private System.Windows.Forms.ContextMenuStrip menu;
		private System.Windows.Forms.ToolStripMenuItem zoomMenu;
		private ZoomButtonsWpf zoomButtons;
		private Point menuLocation;

		private bool isMaximized = false;

		/// <summary>
		/// Order matters here: the address dialog may block before anything is built, and
		/// WebBrowserEngine.Init runs before SetupChromeBrowser calls WebBrowserEngine.CreateNew.
		/// GetXProtectUserId throws when no account name is found, and that makes this constructor
		/// throw.
		/// </summary>
		[Localizable(false)]
		public TelvonexWebViewItemUserControl(string savedAddress, string savedZoomSetting)
		{
			Uri address = GetSavedAddressOrOpenURLForm(savedAddress);

			WebBrowserEngine.Init(Definitions.ApplicationDataPath + @"WebView\" + GetXProtectUserId());

			SetUpApplicationEventListeners();
			SetupChromeBrowser(savedZoomSetting, address);

			Tracker.Instance.TrackEvent("Web View Loaded");
		}

		public event EventHandler OnClose;

		public string AddressValue { get; private set; }

		/// <summary>
		/// Reads straight from the browser, so it only works after SetupChromeBrowser has assigned
		/// webControl.
		/// </summary>
		public double ZoomValue { get => webControl.ZoomLevelPercent; }

		public bool IsMaximized
		{
			get => isMaximized;
			set
			{
				// Only a real change raises an event: true asks the base view item to maximize and
				// false asks it to restore. The field is updated after the request has been fired.
				if (value == isMaximized) return;
				if (value) FireMaximizeRequestEvent();
				else if (!value) FireRestoreRequestEvent();
				isMaximized = value;
			}
		}

		public override void Close()
		{
			// Exceptions from OnClose handlers, unregistering or disposal are tracked and not
			// rethrown, so closing the view item does not fail.
			try
			{
				OnClose?.Invoke(this, EventArgs.Empty);
				EnvironmentManager.Instance.UnRegisterReceiver(themeChangedReceiver);
				DisposeFields();
			}
			catch (Exception ex)
			{
				Tracker.Instance.TrackException(ex);
			}
		}

		public void OpenZoomControl()
		{
			// Losing focus hides the zoom window instead of closing it. After the first call, this
			// only repositions and shows the existing window.
			if (zoomButtons == null) CreateZoomMenu();
			else ShowZoomMenu();
		}

		[Localizable(false)]
		private void CreatePopUpMenu()
		{
			if (menu == null)
			{
				menu = new System.Windows.Forms.ContextMenuStrip();
				zoomMenu = new System.Windows.Forms.ToolStripMenuItem("ShowZoom");
				
				menu.Items.Clear();
				menu.ShowCheckMargin = false;
				menu.ShowImageMargin = false;
				menu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { zoomMenu });
				menu.Renderer = ThemeToolStripRenderer.Create();
				menu.DefaultDropDownDirection = System.Windows.Forms.ToolStripDropDownDirection.Left;
			}
			menuLocation = new Point(PointToScreen(Point.Empty).X + Width - menu.Width, System.Windows.Forms.Cursor.Position.Y - menu.Height - 10);
			menu.Show(menuLocation);
			menuLocation.X = menuLocation.X + menu.Width;
		}

		private void SetupChromeBrowser(string savedZoomSetting, Uri address)
		{
			webControl = WebBrowserEngine.CreateNew();
			webControl.Dock = System.Windows.Forms.DockStyle.Fill;

			Controls.Add(webControl);

			webControl.ApplyTheme(ClientControl.Instance.Theme.ThemeType == Client.ThemeType.Dark);
			// A saved setting that parses as an integer is rounded to the nearest ten, so "87"
			// becomes 90. Otherwise the browser's current zoom level is written back unchanged.
			webControl.ZoomLevelPercent = int.TryParse(savedZoomSetting, out int savedZoom) ? GetZoomValueRounded(savedZoom) : ZoomValue;
			webControl.LoadPage(address.AbsoluteUri);

			AddressValue = address.AbsoluteUri;
		}

		/// <summary>
		/// Builds an identity from the first cached login: basic\ or windows\ followed by the
		/// account name, so a basic user and a Windows user with the same name give different
		/// strings. Throws when the list is null or empty or the name is blank.
		/// </summary>
		[Localizable(false)]
		private string GetXProtectUserId()
		{
			var loginSettingsList = LoginSettingsCache.LoginSettings;
			var accountName = loginSettingsList?.FirstOrDefault()?.UserInformation?.AccountName;
			var isBasicUser = loginSettingsList?.FirstOrDefault()?.IsBasicUser;
			if (!string.IsNullOrWhiteSpace(accountName))
			{
				if (isBasicUser.HasValue && isBasicUser.Value) return "basic\\" + accountName;
				return "windows\\" + accountName;
			}
			throw new Exception(string.Format("Could not get username (Basic user: {0})", isBasicUser));
		}

		/// <summary>
		/// Rounds to the nearest multiple of ten using Math.Round's default to-even rule for
		/// midpoints: 87 gives 90, 85 gives 80 and 95 gives 100.
		/// </summary>
		private int GetZoomValueRounded(double zoomValue)
		{
			return (int)(Math.Round(zoomValue / 10.0) * 10);
		}

		private void CreateZoomMenu()
		{
			try
			{
				zoomButtons = new ZoomButtonsWpf();
				// Called after zoomButtons is assigned because SetZoomButtonThemeColors returns
				// early while the field is null.
				SetZoomButtonThemeColors();
				zoomButtons.labelZoomPercentage.Content = Math.Round(webControl.ZoomLevelPercent) + " %";
				zoomButtons.buttonZoomIn.Click += ButtonZoomIn_Click;
				zoomButtons.buttonZoomOut.Click += ButtonZoomOut_Click;
				zoomButtons.Deactivated += ZoomButtons_Deactivated;

				SetZoomButtonPositions();
				zoomButtons.Show();
			}
			catch (Exception ex)
			{
				Tracker.Instance.TrackException(ex, "Error when creating zoom buttons");
			}
		}

		private Uri GetSavedAddressOrOpenURLForm(string savedAddress)
		{
			Uri address;
			if (string.IsNullOrEmpty(savedAddress))
			{
				Tracker.Instance.TrackEvent("New Web View Created");

				URLControl urlControl = new URLControl();
				urlControl.ShowDialog();
				address = urlControl.Address;
			}
			else
				address = new Uri(savedAddress);
			return address;
		}

		private void ShowZoomMenu()
		{
			SetZoomButtonPositions();
			zoomButtons.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// Places the window's right edge 5 units left of the control's right edge and its bottom
		/// 32 units above the browser's bottom. With the control's screen top at 100, a browser 500
		/// high and a window 40 high, Top is 100 - 40 - 10 - 22 + 500 = 528.
		/// </summary>
		private void SetZoomButtonPositions()
		{
			var menuLocation = new Point(PointToScreen(Point.Empty).X + Width - (int)zoomButtons.Width, PointToScreen(Point.Empty).Y - (int)zoomButtons.Height - 10);

			zoomButtons.Left = menuLocation.X - 5;
			zoomButtons.Top = menuLocation.Y - 22 + webControl.Height;
		}

		private void ZoomButtons_Deactivated(object sender, EventArgs e)
		{
			try
			{
				// Hiding keeps the window and its click handlers alive, so ShowZoomMenu can reuse
				// them.
				zoomButtons.Visibility = Visibility.Hidden;
			}
			catch (Exception ex)
			{
				Tracker.Instance.TrackException(ex, "ZoomButtons lost focus/deactivated");
			}
		}

		private void ButtonZoomOut_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				ChangeZoomLevel(-10);
			}
			catch (Exception ex)
			{
				Tracker.Instance.TrackException(ex, "Button Zoom Out click");
			}
		}

		private void ButtonZoomIn_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				ChangeZoomLevel(10);
			}
			catch (Exception ex)
			{
				Tracker.Instance.TrackException(ex, "Button Zoom In click");
			}
		}

		/// <summary>
		/// Adds the step, then snaps the level back to a multiple of ten when its integer part is
		/// off the grid. For example, 87 plus 10 is 97, which rounds to 100; the label then shows
		/// the rounded percentage.
		/// </summary>
		private void ChangeZoomLevel(int zoomValue)
		{
			webControl.ZoomLevelPercent += zoomValue;
			if ((int)webControl.ZoomLevelPercent % 10 != 0)
			{
				webControl.ZoomLevelPercent = GetZoomValueRounded(webControl.ZoomLevelPercent);
			}
			zoomButtons.labelZoomPercentage.Content = Math.Round(webControl.ZoomLevelPercent) + " %";
		}

		private void SetUpApplicationEventListeners()
		{
			// The returned receiver is kept so Close can unregister it.
			themeChangedReceiver = EnvironmentManager.Instance.RegisterReceiver(ThemeChangedIndicationHandler, new MessageIdFilter(MessageId.SmartClient.ThemeChangedIndication));
		}

		private void SetZoomButtonThemeColors()
		{
			// The theme handler can run before the zoom window exists, which is why this null
			// check is needed.
			if (zoomButtons is null) return;

			var backgroundColor = ClientControl.Instance.Theme.ThemeType == Client.ThemeType.Dark ? DraraDex.Grey11 : Color.White;

			zoomButtons.BorderRounded.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(backgroundColor.R, backgroundColor.G, backgroundColor.B));
		}

		/// <summary>
		/// Returns null as the message reply. Failures are tracked so that an error during a theme
		/// update stays inside the handler.
		/// </summary>
		private object ThemeChangedIndicationHandler(Message message, FQID destination, FQID sender)
		{
			try
			{
				SetZoomButtonThemeColors();
				webControl.ApplyTheme(ClientControl.Instance.Theme.ThemeType == Client.ThemeType.Dark);
			}
			catch (Exception ex)
			{
				Tracker.Instance.TrackException(ex, "Theme changed");
			}
			return null;
		}

		private void DisposeFields()
		{
			zoomButtons?.Close();
			// Clearing the field means any later OpenZoomControl creates a fresh window instead of
			// showing the closed one.
			zoomButtons = null;
			webControl?.Dispose();
		}
	}
}
