/*
 * Hosts a view item with a top bar that shows authorization state and a site-controller address,
 * plus a side panel of action buttons. Construction builds the layout, gives the query controller
 * the debug window, starts authorization in the background and fills the address boxes. When the
 * token arrives it is parsed and passed with the query URL to the query controller, and the status
 * label is updated. Every action button is routed through one handler by its Tag string.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using CameraAssistantExtension.SiteController.Private;
using Newtonsoft.Json;
using VideoOS.Platform.Client;
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.Tracking;

namespace CameraAssistantExtension.SiteController
{
    public partial class SiteControllerUserControl : ViewItemUserControl
    {
        /// <summary>
        /// Stays null until SetToken parses a token, and becomes null again if a later response is
        /// empty or has no access_token.
        /// </summary>
        private string accessToken;

        // The addresses are settings: TELVONEX_CLOUD_URL for the cloud, TELVONEX_SITE_CONTROLLER ("host:port") for the
        // site controller.
        private string telvonexQueryUrl = (Environment.GetEnvironmentVariable("TELVONEX_CLOUD_URL") ?? "https://prod.cloud-query.example") + "/query";
        private DebugWindow debugWindow = new DebugWindow();
        private QueryController queryController = new QueryController();
        private string siteControllerIp = (Environment.GetEnvironmentVariable("TELVONEX_SITE_CONTROLLER") ?? "127.0.0.1:37443").Split(':')[0];
        private string siteControllerPort = (Environment.GetEnvironmentVariable("TELVONEX_SITE_CONTROLLER") ?? "127.0.0.1:37443").Split(':')[1];

        public SiteControllerUserControl()
        {
            InitializeComponent();

            // Done before AuthorizeAndSetData so the query controller already holds the debug
            // window when authorization starts.
            queryController.SetDebugWindowRef(ref debugWindow);

            AuthorizeAndSetData();

            debugWindow.TopMost = true;

            textBoxSiteControllerIP.Text = siteControllerIp;
            textBoxSiteControllerPort.Text = siteControllerPort;
        }

        private void AuthorizeAndSetData()
        {
            // The task is not awaited, so the next line passes whatever token is held at this
            // moment. SetToken makes the same call again once the real token arrives.
            OpenBrowserAndGetAuthorizationAsync().Track(Tracker.Instance);
            queryController.SetUrlAndData(accessToken, telvonexQueryUrl);
        }

        private async Task OpenBrowserAndGetAuthorizationAsync()
        {
            var authorization = new WebAuthorization();
            // Runs after the authorization content comes back, so the status label reflects the
            // query controller's state after it has the new token.
            SetToken(await authorization.GetAuthorizationContentAsync());
            SetAuthorizedUi(queryController.GetIfAuthorized());
        }

        private void SetAuthorizedUi(bool isAuthorized)
        {
            if (isAuthorized)
            {
                labelAuthorized.Text = "Authorized";
                labelAuthorized.ForeColor = Color.LimeGreen;
            }
            else
            {
                labelAuthorized.Text = "Unauthorized";
                labelAuthorized.ForeColor = Color.Red;
            }
        }

        private void SetToken(string content)
        {
            // Null, empty or whitespace content gives a null token rather than a parse error.
            var data = string.IsNullOrWhiteSpace(content) ? null : JsonConvert.DeserializeObject<Token>(content);
            accessToken = data?.access_token;
            queryController.SetUrlAndData(accessToken, telvonexQueryUrl);
        }

        private void ButtonShowDebug_Click(object sender, EventArgs e)
        {
            debugWindow.Show();
        }

        private void ButtonPressed(object sender, EventArgs eventArgs)
        {
            // Buttons without a string Tag are ignored. A Tag is compared against the enum member
            // names, so a Tag that matches no case does nothing. Two buttons that share a Tag run
            // the same action.
            if (sender is Button button && button.Tag is string buttonTask)
                switch (buttonTask)
                {
                    case nameof(QueryController.ButtonActions.OrganizationSetup):
                        queryController.SetupOrganizationAndGetOrgIdAndOrgCert("Solleno");
                        break;
                    case nameof(QueryController.ButtonActions.CreateSite):
                        queryController.CreateSiteOnCloud();
                        break;
                    case nameof(QueryController.ButtonActions.ProvisionOrganization):
                        queryController.ProvisionOrganization();
                        break;
                    case nameof(QueryController.ButtonActions.GetOrganization):
                        queryController.GetOrganization();
                        break;
                    case nameof(QueryController.ButtonActions.GenerateKeyPair):
                        queryController.GenerateKeyPairAndGetClientCertificate();
                        break;
                    case nameof(QueryController.ButtonActions.ProvisionWithCSR):
                        queryController.ProvisionWithCSR();
                        break;
                    case nameof(QueryController.ButtonActions.RequestCSRFromSiteController):
                        // Reads the current text boxes, so edits in the top bar take precedence
                        // over the environment defaults.
                        queryController.RequestCSRFromSiteController(textBoxSiteControllerIP.Text, textBoxSiteControllerPort.Text);
                        break;
                    case nameof(QueryController.ButtonActions.GetCertificateDataFromPEM):
                        queryController.GetCertificateDataFromPEM();
                        break;
                    case nameof(QueryController.ButtonActions.Authorize):
                        // Repeats the whole background authorization and token hand-off.
                        AuthorizeAndSetData();
                        break;
                }
        }
    }
}
