using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.UI.Util;
using Telvonex.OptimizerCommon.Util;
using CameraAssistantExtension.Properties;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using VideoOS.Platform;

namespace CameraAssistantExtension.PasswordManagement.Forms
{
	internal partial class PasswordManagerUserControl : UserControl
	{
		private DeviceListManager deviceListManager;
		private ProgressViewWindow progressView;
		private CancellationTokenSource cancellationTokenSource;
		private bool isInProgress = false;
		private bool showRefreshPrompt = false;

		/// <summary>
		/// The links to display for further description of the passwords functionality.
		/// </summary>
		private static readonly List<string> DetailsLinks = new List<string>()
		{
			Definitions.TelvonexDeviceManagerManualUrl, Definitions.TelvonexDeviceManagerExtendManualUrl,
			Definitions.TelvonexOSHardeningGuideUrl
		};

		/// <summary>
		/// The main constructor for the user control. This is where we track that the 
		/// dialog has been opened and kick off the initial device finding.
		/// </summary>
		[Localizable(false)]
		public PasswordManagerUserControl()
		{
			Tracker.Instance.TrackEvent("Account Management Opened");
			InitializeComponent();
			SetAppearance();
			accountDonut.Visible = false;
			accountDonutLegend.Visible = false;
			// The spinner host is shown again here because SetAppearance hides it. It stays
			// visible until DisplayDeviceAccountInfo swaps it for the donut.
			elementHost1.Visible = true;
			// Loading is fire-and-forget. Failures are reported through Track, not thrown into the
			// constructor.
			LoadDevicesAsync().Track(Tracker.Instance, "Load devices");
		}

		[Localizable(false)]
		public void PromptRefresh()
		{
			// The check runs later on the UI thread through BeginInvoke. That lets this be called
			// from any thread, and showRefreshPrompt is read on the same thread that sets it.
			BeginInvoke(new Action(() =>
			{
				// this will only prompt the user if the password reset has been 
				// completed since the dialog was opened
				if (this.showRefreshPrompt)
				{
					DialogResult dialogResult = MessageBox.Show(Resources.PasswordResetRefreshPromptDescription,
						Resources.PasswordResetNode, MessageBoxButtons.YesNo);
					if (dialogResult == DialogResult.Yes)
					{
						// The F5 keystroke goes to whichever window has focus when the message box
						// closes.
						SendKeys.SendWait("{F5}");
					}
				}
			}));
		}

		/// <summary>
		/// Set the look of the UI, including all control colors and fonts. Also set various flags to 
		/// create the initial visible state of the dialog, and sets up the expando/collapso 
		/// behavior of the details pane. 
		/// </summary>
		private void SetAppearance()
		{
			Color color = DraraDex.Grey10;

			// header
			headerText.ForeColor = color;
			headerImage.Image = ImageManipulator.Colorize(Resources.Key_48x48, color);

			// expandable info panel and links
			expandLink.Text = Resources.PasswordResetDetailedDescriptionHeader;
			expandLink.LinkColor = color;
			expandLink.ActiveLinkColor = Color.Black;
			expandLink.LinkBehavior = LinkBehavior.NeverUnderline;

			displayProgressLink.Visible = false;
			displayProgressLink.Text = Resources.PasswordResetShowDeviceDetails;
			displayProgressLink.LinkColor = DraraDex.Blue4;
			displayProgressLink.ActiveLinkColor = DraraDex.Blue5;
			displayProgressLink.LinkBehavior = LinkBehavior.HoverUnderline;

			// info label
			infoTextMain.ForeColor = color;
			infoTextMain.MarkupText = string.Format(Resources.PasswordResetInfo, DeviceListManager.AccountName);
			infoTextMain.LinkBehavior = LinkBehavior.HoverUnderline;
			infoTextMain.LinkClicked += (o, e) => Process.Start(Definitions.TelvonexOSHardeningGuideUrl);

			// expanded info label
			infoTextExpanded.ForeColor = color;
			infoTextExpanded.MarkupText = string.Format(Resources.PasswordResetDetailedDescription, DeviceListManager.AccountName);
			infoTextExpanded.LinkBehavior = LinkBehavior.HoverUnderline;
			infoTextExpanded.LinkClicked += (o, e) =>
			{
				// ClickedLinkIndex is used as an index into DetailsLinks. The links in the
				// PasswordResetDetailedDescription markup must therefore appear in the same order
				// as that list, and a fourth link would index out of range.
				Process.Start(DetailsLinks[infoTextExpanded.ClickedLinkIndex]);
			};

			// expandable info panel background
			infoTextExpandedPanel.BackColor = DraraDex.Grey3;

			// donut chart of all devices
			infoTextMain.ForeColor = color;
			accountDonutLabel.ForeColor = color;

			// result state
			resultHeader.ForeColor = color;
			resultText.ForeColor = color;

			// progress indicators
			accountDonut.SetTextColor(color);
			marqueeBar.Visible = false;
			marqueeBar.BackColor = DraraDex.Grey3;
			marqueeBar.ForeColor = DraraDex.Blue4;
			ToggleExpandInfo(false);
			progressPanel.Visible = false;
			progressDonut.Palette = new Color[]
			{
				DraraDex.Green,
				DraraDex.Red,
				DraraDex.Grey3
			};

			// reset button
			resetButton.Text = Resources.PasswordResetBtnText;
			resetButton.Cursor = Cursors.Hand;
			UpdateResetButtonUI(false);

			// legend
			legendHasXProtect.BackColor = DraraDex.Green;
			legendNoXProtect.BackColor = DraraDex.Grey7;
			legendUnavailable.BackColor = DraraDex.Grey3;
			legendHasXProtectText.Text = Resources.PasswordResetLegendHasAccount;
			legendNoXProtectText.Text = Resources.PasswordResetLegendNoAccount;
			legendUnavailableText.Text = Resources.PasswordResetLegendDeviceUnavailable;

			accountDonut.Palette = new Color[]
			{
				DraraDex.Green,
				DraraDex.Grey7,
				DraraDex.Grey3
			};
			accountDonut.DisplayText = true;
			accountDonut.Thickness = 20;

			elementHost1.Visible = false;
			ToggleExpandInfo(false);
		}

