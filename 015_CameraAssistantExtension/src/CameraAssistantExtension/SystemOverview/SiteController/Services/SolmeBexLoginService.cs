namespace CameraAssistantExtension.SystemOverview.SiteController.Services
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    using Telvonex.LoggerRegistryConfig;
    using Telvonex.OptimizerCommon;
    using Telvonex.OptimizerCommon.Administration;
    using Telvonex.WebBrowser.Client;

    using CameraAssistantExtension.Properties;
    using CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Login;

    using Newtonsoft.Json;

    /// <inheritdoc cref="ISolmeBexLoginService" />
    [Localizable(false)]
    internal class SolmeBexLoginService : IDisposable, ISolmeBexLoginService
    {
        private const string Env = "eu"; // External value to determine how the user should log in.

        // The sign-in service's address is a setting (TELVONEX_CLOUD_LOGIN_URL), the vendor's by default.
        private static string LoginAddress => Environment.GetEnvironmentVariable("TELVONEX_CLOUD_LOGIN_URL") ?? "https://eu.login.vendor.example";

        /// <summary>
        /// These are built once per instance, so changing TELVONEX_CLOUD_LOGIN_URL later does not
        /// affect this instance.
        /// </summary>
        private readonly string loginLink = LoginAddress + "/login";
        private readonly string loginCallback = LoginAddress + "/callback";
        private readonly string tokenizerLink = LoginAddress + "/token?userinfo=1";

        // Login page
        private WebBrowserControl webBrowserControl; // This is the user control widget that represent the web browser and its controls.
        private Form loginForm;

        // Will be set by calling LoginAsync() if login was successful.
        private bool disposedValue;
        private string accessToken;

        private bool isAbort;

        /// <summary>
        /// Stays default until the first token is stored, which makes the first GetTokenAsync see a
        /// negative delta and refresh.
        /// </summary>
        private DateTimeOffset accessTokenExpireTime;
        /// <summary>
        /// Static, so one refresh at a time runs across all instances in the process.
        /// </summary>
        private static readonly SemaphoreSlim AccessTokenSemaphore = new SemaphoreSlim(1, 1);

        /// <inheritdoc />
        public string UserEmail { get; private set; }

        /// <summary>
        /// Logs in the user and fetches an access token.
        /// </summary>
        /// <returns>Task with false if the user aborted the login</returns>
        public async Task<bool> LoginAsync()
        {
            this.isAbort = false;

            // We have to create an absolute URI, which can be different Per user
            string cachePath = $"{Definitions.RootBrowserCache}{new XProtectUserService().GetUserClientPath()}";

            // The WebBrowserEngine is not yet initiated => initiate with our cache path
            WebBrowserEngine.Init(cachePath);

            // Create a new WebBrowserControl
            this.webBrowserControl = WebBrowserEngine.CreateNew();
            this.webBrowserControl.Dock = DockStyle.Fill;

            // Set up login form
            this.SetupLoginForm();

            // Opens the login page with the callback as redirect target and waits until a frame at
            // the callback address loads.
            string answer = await this.webBrowserControl.FindWebFrameAsync(
                                this.loginLink + "?redirectUrl=" + this.loginCallback,
                                this.loginCallback);

            // Were able to fetch the callback page (not always the case)
            if (answer != null)
            {
                // The form is hidden, not closed: the browser control lives on it and is used next
                // to fetch the token.
                this.loginForm.Hide();

                // RefreshAccessTokenAsync falls back to LoginAsync when no token comes back, so
                // the two can recurse until a token arrives.
                await this.RefreshAccessTokenAsync();
            }

            // Only isAbort, set when the login form closes, decides the result; the refresh result
            // is not consulted.
            if (this.isAbort)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        ///     Get token
        /// </summary>
        /// <returns>The current access token.</returns>
        public async Task<string> GetTokenAsync()
        {
            // Concurrent callers queue here, so a second caller waits and then sees the new expiry
            // instead of refreshing again.
            await AccessTokenSemaphore.WaitAsync();
            try
            {
                // Refreshes when under 10 seconds remain: 30 s left keeps the token, 5 s left
                // refreshes.
                double delta = (this.accessTokenExpireTime - DateTime.Now).TotalSeconds;

                if (delta < 10)
                {
                    await this.RefreshAccessTokenAsync();
                }
            }
            finally
            {
                AccessTokenSemaphore.Release();
            }

            // If the refresh stored no new token, the previous one is returned.
            return this.accessToken;
        }

        /// <inheritdoc />
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <inheritdoc cref="ISolmeBexLoginService" />
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    this.loginForm?.Dispose();

                    this.webBrowserControl?.Dispose();
                }

                this.disposedValue = true;
            }
        }

        /// <inheritdoc />
        private async Task<bool> RefreshAccessTokenAsync()
        {
            bool returnValue = true;

            // Fetch JSON token.
            Token token = null;
            // After an abort no token is fetched, so the else branch below runs.
            if (!this.isAbort)
            {
                string content = await this.webBrowserControl.FindWebFrameAsync(this.tokenizerLink, this.tokenizerLink);

                if (!string.IsNullOrEmpty(content))
                {
                    token = JsonConvert.DeserializeObject<Token>(content);
                }
            }

            // Save access token in our member field for later user in request
            if (!string.IsNullOrEmpty(token?.AccessToken))
            {
                // ExpiresAt holds seconds since the Unix epoch as text; long.Parse throws
                // FormatException on anything non-numeric.
                this.accessTokenExpireTime = DateTimeOffset.FromUnixTimeSeconds(long.Parse(token.ExpiresAt));
                this.UserEmail = token.UserInfo.Email;
                this.accessToken = token.AccessToken;
            }
            else
            {
                // We didn't get any token, popup login window again
                Log.Info("Didn't get access token, try to login again...");
                returnValue = await this.LoginAsync();
            }

            return returnValue;
        }

        /// <summary>
        /// Sets up the login form with the web browser control
        /// </summary>
        private void SetupLoginForm()
        {
            // Closing the previous form raises its FormClosing handler, which sets isAbort and
            // aborts the current browser control. The reset below must stay after this call.
            this.loginForm?.Close();
            this.loginForm = new Form();

            // Reset user aborted login
            this.isAbort = false;

            this.loginForm.TopMost = true;
            // Fixed size in pixels: 510 wide, 886 high.
            this.loginForm.Size = new Size(510, 886);
            this.loginForm.StartPosition = FormStartPosition.CenterScreen;
            this.loginForm.ShowIcon = false;
            this.loginForm.Text = Resources.SignInToSolmeBex;

            // Add web browser control to form
            this.loginForm.Controls.Add(this.webBrowserControl);
            this.loginForm.FormClosing += (s, e) =>
            {
                // Abort WaitingLoginForm
                this.webBrowserControl.Abort();
                // Any close counts as a user abort, including one done by code.
                this.isAbort = true; // User aborted login
            };

            // Show login form
            this.loginForm.Show();
        }
    }
}
