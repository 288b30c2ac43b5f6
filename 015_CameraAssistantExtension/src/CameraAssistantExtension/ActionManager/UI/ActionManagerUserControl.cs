/*
 * Hosts three preset pages behind a tab bar and tells the user when the preset library changes.
 * The on-screen control page starts unlocked. The siren and audio pages start locked until an
 * asynchronous check of the event plugin status unlocks them. That check also shows a warning bar
 * for problem statuses and sends usage telemetry. Any page's LibraryUpdated starts a
 * once-per-second countdown on a thread-pool timer, and each tick updates the notification label
 * on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;


using Telvonex.OptimizerCommon.Actions;
using Telvonex.OptimizerCommon.Actions.Library;
using Telvonex.OptimizerCommon.Persistence;
using Telvonex.OptimizerCommon.UI.Controls;
using Telvonex.OptimizerCommon.UI.Util;
using CameraAssistantExtension.ActionManager.Services;
using CameraAssistantExtension.DeviceBrowser.UI.Controls;
using CameraAssistantExtension.Properties;
using Environment = System.Environment;
using Timer = System.Threading.Timer;

namespace CameraAssistantExtension.ActionManager.UI
{
	/// <summary>
	/// Main user control for managing action presets.
	/// </summary>
	public class ActionManagerUserControl : UserControl
	{
		/// <summary>
		/// Appended to the Program Files folder path. The leading backslash supplies the separator.
		/// </summary>
		[Localizable(false)]
		private readonly string eventPluginDllPath = "\\Milestone\\MIPPlugins\\WelvaTec\\WelvaTec.dll";

		private readonly IActionPresetLibraryService libraryService = new ActionPresetLibraryService(false);

		/// <summary>
		/// Created on first use and disposed and cleared when a countdown ends. Null means no
		/// countdown is running.
		/// </summary>
		private Timer notificationTimer;

		/// <summary>
		/// Seconds left to show. It is decremented inside the UI-thread callback of each tick.
		/// </summary>
		private int countDown;
		private ActionManagerPage strobeSirenPage;
		private ActionManagerPage audioClipsPage;

		#region Designer

		private TableLayoutPanel tableLayoutPanel1;
		private Panel contentPanel;
		private TableLayoutPanel warningBar;
		private PictureBox pictureBox1;
		private Label warningText;
		private PictureBox clearBar;
		private TableLayoutPanel tableLayoutPanel2;
		private TabLinkBar tabLinkBar;
		private PictureBox notificationIcon;
		private SmartLinkLabel notificationLabel;
		private IContainer components = null;

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="ActionManagerUserControl"/> class.
		/// </summary>
		public ActionManagerUserControl()
		{
			InitializeComponent();

			// Passing false keeps this page editable whatever the plugin status is.
			ActionManagerPage strobePage = new ActionManagerPage(ActionType.OnScreenControl, false);
			strobeSirenPage = new ActionManagerPage(ActionType.StrobeSiren);
			audioClipsPage = new ActionManagerPage(ActionType.PlayAudioClip);
			strobePage.LibraryUpdated += ShowAutoSaveNotification;
			strobeSirenPage.LibraryUpdated += ShowAutoSaveNotification;
			audioClipsPage.LibraryUpdated += ShowAutoSaveNotification;

			tabLinkBar.SetItems(new List<TabLinkBarItem>
			{
				new TabLinkBarItem(Resources.ActionTypeTabOsc, strobePage),
				new TabLinkBarItem(Resources.ActionTypeTabSiren, strobeSirenPage),
				new TabLinkBarItem(Resources.ActionTypeTabAudio, audioClipsPage)
			});

			// All pages are added at first. Selecting a tab later replaces them with just the
			// selected one.
			contentPanel.Controls.AddRange(new Control[] { strobePage, strobeSirenPage, audioClipsPage });
			tabLinkBar.OnTabLinkSelected += TabLinkBar_OnTabLinkSelected;
			clearBar.Click += ClearBar_Click;
			warningText.ForeColor = DraraDex.Grey7;
			warningBar.BackColor = DraraDex.Grey2;
			notificationLabel.ForeColor = DraraDex.Grey7;
			notificationLabel.LinkColor = DraraDex.Blue4;
			notificationLabel.LinkClicked += Refresh;
			notificationIcon.Image = ImageManipulator.Colorize(notificationIcon.Image, DraraDex.Grey5);
			// Started without awaiting, so the constructor returns at once while the status is
			// fetched.
			CheckEventPluginVersionAsync().Track(Tracker.Instance, "Check Event Plugin Version");
		}

		private void ShowAutoSaveNotification(object sender, EventArgs e)
		{
			// Integer division truncates. For example, 2500 ms gives a 2-second countdown.
			countDown = ActionPresetLibraryService.UpdateFrequencyMs / 1000;
			notificationLabel.Show();
			notificationIcon.Show();

			if (notificationTimer == null)
			{
				notificationTimer = new Timer(TimerTick);
			}

			// Starts at once with a one-second period. A further update during a countdown resets
			// countDown and restarts the ticks.
			notificationTimer.Change(0, 1000);
		}

		/// <summary>
		/// Runs on a thread-pool thread, so label changes must be marshaled through Invoke.
		/// </summary>
		private void TimerTick(object state)
		{
			try
			{
				// Evaluated before the decrement. Starting from 2, the ticks show 2, then 1, then
				// the done text, and then the timer is disposed.
				bool isDone = countDown <= 0;

				// Invoke needs a window handle, so ticks before the handle exists change nothing.
				if (notificationLabel.IsHandleCreated)
				{
					notificationLabel.Invoke(new Action(() =>
					{
						notificationLabel.MarkupText = isDone
							? Resources.ActionLibraryUpdateNotificationDone
							: string.Format(Resources.ActionLibraryUpdateNotificationCountdown, countDown--);
					}));
				}

				if (isDone && notificationTimer != null)
				{
					notificationTimer.Dispose();
					notificationTimer = null;
				}
			}
			catch (Exception exception)
			{
				Tracker.Instance.TrackException(exception);
			}
		}

		private void ClearBar_Click(object sender, EventArgs e)
		{
			try
			{
				warningBar.Visible = false;
			}
			catch (Exception exception)
			{
				Tracker.Instance.TrackException(exception);
			}
		}

		private void UnlockPages(EventPluginStatus status)
		{
			// Any status other than the default value, Incompatible or Error unlocks the two
			// plugin-dependent pages. Nothing here relocks them.
			if (status != default(EventPluginStatus)
				&& status != EventPluginStatus.Incompatible
				&& status != EventPluginStatus.Error)
			{
				strobeSirenPage.Locked = false;
				audioClipsPage.Locked = false;
			}
		}

		private async Task CheckEventPluginVersionAsync()
		{
			IEventPluginVersionService versionService = new EventPluginVersionService();
			// Without ConfigureAwait, the code after this await resumes on the context that
			// started the check. The warning bar updates below rely on that.
			EventPluginStatus status = await versionService.GetStatusAsync();

			if (status == EventPluginStatus.NotDetected)
			{
				// A plugin file found locally overrides an undetected status, so the pages unlock
				// and no warning is shown.
				bool isPluginInstalled = File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + eventPluginDllPath);
				if (isPluginInstalled)
				{
					Log.Warn("Event server plugin could not be detected, but local event server plugin file found.");
					status = EventPluginStatus.UpToDate;
				}
			}

			UnlockPages(status);
			TrackInfo(status);

			string message;

			switch (status)
			{
				case EventPluginStatus.NotDetected:
					message = Resources.EventPluginStatusNotDetected;
					break;
				case EventPluginStatus.Incompatible:
				case EventPluginStatus.Outdated:
					message = Resources.EventPluginStatusOutdated;
					break;
				case EventPluginStatus.Error:
					message = Resources.EventPluginStatusError;
					break;
				default:
					// Statuses that need no warning leave the bar hidden.
					return;
			}

			warningText.Text = message;
			warningBar.Visible = true;
		}

		[Localizable(false)]
		private void TrackInfo(EventPluginStatus status)
		{
			try
			{
				// Presets of the default action type are left out of the counts.
				List<ActionPreset> presets = libraryService.GetActionPresets()
					.Where(a => a.ActionType != default(ActionType))
					.OrderBy(a => a.ActionType)
					.ThenBy(a => a.Name)
					.ToList();

				// One metric per action type. For example, two siren presets and one audio clip
				// give PresetCount_StrobeSiren = 2 and PresetCount_PlayAudioClip = 1.
				Dictionary<string, double> metrics = presets.GroupBy(p => p.ActionType)
					.ToDictionary(g => $"PresetCount_{g.Key}", g => (double)g.Count());

				Dictionary<string, string> properties = new Dictionary<string, string>
				{
					{ "EventPluginStatus", status.ToString() }
				};

				Tracker.Instance.TrackEvent("Action Presets UserControl Loaded", properties, metrics);
			}
			catch (MilestoneItemStoreServiceException ex)
			{
				// Telemetry failures are logged or tracked and never shown to the user.
				Log.Error("Error when connecting to the action preset database.", ex);
			}
			catch (Exception ex)
			{
				Tracker.Instance.TrackError("Couldn't Track Action Preset Info", ex);
			}
		}

		private void TabLinkBar_OnTabLinkSelected(object sender, EventArgs e)
		{
			contentPanel.Controls.Clear();
			// UserData holds the page given to each tab item. Clearing only detaches the controls,
			// so a page can be shown again with its state kept.
			contentPanel.Controls.Add((Control)tabLinkBar.SelectedTabLinkBarItem.UserData);
		}

		[Localizable(false)]
		private void Refresh(object sender, EventArgs args)
		{
			try
			{
				// Sends an F5 keystroke to the active window so the host screen reloads and shows
				// the updated presets.
				SendKeys.Send("{F5}");
			}
			catch (Exception exception)
			{
				Tracker.Instance.TrackException(exception);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing"> True if managed resources should be disposed.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				components?.Dispose();
				// Stops any countdown still running.
				notificationTimer?.Dispose();
				strobeSirenPage?.Dispose();
				audioClipsPage?.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Stacks three rows: the dismissible warning bar on top, then the tab bar with the
		/// notification icon and label, then the content panel for the selected page.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ActionManagerUserControl));
			tableLayoutPanel1 = new TableLayoutPanel();
			contentPanel = new Panel();
			warningBar = new TableLayoutPanel();
			pictureBox1 = new PictureBox();
			warningText = new Label();
			clearBar = new PictureBox();
			tableLayoutPanel2 = new TableLayoutPanel();
			notificationIcon = new PictureBox();
			tabLinkBar = new TabLinkBar();
			notificationLabel = new SmartLinkLabel();
			tableLayoutPanel1.SuspendLayout();
			warningBar.SuspendLayout();
			((ISupportInitialize)pictureBox1).BeginInit();
			((ISupportInitialize)clearBar).BeginInit();
			tableLayoutPanel2.SuspendLayout();
			((ISupportInitialize)notificationIcon).BeginInit();
			SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			tableLayoutPanel1.BackColor = Color.White;
			resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
			tableLayoutPanel1.Controls.Add(contentPanel, 0, 2);
			tableLayoutPanel1.Controls.Add(warningBar, 0, 0);
			tableLayoutPanel1.Controls.Add(tableLayoutPanel2, 0, 1);
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// contentPanel
			// 
			contentPanel.BackColor = Color.White;
			resources.ApplyResources(contentPanel, "contentPanel");
			contentPanel.Name = "contentPanel";
			// 
			// warningBar
			// 
			warningBar.BackColor = Color.White;
			resources.ApplyResources(warningBar, "warningBar");
			warningBar.Controls.Add(pictureBox1, 0, 0);
			warningBar.Controls.Add(warningText, 1, 0);
			warningBar.Controls.Add(clearBar, 2, 0);
			warningBar.Name = "warningBar";
			// 
			// pictureBox1
			// 
			resources.ApplyResources(pictureBox1, "pictureBox1");
			pictureBox1.Image = Resources.Warning_16x16;
			pictureBox1.Name = "pictureBox1";
			pictureBox1.TabStop = false;
			// 
			// warningText
			// 
			resources.ApplyResources(warningText, "warningText");
			warningText.Name = "warningText";
			// 
			// clearBar
			// 
			resources.ApplyResources(clearBar, "clearBar");
			clearBar.Image = Resources.Clear_16x16;
			clearBar.Name = "clearBar";
			clearBar.TabStop = false;
			// 
			// tableLayoutPanel2
			// 
			tableLayoutPanel2.BackColor = Color.White;
			resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
			tableLayoutPanel2.Controls.Add(tabLinkBar, 0, 0);
			tableLayoutPanel2.Controls.Add(notificationIcon, 1, 0);
			tableLayoutPanel2.Controls.Add(notificationLabel, 2, 0);
			tableLayoutPanel2.Name = "tableLayoutPanel2";
			// 
			// notificationIcon
			// 
			resources.ApplyResources(notificationIcon, "notificationIcon");
			notificationIcon.Image = Resources.Info_16x16;
			notificationIcon.Name = "notificationIcon";
			notificationIcon.TabStop = false;
			// 
			// tabLinkBar
			// 
			resources.ApplyResources(tabLinkBar, "tabLinkBar");
			tabLinkBar.Name = "tabLinkBar";
			// 
			// notificationLabel
			// 
			notificationLabel.ActiveLinkColor = Color.FromArgb(0, 130, 181);
			resources.ApplyResources(notificationLabel, "notificationLabel");
			notificationLabel.LinkColor = Color.FromArgb(0, 157, 220);
			notificationLabel.MarkupText = "The action preset list has been updated. To see the changes in Rules, [click to refresh].";
			notificationLabel.Name = "notificationLabel";
			notificationLabel.TabStop = true;
			notificationLabel.UseCompatibleTextRendering = true;
			// 
			// ActionManagerUserControl
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			BackColor = Color.White;
			Controls.Add(tableLayoutPanel1);
			Name = "ActionManagerUserControl";
			tableLayoutPanel1.ResumeLayout(false);
			warningBar.ResumeLayout(false);
			warningBar.PerformLayout();
			((ISupportInitialize)pictureBox1).EndInit();
			((ISupportInitialize)clearBar).EndInit();
			tableLayoutPanel2.ResumeLayout(false);
			tableLayoutPanel2.PerformLayout();
			((ISupportInitialize)notificationIcon).EndInit();
			ResumeLayout(false);
		}
	}
}