		private void UpdateResetButtonUI(bool enable)
		{
			resetButton.Enabled = enable;
			resetButton.BackColor = enable ? DraraDex.Blue4 : DraraDex.Grey3;
			resetButton.ForeColor = enable ? Color.White : DraraDex.Grey7;
			resetButton.FlatAppearance.BorderSize = 0;
			resetButton.Image = ImageManipulator.Colorize(Resources.Refresh_24x24, enable ? Color.White : DraraDex.Grey7);
		}

		/// <summary>
		/// Toggle between expanded and collapsed state for expandable info block.
		/// </summary>
		private void ExpandInfo(object sender, EventArgs e)
		{
			try
			{
				ToggleExpandInfo(!infoTextExpanded.Visible);
			}
			catch (Exception ex)
			{
				Tracker.Instance.TrackException(ex);
			}
		}

		private void ToggleExpandInfo(bool expand)
		{
			infoTextExpanded.Visible = expand;

			//Change the expand link to the right icon
			Image image = expand ? Resources.ExpandLess_24x24 : Resources.ExpandMore_24x24;
			expandImage.Image = ImageManipulator.Colorize(image, DraraDex.Grey7);
		}

		/// <summary>
		/// This method runs the Find Devices routine, creates the list of AccountManagerDevices,
		/// and then kicks off the code to update the UI to its first state.
		/// </summary>
		private async Task LoadDevicesAsync()
		{
			await FindDevicesAsync();
			DisplayDeviceAccountInfo();
			displayProgressLink.Visible = true;
			marqueeBar.Visible = true;
			UpdateProgress();
			// Handlers are attached only after loading has finished. Clicks before then do
			// nothing, so no handler can reach deviceListManager before it is assigned.
			deviceListManager.OnNewProgress += DeviceListManager_OnNewProgress;
			resetButton.Click += ResetPasswords;
			displayProgressLink.Click += DisplayProgressWindow;
			expandLink.Click += ExpandInfo;
		}
		/// <summary>
		/// This method finds all devices, and then creates an account manager device for them.
		/// </summary>
		private async Task FindDevicesAsync()
		{
			// Device discovery runs on a worker thread so the spinner keeps animating while
			// FindAll blocks.
			var deviceFinder = new DeviceFinder(false, false);
			await Task.Run(() =>
			{
				IList<Device> devices;
				try
				{
					devices = deviceFinder.FindAll("/", false);
					deviceListManager = new DeviceListManager(devices);
				}
				catch (Exception ex)
				{
					// only track the error if logged into XProtect
					if (EnvironmentManager.Instance.ApplicationLoggedOn)
					{
						Tracker.Instance.TrackError("Account Management Init Devices Error", ex);
					}
					devices = new List<Device>();
					deviceListManager = new DeviceListManager(devices);
				}
			});
		}

