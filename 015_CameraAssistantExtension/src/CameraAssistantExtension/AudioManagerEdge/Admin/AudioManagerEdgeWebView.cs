/*
 * Initializes the browser engine when constructed, giving it a data folder under the application
 * data path that is separate for each logged-in user account.
 */
using System;
using System.Linq;
using VideoOS.Platform.Login;
using static Telvonex.OptimizerCommon.Definitions;
using Telvonex.WebBrowser.Client;

namespace CameraAssistantExtension.AudioManagerEdge.Admin
{
    internal class AudioManagerEdgeWebView
    {
        public AudioManagerEdgeWebView()
        {
            WebBrowserEngine.Init(ApplicationDataPath + @"WebView\" + GetXProtectUserId());
        }

        /// <summary>
        /// Builds the folder from the first cached login: "basic\" plus the account name for basic
        /// users, otherwise "windows\", including when the basic-user flag is null. Throws when no
        /// login or account name is available, so the constructor fails too.
        /// </summary>
        private string GetXProtectUserId()
        {
            var loginSettingsList = LoginSettingsCache.LoginSettings;

            var xprotectUserName = loginSettingsList?.FirstOrDefault()?.UserInformation?.AccountName;
            var isBasicUser = loginSettingsList?.FirstOrDefault()?.IsBasicUser;

            if (xprotectUserName != null)
            {
                if (isBasicUser == true)
                {
                    return @"basic\" + xprotectUserName;
                }
                else
                {
                    return @"windows\" + xprotectUserName;
                }
            }
            else
            {
                throw new Exception("Could not get username");
            }
        }
    }
}
