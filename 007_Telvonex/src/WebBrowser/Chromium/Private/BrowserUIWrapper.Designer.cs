using System;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using Telvonex.OptimizerCommon.UI;
using Telvonex.OptimizerCommon.UI.Elements;
using Telvonex.OptimizerCommon.UI.Util;
using Telvonex.LoggerRegistryConfig;
using Telvonex.WebBrowser.Properties;
using CefSharp;
using System.Security.Cryptography.X509Certificates;
using System.ComponentModel;

namespace Telvonex.WebBrowser.Chromium.Private
{
	internal class BrowserUIWrapper : UserControl, ISupportTheme, IJsDialogHandler, IRequestHandler
	{
		public event EventHandler OnRefreshRequested;

		/// <summary>
		/// The preconfigured browser security options
		/// </summary>
		public BrowserSecurityOptions SecurityOptions { get; set; }

		/// <summary>
		/// Readonly browser state
		/// </summary>
		public BrowserState State { get; private set; }

		/// <summary>
		/// Readonly suppressed cert status for logging
		/// </summary>
		public CertStatus SuppressedCertStatus { get; private set; }

		private Theme theme = new Theme();
		private Credentials credentials;
		private string pinnedServerCertificatePublicKey;

		#region Children controls
		private System.Windows.Forms.Control browserControl;
		private NotificationBarContainer notificationContainer;
		private AuthenticationBar authenticationBar;

		private IContainer components;
		private PictureBox progressPictureBox;
		private Label errorLabel;
		private Panel errorPanel;
		private Label titleLabel;
		private PictureBox iconPictureBox;
		private TableLayoutPanel tableLayoutPanel;
		private Panel browserAreaPanel;
		private TableLayoutPanel tableLayoutPanel1;
		#endregion

		public BrowserUIWrapper(System.Windows.Forms.Control browserControl)
		{
			InitializeComponent();

			this.browserControl = browserControl;
			notificationContainer = new NotificationBarContainer()
			{
				Dock = DockStyle.Fill,
				TabIndex = 1
			};

			tableLayoutPanel.Controls.Add(notificationContainer, 0, 0);
			browserAreaPanel.Controls.Add(browserControl);
			progressPictureBox.Image = GetLoaderIcon(theme);
			iconPictureBox.Image = Resources.Info_32x32;

			SetState(BrowserState.Initialized);
		}

		public void ApplyTheme(Theme theme)
		{
			this.theme = theme;

			BackColor = theme.BackColor;
			errorPanel.BackColor = theme.ThemeHint == ThemeHint.Dark ? DraraDex.Grey9 : DraraDex.Grey1;

			iconPictureBox.Image = ImageManipulator.Colorize(iconPictureBox.Image, theme.ForeColor);
			titleLabel.ForeColor = theme.ForeColor;
			errorLabel.ForeColor = theme.ForeColor;
			progressPictureBox.BackColor = theme.BackColor;
			UpdatePictureBoxImage(theme);
		}