		/// <summary>
		/// This method displays the donut chart that indicates how many cameras have the account
		/// created already.
		/// </summary>
		private void DisplayDeviceAccountInfo()
		{
			int numTotal = deviceListManager.ProgressDataList.Count();
			// Only supported devices count toward either slice. The rest of numTotal is drawn in
			// the third palette colour, which the legend shows as unavailable. For example, with
			// 10 devices, 4 with the account and 3 without, 3 are shown as unavailable.
			int numHasXProtectAccount = deviceListManager.ProgressDataList.Count(p => p.User == DeviceListManager.AccountName && p.IsSupported);
			int numNoXProtectAccount = deviceListManager.ProgressDataList.Count(p => p.User != DeviceListManager.AccountName && p.IsSupported);
			accountDonut.UpdateProgress(numHasXProtectAccount, numNoXProtectAccount, numTotal);
			elementHost1.Visible = false;
			accountDonut.Visible = true;
			accountDonutLegend.Visible = true;
		}

		/// <summary>
		/// This is the event handler code to react to progress being updated within the device list manager.
		/// </summary>
		private void DeviceListManager_OnNewProgress(object sender, EventArgs e)
		{
			try
			{
				if (InvokeRequired)
				{
					// Progress events can arrive on worker threads. The handler re-posts itself to
					// the UI thread so that UpdateProgress only touches controls there.
					// BeginInvoke does not wait, so the reporting thread is never held up by UI
					// work.
					BeginInvoke(new EventHandler(DeviceListManager_OnNewProgress), new object[] { sender, e });
				}
				else
				{
					UpdateProgress();
				}
			}
			catch (Exception ex)
			{
				Tracker.Instance.TrackException(ex);
			}
		}

		/// <summary>
		/// This method reads from the account manager devices to update the progress status in the UI 
		/// while the code is running.
		/// </summary>
		private void UpdateProgress()
		{
			try
			{
				if (IsDisposed)
				{
					return;
				}
				progressPanel.Visible = true;
				// Counts cover only selected devices. Canceled errors are left out of numError, so
				// canceled devices show as remaining rather than failed.
				List<ProgressDataItem> progressDataList = deviceListManager.ProgressDataList.Where(p => p.IsSelected).ToList();
				var numSuccess = progressDataList.Count(p => p.ProgressStatus == ProgressStatus.Done);
				var numError = progressDataList.Count(p => p.ProgressStatus == ProgressStatus.Error && p.Error != ErrorType.ErrorCanceled);
				// The button stays enabled while any selected device is not Done. With nothing
				// selected, 0 equals 0 and the button is disabled.
				UpdateResetButtonUI(numSuccess != progressDataList.Count());
				progressDonut.UpdateProgress(numSuccess, numError, progressDataList.Count());
				// When all selected devices are Done and no run is active, the header is left as
				// it is, so the text set by DisplayFinalResults stays visible.
				if (this.isInProgress)
				{
					resultHeader.Text = Properties.Resources.PasswordResetResultInProgress;
				}
				else if (numSuccess != progressDataList.Count())
				{
					resultHeader.Text = Properties.Resources.PasswordResetResultReady;
				}
				SetResultText(progressDataList.Count(), numSuccess);
				DisplayDeviceAccountInfo();
			}
			catch (InvalidOperationException)
			{
				// these exceptions happen if the dialog is closed while running tasks
			}
		}

		/// <summary>
		/// This method displays the device by device account management progress window.
		/// </summary>
		private void DisplayProgressWindow(object sender, EventArgs args)
		{
			try
			{
				Tracker.Instance.TrackEvent("Account Management Device Details Opened");
				// The window is created on demand and reused until it is disposed. It is bound to
				// the live list, so it reflects a run in progress.
				if (progressView == null || progressView.IsDisposed)
				{
					progressView = new ProgressViewWindow();
					progressView.BindProgressData(deviceListManager.ProgressDataList);
				}
				progressView.ShowDialog();
				// ShowDialog blocks until the window closes. The refresh afterwards picks up
				// selection changes made in the window.
				UpdateProgress();
			}
			catch (Exception ex)
			{
				Tracker.Instance.TrackException(ex);
			}
		}

		/// <summary>
		/// Handler for when the user clicks on Rotate Password button.
		/// </summary>
		[Localizable(false)]
		private void ResetPasswords(object sender, EventArgs e)
		{
			ResetPasswordsAndDisplayResultsAsync().Track(Tracker.Instance, "Reset Passwords");
		}

