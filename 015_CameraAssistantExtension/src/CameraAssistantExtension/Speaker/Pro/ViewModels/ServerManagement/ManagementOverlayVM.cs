/*
 * Add/edit overlay for an audio server. The form collects host, port, credentials and a recording
 * server, validates them with data annotations and submits them to the server management service.
 * If the remote certificate fails validation, the service calls back into this view model, which
 * shows the certificate and holds the submit until the user accepts or declines through
 * DecideCertificateTrustCommand. An accepted key becomes the trusted key. Known service errors and
 * timeouts become a localized ErrorMessage; other exceptions are only tracked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.Administration;
using Telvonex.OptimizerCommon.Util;
using Telvonex.OptimizerCommon.Util.Data;
using CameraAssistantExtension.Common.Util;
using CameraAssistantExtension.Properties;
using CameraAssistantExtension.Speaker.Pro.Services.ServerManagement;
using CommunityToolkit.Mvvm.Input;
using VideoOS.ConfigurationAPI;

namespace CameraAssistantExtension.Speaker.Pro.ViewModels.ServerManagement
{
    internal class ManagementOverlayVM : OverlayVM
    {
        private readonly IAampServerManagementService aampServerManagementService = new AampServerManagementService();
        private readonly IConfigApiUtilityService configApiUtilityService = new ConfigApiUtilityService();

        /// <summary>
        /// Set only while a certificate callback waits for the user's decision;
        /// CompleteCertificateDecision takes it and clears it.
        /// </summary>
        private TaskCompletionSource<bool> certificateDecisionTcs;

        /// <summary>
        /// Sent as the pinned key when the displayed certificate is not being accepted; set by the
        /// edit InitForm or after the user accepts a certificate.
        /// </summary>
        private string trustedPublicKey;

        /// <summary>
        /// Default Guid means a new server; the command also uses it to choose the add or update
        /// tracking name.
        /// </summary>
        private Guid id;
        private string host;
        private int port = ServerManagementDefinitions.DefaultPort;
        private string username;
        private string password;
        private bool isNewServer;
        private ConfigurationItem selectedRecordingServer;
        private CertificateInfo certificateInfo = new CertificateInfo();
        private string errorMessage;

        public ManagementOverlayVM()
        {
        }

        public RangedObservableCollection<ConfigurationItem> RecordingServers { get; } = new RangedObservableCollection<ConfigurationItem>();

        public bool IsNewServer
        {
            get => isNewServer;
            private set
            {
                SetProperty(ref isNewServer, value);
                // Title follows the mode, so setting IsNewServer also switches the header.
                Title = isNewServer ? Resources.AudioProServerAddHeader : Resources.AudioProServerEditHeader;
            }
        }

        public ConfigurationItem SelectedRecordingServer
        {
            get => selectedRecordingServer;
            set => SetProperty(ref selectedRecordingServer, value);
        }

        [Required]
        [StringLength(ServerManagementDefinitions.MaxHostLength)]
        [HostNameValidation]
        public string Host
        {
            get => host;
            // Passing true makes the toolkit validate the value against the attributes above;
            // Port, Username and Password do the same.
            set => SetProperty(ref host, value, true);
        }

        [Range(1, ServerManagementDefinitions.MaxPort)]
        public int Port
        {
            get => port;
            set => SetProperty(ref port, value, true);
        }

        [Required]
        [StringLength(ServerManagementDefinitions.MaxUserLength, MinimumLength = 1)]
        public string Username
        {
            get => username;
            set => SetProperty(ref username, value, true);
        }

        [Required]
        [StringLength(ServerManagementDefinitions.MaxPasswordLength, MinimumLength = 1)]
        public string Password
        {
            get => password;
            set => SetProperty(ref password, value, true);
        }

        public CertificateInfo RemoteCertificateInfo
        {
            get => certificateInfo;
            private set => SetProperty(ref certificateInfo, value);
        }

        public string ErrorMessage
        {
            get => errorMessage;
            private set
            {
                SetProperty(ref errorMessage, value);
                // HasError is computed from ErrorMessage, so its change is raised here.
                OnPropertyChanged(nameof(HasError));
            }
        }

        public bool HasError => !string.IsNullOrEmpty(ErrorMessage);

        /// <summary>
        /// The bool says whether to accept the certificate currently shown. A false result leaves
        /// the overlay open with any ErrorMessage that was set; the finally block resets IsLoading
        /// in every case.
        /// </summary>
        public ICommand AddOrUpdateServerCommand => new AsyncRelayCommand<bool>(async acceptRemoteCertificate =>
        {
            try
            {
                ErrorMessage = null;
                IsLoading = true;

                if (await AddOrUpdateServerAsync(acceptRemoteCertificate))
                {
                    Tracker.Instance.TrackEvent(id == default ? "Added AAMP Server" : "Updated AAMP Server");

                    Show = false;
                    OnSuccess(EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, id == default ? "Add AAMP server" : "Update AAMP server");
            }
            finally
            {
                IsLoading = false;
            }
        });

        public ICommand DecideCertificateTrustCommand => new RelayCommand<bool>(accept => CompleteCertificateDecision(accept));

        public void InitForm()
        {
            // Clears values from an earlier edit so a new-server form does not reuse them.
            id = default;
            trustedPublicKey = null;
            InitForm(true);
        }

        public void InitForm(Guid siteId, string username, Uri siteUri, string trustedPublicKey)
        {
            id = siteId;
            Username = username;
            Host = siteUri.Host;
            // Uri.Port gives the scheme default, 443 for https, when the URI has no explicit port.
            Port = siteUri.Port;
            this.trustedPublicKey = trustedPublicKey;

            InitForm(false);
        }

        private void InitForm(bool isNewServer)
        {
            IsNewServer = isNewServer;

            // The password is never prefilled; ClearErrors(null) clears validation errors on all
            // properties.
            Password = null;
            ClearErrors(null);

            RecordingServers.AddRange(configApiUtilityService.GetAllRecordingServers());
            // The first recording server is preselected, or null when none are returned.
            SelectedRecordingServer = RecordingServers.FirstOrDefault();

            Show = true;
        }

        private async Task<bool> AddOrUpdateServerAsync(bool acceptRemoteCert)
        {
            try
            {
                // With acceptRemoteCert the displayed certificate's key is pinned; otherwise the
                // stored trusted key is used, which is null for a new server until a certificate
                // is accepted.
                return await aampServerManagementService.AddOrUpdateServerAsync(
                    selectedRecordingServer,
                    Username,
                    Password,
                    GetConnectionUri(),
                    acceptRemoteCert ? RemoteCertificateInfo.PublicKeyString : trustedPublicKey,
                    OnRemoteCertificateValidationFailedAsync,
                    id);
            }
            catch (Exception ex)
            {
                if (ex is AampServerManagementException)
                {
                    HandleServerManagementException(ex);
                }
                else if (ex is TimeoutException)
                {
                    ErrorMessage = Resources.AddAudioProServerTimeoutError;
                }
                else
                {
                    // Other exceptions reach the command, which tracks them; both handled kinds
                    // fall through to return false.
                    throw;
                }
            }

            return false;
        }

        /// <summary>
        /// With nothing pending, declining only clears the displayed certificate. With a decision
        /// pending, the field is cleared before the result is set, so a second click finds nothing
        /// to complete.
        /// </summary>
        private void CompleteCertificateDecision(bool accepted)
        {
            TaskCompletionSource<bool> tcs = certificateDecisionTcs;
            if (tcs == null)
            {
                if (!accepted)
                {
                    RemoteCertificateInfo = new CertificateInfo();
                }

                return;
            }

            certificateDecisionTcs = null;
            tcs.TrySetResult(accepted);

            if (!accepted)
            {
                RemoteCertificateInfo = new CertificateInfo();
            }
        }

        private Uri GetConnectionUri() => new Uri($"{Uri.UriSchemeHttps}://{Host}:{Port}");

        private void HandleServerManagementException(Exception ex)
        {
            Log.Error($"AAMP server management error: {ex.Message}");

            // Any certificate on display is cleared, so it is no longer offered for acceptance.
            RemoteCertificateInfo = new CertificateInfo();

            if (ex is AampServerManagementException serverManagementException)
            {
                ErrorMessage = serverManagementException.ErrorType switch
                {
                    AampServerManagementErrorType.NoDriver => Resources.AudioProServerNoDriverError,
                    AampServerManagementErrorType.AampNoConnection => Resources.AudioProServerUnreachableError,
                    AampServerManagementErrorType.AampUnsafeServerCertificate => Resources.AudioProServerUnsafeServerCertificate,
                    AampServerManagementErrorType.AampAuthentication => Resources.AudioProServerWrongCredentialsError,
                    AampServerManagementErrorType.AampForbidden => Resources.AudioProServerForbidden,
                    _ => Resources.SomethingWentWrong
                };
            }
        }

        /// <summary>
        /// Callback handed to the service; the returned bool tells it whether to trust the
        /// certificate. It shows the certificate and drops the loading state so the user can act.
        /// It then waits for CompleteCertificateDecision.
        /// </summary>
        private async Task<bool> OnRemoteCertificateValidationFailedAsync(CertificateInfo certificateInfo)
        {
            RemoteCertificateInfo = certificateInfo ?? throw new ArgumentNullException(nameof(certificateInfo));

            IsLoading = false;

            // RunContinuationsAsynchronously stops the code after this await from running inline
            // inside the command that completes the source.
            certificateDecisionTcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            bool accepted = await certificateDecisionTcs.Task.ConfigureAwait(false);

            IsLoading = true;

            if (accepted)
            {
                // Later submits pin this accepted key, and the prompt is cleared.
                trustedPublicKey = RemoteCertificateInfo.PublicKeyString;
                RemoteCertificateInfo = new CertificateInfo();
            }

            return accepted;
        }
    }
}