		public void SetState(BrowserState state, string message = null, string caption = null)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new Action<BrowserState, string, string>(SetState), state, message, caption);
				return;
			}

			Log.Debug(@"Browser state: {0}", state.ToString());

			State = state;

			switch (State)
			{
				case BrowserState.Initialized:
				case BrowserState.Aborted:
					browserControl.Dock = DockStyle.None;
					browserControl.Size = new System.Drawing.Size(1, 1);
					errorPanel.Visible = false;
					progressPictureBox.Visible = false;
					break;

				case BrowserState.Loading:
					browserControl.Dock = DockStyle.None;
					browserControl.Size = new System.Drawing.Size(1, 1);
					errorPanel.Visible = false;
					UpdatePictureBoxImage(theme);
					progressPictureBox.Visible = true;
					break;

				case BrowserState.Loaded:
					errorPanel.Visible = false;
					progressPictureBox.Visible = false;
					browserControl.Dock = DockStyle.Fill;
					break;

				case BrowserState.Error:
					titleLabel.Text = !String.IsNullOrEmpty(caption) ? caption : Resources.ErrorLoadingContent;
					errorLabel.Text = message;
					errorPanel.Visible = true;
					UpdatePictureBoxImage(theme);
					progressPictureBox.Visible = true;
					browserControl.Dock = DockStyle.None;
					browserControl.Size = new System.Drawing.Size(1, 1);
					break;

				default:
					break;
			}

			if (state == BrowserState.Loading || state == BrowserState.Aborted)
			{
				notificationContainer.ClearNotificationBars();
			}
		}

		#region IJsDialogHandler
		public bool OnBeforeUnloadDialog(IWebBrowser chromiumWebBrowser, IBrowser browser, string messageText, bool isReload, IJsDialogCallback callback) { return false; }
		public void OnDialogClosed(IWebBrowser chromiumWebBrowser, IBrowser browser) {}
		public bool OnJSDialog(IWebBrowser chromiumWebBrowser, IBrowser browser, string originUrl, CefJsDialogType dialogType, string messageText, string defaultPromptText, IJsDialogCallback callback, ref bool suppressMessage)
		{
			return  PromptUser(dialogType, messageText, defaultPromptText, callback);
		}
		public void OnResetDialogState(IWebBrowser chromiumWebBrowser, IBrowser browser) {}
		#endregion

		public void SetCredentials(Credentials credentials)
		{
			this.credentials = credentials;
		}

		public void PinServerCertificate(string publicKey)
		{
			pinnedServerCertificatePublicKey = publicKey;
		}

		#region IRequestHandler
		bool IRequestHandler.OnBeforeBrowse(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
		{
			if (isRedirect && !String.IsNullOrEmpty(browserControl.Address) && browserControl.Address.StartsWith("https://", StringComparison.OrdinalIgnoreCase) && request.Url.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
			{
				Log.Warn(@"Blocked insecure HTTPS to HTTP redirect from " + browserControl.Address + " to " + request.Url);
				if (frame.IsMain)
				{
					SetState(BrowserState.Error, Resources.ErrorInsecureRedirection);
				}
				return true;
			}

			return false;
		}

		IResourceRequestHandler IRequestHandler.GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling)
		{
			return null;
		}

		bool IRequestHandler.OnOpenUrlFromTab(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, WindowOpenDisposition targetDisposition, bool userGesture)
		{
			return OnOpenUrlFromTab(browserControl, browser, frame, targetUrl, targetDisposition, userGesture);
		}

		bool IRequestHandler.OnCertificateError(IWebBrowser browserControl, IBrowser browser, CefErrorCode errorCode, string requestUrl, ISslInfo sslInfo, IRequestCallback callback)
		{
			if (!callback.IsDisposed)
			{
				using (callback)
				{
					bool allowed;

					if (!String.IsNullOrEmpty(pinnedServerCertificatePublicKey))
					{
						allowed = sslInfo.X509Certificate.GetPublicKeyString().Equals(pinnedServerCertificatePublicKey);
						if (!allowed)
						{
							SuppressedCertStatus = CertStatus.AuthorityInvalid;
							Log.Error("Certificate's public key doesn't match the pinned key");
						}
					}
					else
					{
						SuppressedCertStatus = sslInfo.CertStatus;

						if (SuppressedCertStatus.HasFlag(CertStatus.CommonNameInvalid))
						{
							if (SecurityOptions.HasFlag(BrowserSecurityOptions.SuppressCommonNameValidation))
							{
								SuppressedCertStatus &= ~CertStatus.CommonNameInvalid;
							}
							else
							{
								Log.Error($"Certificate name mismatch for {requestUrl} (can be suppressed)");
							}
						}

						if (SuppressedCertStatus.HasFlag(CertStatus.AuthorityInvalid))
						{
							if (SecurityOptions.HasFlag(BrowserSecurityOptions.SuppressAuthorityValidation))
							{
								SuppressedCertStatus &= ~CertStatus.AuthorityInvalid;
							}
							else
							{
								Log.Error($"Certificate chain errors for {requestUrl} (can be suppressed)");
							}
						}

						if (SuppressedCertStatus == CertStatus.None)
						{
							allowed = true;
						}
						else
						{
							Log.Error($"Certificate policy errors for {requestUrl}: {SuppressedCertStatus}");
							allowed = false;
						}
					}

					callback.Continue(allowed);
					return allowed;
				}
			}

			return false;
		}

		bool IRequestHandler.GetAuthCredentials(IWebBrowser browserControl, IBrowser browser, string originUrl, bool isProxy, string host, int port, string realm, string scheme, IAuthCallback callback)
		{
			if (!TryGetCredentials(host, out var username, out var password))
			{
				AskUserForCredentials(realm, callback);
			}
			else
			{
				callback.Continue(username, password);
				callback.Dispose();
			}

			return true;
		}

		bool IRequestHandler.OnSelectClientCertificate(IWebBrowser browserControl, IBrowser browser, bool isProxy, string host, int port, X509Certificate2Collection certificates, ISelectClientCertificateCallback callback)
		{
			return OnSelectClientCertificate(browserControl, browser, isProxy, host, port, certificates, callback);
		}

		void IRequestHandler.OnDocumentAvailableInMainFrame(IWebBrowser chromiumWebBrowser, IBrowser browser) { }
		void IRequestHandler.OnRenderViewReady(IWebBrowser browserControl, IBrowser browser) { }
		void IRequestHandler.OnRenderProcessTerminated(IWebBrowser browserControl, IBrowser browser, CefTerminationStatus status, int exitCode, string message) { }
		#endregion

		#region IRequestHandler virtual
		//Can/should be overriden to handle urls appropriately (i.e. popups)
		protected virtual bool OnOpenUrlFromTab(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, WindowOpenDisposition targetDisposition, bool userGesture)
		{
			return false;
		}

		//Override to use client certificate from the smart card
		protected virtual bool OnSelectClientCertificate(IWebBrowser browserControl, IBrowser browser, bool isProxy, string host, int port, X509Certificate2Collection certificates, ISelectClientCertificateCallback callback)
		{
			callback.Dispose();
			return false;
		}
		#endregion

		private bool TryGetCredentials(string host, out string username, out string password)
		{
			username = null;
			password = null;

			if (credentials == null)
			{
				return false;
			}

			if (credentials.Host != host)
			{
				return false;
			}

			if (string.IsNullOrEmpty(credentials.Username) && string.IsNullOrEmpty(credentials.Password))
			{
				return false;
			}

			username = credentials.Username;
			password = credentials.Password;
			return true;
		}

		private bool PromptUser(CefJsDialogType dialogType, string messageText, string defaultPromptText, IJsDialogCallback callback)
		{
			if (InvokeRequired)
			{
				return (bool)Invoke(new Func<CefJsDialogType, string, string, IJsDialogCallback, bool>(PromptUser), dialogType, messageText, defaultPromptText, callback);
			}

			var notificationBar = new NotificationBar(Resources.Close_16x16);
			notificationBar.ApplyTheme(new Theme() { BackColor = DraraDex.Yellow1, ForeColor = DraraDex.Grey7, BorderColor = theme.BorderColor });
			notificationBar.Icon = Resources.Info_16x16;

			messageText = messageText.Trim().Replace('\n', ' ');
			var endsWithSentenceTerminator = messageText.EndsWith(".") || messageText.EndsWith("!") || messageText.EndsWith("?");
			notificationBar.Info = messageText;
			notificationBar.Info += endsWithSentenceTerminator ? "  " : ".  ";
			notificationBar.Info += dialogType == CefJsDialogType.Confirm ? Resources.NotificationBarYes : Resources.NotificationBarOkay;
			notificationBar.EnableUserInput = dialogType == CefJsDialogType.Prompt;
			notificationBar.UserInput = defaultPromptText;

			notificationBar.OnLinkClicked += (s, e) =>
			{
				callback.Continue(true, notificationBar.UserInput);
				callback.Dispose();
				notificationContainer.HideNotificationBar(s as NotificationBar);
			};
			notificationBar.OnClose += (s, e) =>
			{
				callback.Continue(false);
				callback.Dispose();
				notificationContainer.HideNotificationBar(s as NotificationBar);
			};

			notificationContainer.ShowNotificationBar(notificationBar);

			return /* handled */ true;
		}

		private void AskUserForCredentials(string resource, IAuthCallback callback)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new Action<string, IAuthCallback>(AskUserForCredentials), resource, callback);
				return;
			}

			if (authenticationBar != null)
			{
				callback.Cancel();
				callback.Dispose();
				return;
			}

			authenticationBar = new AuthenticationBar(resource);
			authenticationBar.ApplyTheme(theme);
			authenticationBar.OnClose += (s, e) =>
			{
				callback.Continue(authenticationBar.UserName, authenticationBar.Password);
				callback.Dispose();
				notificationContainer.HideNotificationBar(s as Control);
				authenticationBar = null;
			};
			authenticationBar.OnCancel += (s, e) =>
			{
				callback.Cancel();
				callback.Dispose();
				notificationContainer.HideNotificationBar(s as Control);
				authenticationBar = null;
			};
			notificationContainer.ShowNotificationBar(authenticationBar);
		}

		private void UpdatePictureBoxImage(Theme theme)
		{
			if (State == BrowserState.Loading)
			{
				progressPictureBox.Image = GetLoaderIcon(theme);
			}
			else
			{
				progressPictureBox.Image = ImageManipulator.Colorize(GetRefreshIcon(), theme.ThemeHint == ThemeHint.Dark ? Color.White : DraraDex.Grey7);
			}
		}

		private Image GetLoaderIcon(Theme theme)
		{
			if (theme.ThemeHint == ThemeHint.Dark)
			{
				return Resources.LoaderDarkTheme;
			}
			else
			{
				return Resources.Loader;
			}
		}

		private Image GetRefreshIcon()
		{
			return Resources.Refresh_32x32;
		}

		private void ProgressPictureBox_Click(object sender, EventArgs e)
		{
			if (State == BrowserState.Error)
			{
				OnRefreshRequested?.Invoke(this, EventArgs.Empty);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			if (disposing && notificationContainer != null)
			{
				notificationContainer.Dispose();
			}

			if (disposing && authenticationBar != null)
			{
				authenticationBar.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BrowserUIWrapper));
			this.progressPictureBox = new System.Windows.Forms.PictureBox();
			this.errorLabel = new System.Windows.Forms.Label();
			this.errorPanel = new System.Windows.Forms.Panel();
			this.iconPictureBox = new System.Windows.Forms.PictureBox();
			this.titleLabel = new System.Windows.Forms.Label();
			this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.browserAreaPanel = new System.Windows.Forms.Panel();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			((System.ComponentModel.ISupportInitialize)(this.progressPictureBox)).BeginInit();
			this.errorPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).BeginInit();
			this.tableLayoutPanel.SuspendLayout();
			this.browserAreaPanel.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// progressPictureBox
			// 
			resources.ApplyResources(this.progressPictureBox, "progressPictureBox");
			this.progressPictureBox.Name = "progressPictureBox";
			this.progressPictureBox.TabStop = false;
			this.progressPictureBox.Click += new System.EventHandler(this.ProgressPictureBox_Click);
			// 
			// errorLabel
			// 
			this.tableLayoutPanel1.SetColumnSpan(this.errorLabel, 4);
			resources.ApplyResources(this.errorLabel, "errorLabel");
			this.errorLabel.Name = "errorLabel";
			// 
			// errorPanel
			// 
			resources.ApplyResources(this.errorPanel, "errorPanel");
			this.errorPanel.BackColor = System.Drawing.Color.WhiteSmoke;
			this.errorPanel.Controls.Add(this.tableLayoutPanel1);
			this.errorPanel.Name = "errorPanel";
			// 
			// iconPictureBox
			// 
			resources.ApplyResources(this.iconPictureBox, "iconPictureBox");
			this.iconPictureBox.Name = "iconPictureBox";
			this.iconPictureBox.TabStop = false;
			// 
			// titleLabel
			// 
			resources.ApplyResources(this.titleLabel, "titleLabel");
			this.titleLabel.Name = "titleLabel";
			// 
			// tableLayoutPanel
			// 
			resources.ApplyResources(this.tableLayoutPanel, "tableLayoutPanel");
			this.tableLayoutPanel.Controls.Add(this.browserAreaPanel, 0, 1);
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			// 
			// browserAreaPanel
			// 
			this.browserAreaPanel.Controls.Add(this.errorPanel);
			this.browserAreaPanel.Controls.Add(this.progressPictureBox);
			resources.ApplyResources(this.browserAreaPanel, "browserAreaPanel");
			this.browserAreaPanel.Name = "browserAreaPanel";
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.titleLabel, 2, 0);
			this.tableLayoutPanel1.Controls.Add(this.iconPictureBox, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.errorLabel, 0, 1);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// BrowserUIWrapper
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.tableLayoutPanel);
			this.Name = "BrowserUIWrapper";
			((System.ComponentModel.ISupportInitialize)(this.progressPictureBox)).EndInit();
			this.errorPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).EndInit();
			this.tableLayoutPanel.ResumeLayout(false);
			this.browserAreaPanel.ResumeLayout(false);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);

		}
	}
}