		/// <summary>
		/// Resets the passwords of the selected devices and displays the results.
		/// </summary>
		/// <returns>The task to reset passwords.</returns>
		[Localizable(false)]
		private async Task ResetPasswordsAndDisplayResultsAsync()
		{
			IDictionary<string, double> properties = new Dictionary<string, double>
			{
				{ "DeviceCount", deviceListManager.ProgressDataList.Count },
				{ "SelectedDeviceCount", deviceListManager.ProgressDataList.Count(p => p.IsSelected) }
			};
			Tracker.Instance.TrackEvent("Account Management Reset Passwords Clicked", null, properties);

			cancellationTokenSource = new CancellationTokenSource();
			var ct = cancellationTokenSource.Token;
			marqueeBar.Start();
			resultHeader.Text = Properties.Resources.PasswordResetResultInProgress;
			resetButton.Text = Resources.CancelButton;
			// The same button becomes Cancel while running. The finally block swaps the handlers
			// back, so the button never carries both at once.
			resetButton.Click -= ResetPasswords;
			resetButton.Click += CancelResetPasswords;
			try
			{
				isInProgress = true;
				await deviceListManager.ResetPasswordsAsync(ct);
				// The outcome is taken from the token, not from an exception. A run that returns
				// normally after Cancel is still reported as Canceled.
				DisplayFinalResults(ct.IsCancellationRequested ? ResetPasswordsResult.Canceled : ResetPasswordsResult.Done);
			}
			catch (Exception)
			{
				DisplayFinalResults(ResetPasswordsResult.Error);
				// Rethrowing lets the Track wrapper in ResetPasswords record the failure after the
				// header already shows the error.
				throw;
			}
			finally
			{
				this.isInProgress = false;
				resetButton.Click += ResetPasswords;
				resetButton.Click -= CancelResetPasswords;
				resetButton.Text = Resources.PasswordResetBtnText;
				DisplayDeviceAccountInfo();
				marqueeBar.Stop(false);
				// After any run, including a canceled or failed one, PromptRefresh will offer the
				// reload.
				this.showRefreshPrompt = true;
			}
		}

		/// <summary>
		/// Handler for when the user clicks Cancel button. This button is shown while the account creation process 
		/// is running.
		/// </summary>
		[Localizable(false)]
		private void CancelResetPasswords(object sender, EventArgs e)
		{
			try
			{
				cancellationTokenSource.Cancel();
				resetButton.Text = Resources.PasswordResetCancellingText;
				// The button stays disabled until the run unwinds. The finally block restores its
				// text, and the next UpdateProgress sets its enabled state again.
				UpdateResetButtonUI(false);
			}
			catch (Exception ex)
			{
				Tracker.Instance.TrackException(ex);
			}
		}

		private void SetResultText(int numTotal, int numSuccess)
		{
			// PasswordResetStatusText takes the success count first and the selected total second.
			resultText.Text = string.Format(Properties.Resources.PasswordResetStatusText, numSuccess, numTotal);
		}

		[Localizable(false)]
		private void DisplayFinalResults(ResetPasswordsResult result)
		{
			switch (result)
			{
				case ResetPasswordsResult.Done:
					resultHeader.Text = Resources.PasswordResetResultSuccess;
					break;
				case ResetPasswordsResult.Canceled:
					resultHeader.Text = Resources.PasswordResetResultCancelled;
					break;
				case ResetPasswordsResult.Error:
					resultHeader.Text = Resources.PasswordResetResultError;
					break;
			}

			IDictionary<string, string> properties = new Dictionary<string, string>
			{
				{ "PasswordResetResult", result.ToString() },
				{ "Devices", GetResetPasswordDevicesAsJsonString() }
			};

			IDictionary<string, double> metrics = new Dictionary<string, double>
			{
				{ "SuccessCount", deviceListManager.ProgressDataList.Count(p => p.ProgressStatus == ProgressStatus.Done) },
				{ "FailedCount", deviceListManager.ProgressDataList.Count(p => p.ProgressStatus == ProgressStatus.Error
					&& p.Error != ErrorType.ErrorCanceled) }
			};

			Tracker.Instance.TrackEvent("Account Management Reset Passwords Done", properties, metrics);
		}

		[Localizable(false)]
		private string GetResetPasswordDevicesAsJsonString()
		{
			var devices = deviceListManager.ProgressDataList
										   .Where(p => p.ProgressStatus == ProgressStatus.Done || p.ProgressStatus == ProgressStatus.Error)
										   .Select(p =>
										   {
											   // The operation type is decided from the device's
											   // user name as read at reporting time.
											   var operationType = p.Device.UserName == DeviceListManager.AccountName ? "PasswordRotation" : "AccountCreation";
											   return new Dictionary<string, string>
											   {
												   { "Fqid", HashUtil.GetHashedId(p.Device.Id) },
												   { "OperationType", operationType },
												   { "Status", Enum.GetName(typeof(ProgressStatus), p.ProgressStatus) }
											   };
										   });
			return JsonConvert.SerializeObject(devices, Formatting.None);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The progress window and token source are not in components, so they are disposed
				// here explicitly.
				components?.Dispose();
				progressView?.Dispose();
				cancellationTokenSource?.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
