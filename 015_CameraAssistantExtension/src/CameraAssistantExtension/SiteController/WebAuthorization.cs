/*
 * Opens a maximized, topmost window hosting an embedded browser at the sign-in address and returns
 * the content of the frame reached at that host's callback path. The browser's cache folder is per
 * signed-in user, built from the account type and name in the first cached login settings entry,
 * so each user keeps separate web session data. The constructor initializes the engine with that
 * folder, and each sign-in initializes it again before creating the browser.
 */
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon;
using Telvonex.WebBrowser.Client;
using System;
using System.Linq;
using System.Security.Authentication;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Threading;
using VideoOS;
using VideoOS.Platform.Login;

namespace CameraAssistantExtension.SiteController
{
    public class WebAuthorization
    {
        // The sign-in service's address is a setting (TELVONEX_CLOUD_LOGIN_URL).
        private string tokenizerLink = (Environment.GetEnvironmentVariable("TELVONEX_CLOUD_LOGIN_URL") ?? "https://token.stage.tokenizer.example") + "/";

        public async Task<string> GetAuthorizationContentAsync()
        {
            return await QueryUserForLoginAsync($"{Definitions.ApplicationDataPath}WebView\\{GetXProtectUserId()}");
        }

        public WebAuthorization()
        {
            WebBrowserEngine.Init($"{Definitions.ApplicationDataPath}WebView\\{GetXProtectUserId()}");
        }

        private async Task<string> QueryUserForLoginAsync(string cachePath)
        {
            WebBrowserEngine.Init(cachePath);
            var authWebBrowser = WebBrowserEngine.CreateNew();
            authWebBrowser.Dock = DockStyle.Fill;
            var loginForm = new Form();
            loginForm.Controls.Add(authWebBrowser);
            loginForm.FormClosing += (s, e) =>
            {
                // Closing the window by hand aborts the browser so the pending frame wait below is
                // cut short.
                authWebBrowser.Abort();
            };
            loginForm.TopMost = true;
            loginForm.MaximizeBox = true;
            loginForm.WindowState = FormWindowState.Maximized;
            loginForm.Show();
            // The callback target is the authority (host and port, no scheme) plus "/callback".
            string content = await authWebBrowser.FindWebFrameAsync(tokenizerLink, new Uri(tokenizerLink).Authority + "/callback");
            // A null result is logged as length 0.
            Log.Debug("Frame content received, length: " + (content?.Length ?? 0));
            loginForm.Close();
            return content;
        }

        private string GetXProtectUserId()
        {
            var settingsList = LoginSettingsCache.LoginSettings;
            string accountName = settingsList?.FirstOrDefault()?.UserInformation?.AccountName;
            bool? isBasicUser = settingsList?.FirstOrDefault()?.IsBasicUser;
            if(accountName != null)
            {
                // A null IsBasicUser is treated as a Windows account.
                if(isBasicUser!=null && (bool)isBasicUser)
                {
                    return "basic\\"+accountName;
                }
                else
                {
                    return "windows\\"+accountName;
                }

            }
            // Reached when there are no cached settings or no account name, so construction fails
            // before any window opens.
            throw new Exception("Could not get username");
        }
    }
}
