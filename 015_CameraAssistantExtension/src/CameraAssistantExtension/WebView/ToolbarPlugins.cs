/*
 * Adds two buttons to the toolbar of the web view item, one for maximize/restore and one for zoom.
 * Each button is a plugin that says where it may appear, plus an instance per view item that does
 * the work. Both plugins limit themselves to that view item type, in the Live and Playback
 * workspaces, in Normal and Setup states, and never move into the overflow menu. On a click, an
 * instance sends a message with its fixed id string and a MessageData naming its view item
 * instance and window. Each instance listens for theme changes between Init and Close so it can
 * swap its icon.
 */
using Telvonex.OptimizerCommon.UI.Util;
using CameraAssistantExtension.Properties;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;

namespace CameraAssistantExtension.WebView
{
	internal class MaximizeButtonToolbarPlugin : ViewItemToolbarPlugin
	{
		public override Guid Id
		{
			get
			{
				return new Guid("CACE6394-43C8-4FFA-9737-4AF403D5DC0A");
			}
		}

		[Localizable(false)]
		public override string Name
		{
			get { return "Web view toolbar maximize button"; }
		}

		public override ToolbarPluginOverflowMode ToolbarPluginOverflowMode
		{
			get { return ToolbarPluginOverflowMode.Never; }
		}

		private MaximizeButtonToolbarPluginInstance maximizeButtonToolbarPluginInstance;

		public override void Init()
		{
			// Limits placement to view items whose id equals TelvonexWebViewItemPlugin's Id; a new
			// plugin object is created here only to read that Id.
			ViewItemToolbarPlaceDefinition.ViewItemIds = new List<Guid>()
			{
				new TelvonexWebViewItemPlugin().Id,
			};

			ViewItemToolbarPlaceDefinition.WorkSpaceStates = new List<WorkSpaceState>()
			{
				WorkSpaceState.Normal,
				WorkSpaceState.Setup
			};

			ViewItemToolbarPlaceDefinition.WorkSpaceIds = new List<Guid>()
			{
				ClientControl.LiveBuildInWorkSpaceId,
				ClientControl.PlaybackBuildInWorkSpaceId
			};
		}

		public override void Close()
		{
		}

		public override ViewItemToolbarPluginInstance GenerateViewItemToolbarPluginInstance()
		{
			// Each call makes a new instance, and the field keeps only the most recent one.
			maximizeButtonToolbarPluginInstance = new MaximizeButtonToolbarPluginInstance();
			return maximizeButtonToolbarPluginInstance;
		}
	}

	/// <summary>
	/// Mirrors MaximizeButtonToolbarPlugin with its own Guid and name, and generates
	/// ZoomButtonToolbarPluginInstance objects.
	/// </summary>
	internal class ZoomButtonToolbarPlugin : ViewItemToolbarPlugin
	{
		public override Guid Id
		{
			get
			{
				return new Guid("B2B2650A-7415-475C-BEC3-4938EE0D473F");
			}
		}

		[Localizable(false)]
		public override string Name
		{
			get { return "Web view toolbar zoom button"; }
		}

		public override ToolbarPluginOverflowMode ToolbarPluginOverflowMode
		{
			get { return ToolbarPluginOverflowMode.Never; }
		}

		private ZoomButtonToolbarPluginInstance zoomButtonToolbarPluginInstance;

		public override void Init()
		{
			ViewItemToolbarPlaceDefinition.ViewItemIds = new List<Guid>()
			{
				new TelvonexWebViewItemPlugin().Id,
			};

			ViewItemToolbarPlaceDefinition.WorkSpaceStates = new List<WorkSpaceState>()
			{
				WorkSpaceState.Normal,
				WorkSpaceState.Setup
			};

			ViewItemToolbarPlaceDefinition.WorkSpaceIds = new List<Guid>()
			{
				ClientControl.LiveBuildInWorkSpaceId,
				ClientControl.PlaybackBuildInWorkSpaceId
			};
		}

		public override void Close()
		{
		}

		public override ViewItemToolbarPluginInstance GenerateViewItemToolbarPluginInstance()
		{
			zoomButtonToolbarPluginInstance = new ZoomButtonToolbarPluginInstance();
			return zoomButtonToolbarPluginInstance;
		}
	}

	internal class MaximizeButtonToolbarPluginInstance : ViewItemToolbarPluginInstance
	{
		/// <summary>
		/// Activate sends messages with this id, so anything that handles them must filter on the
		/// same string.
		/// </summary>
		[Localizable(false)]
		public static string PluginActivatedMessage
		{
			get { return "WebView.MaximizeButtonToolbarPluginInstance.Activated"; }
		}

		object themeChangedReceiver;
		private Item viewItemInstanceItem;
		private Item windowItem;
		/// <summary>
		/// Starts false and flips on each Activate. It changes only through clicks on this button,
		/// never through any other maximize or restore.
		/// </summary>
		private bool isMaximizedState;

		/// <summary>
		/// Activate reads the stored items, so Init must run before it.
		/// </summary>
		public override void Init(Item viewItemInstance, Item window)
		{
			Icon = GetThemedIcon();
			Tooltip = GetTooltipText();

			SetUpApplicationEventListeners();

			viewItemInstanceItem = viewItemInstance;
			windowItem = window;
		}

		public override void Activate()
		{
			// The message goes out before the state flips, and then the tooltip and icon are
			// refreshed. Starting from false, the first click sends the message, sets the state to
			// true and shows the restore tooltip and exit-fullscreen icon.
			var message = new Message(PluginActivatedMessage);
			message.Data = new MessageData
			{
				ViewItemInstanceFQID = viewItemInstanceItem.FQID,
				WindowFQID = windowItem.FQID
			};
			EnvironmentManager.Instance.SendMessage(message);

			isMaximizedState = !isMaximizedState;

			Tooltip = GetTooltipText();
			Icon = GetThemedIcon();
		}

		public override void Close()
		{
			EnvironmentManager.Instance.UnRegisterReceiver(themeChangedReceiver);
		}

		private string GetTooltipText()
		{
			return isMaximizedState ? Resources.RestoreControlInfo : Resources.MaximizeControlInfo;
		}

		/// <summary>
		/// Chooses the image by state, then tints it DraraDex.Grey3 on the dark theme or
		/// DraraDex.Grey7 otherwise.
		/// </summary>
		private Image GetThemedIcon()
		{
			Image img = isMaximizedState ? Resources.FullscreenExit_16x16 : Resources.Fullscreen_16x16;
			return ClientControl.Instance.Theme.ThemeType == Client.ThemeType.Dark
				? ImageManipulator.Colorize(img, DraraDex.Grey3)
				: ImageManipulator.Colorize(img, DraraDex.Grey7);
		}

		private void SetUpApplicationEventListeners()
		{
			themeChangedReceiver = EnvironmentManager.Instance.RegisterReceiver(ThemeChangedIndicationHandler, new MessageIdFilter(MessageId.SmartClient.ThemeChangedIndication));
		}

		private object ThemeChangedIndicationHandler(Message message, FQID destination, FQID sender)
		{
			// Only the icon is refreshed, because the tooltip does not depend on the theme.
			Icon = GetThemedIcon();
			return null;
		}
	}

	/// <summary>
	/// Sends messages the same way as the maximize instance but keeps no state: each click sends
	/// the message, and the icon depends only on the theme.
	/// </summary>
	internal class ZoomButtonToolbarPluginInstance : ViewItemToolbarPluginInstance
	{
		[Localizable(false)]
		public static string PluginActivatedMessage
		{
			get { return "WebView.ZoomButtonToolbarPluginInstance.Activated"; }
		}

		private object themeChangedReceiver;
		private Item viewItemInstanceItem;
		private Item windowItem;

		public override void Init(Item viewItemInstance, Item window)
		{
			Icon = GetThemedIcon();
			Tooltip = Resources.ZoomControlsInfo;

			SetUpApplicationEventListeners();

			viewItemInstanceItem = viewItemInstance;
			windowItem = window;
		}

		public Image GetThemedIcon()
		{
			// Uses ready-made dark or light images instead of tinting one.
			return ClientControl.Instance.Theme.ThemeType == Client.ThemeType.Dark ? Resources.WebView_Zoom_Dark : Resources.WebView_Zoom_Light;
		}

		public override void Activate()
		{
			var message = new Message(PluginActivatedMessage);
			message.Data = new MessageData
			{
				ViewItemInstanceFQID = viewItemInstanceItem.FQID,
				WindowFQID = windowItem.FQID
			};
			EnvironmentManager.Instance.SendMessage(message);
		}

		public override void Close()
		{
			// Unregisters the receiver saved during Init.
			EnvironmentManager.Instance.UnRegisterReceiver(themeChangedReceiver);
		}

		private void SetUpApplicationEventListeners()
		{
			themeChangedReceiver = EnvironmentManager.Instance.RegisterReceiver(ThemeChangedIndicationHandler, new MessageIdFilter(MessageId.SmartClient.ThemeChangedIndication));
		}

		private object ThemeChangedIndicationHandler(Message message, FQID destination, FQID sender)
		{
			Icon = GetThemedIcon();
			return null;
		}
	}
}
