/*
 * Drives a step-by-step provisioning test against a cloud GraphQL endpoint and a site controller,
 * and writes every request, response and error to a debug window. SetDebugWindowRef must come
 * first, because each step writes through that window, and SetUrlAndData must come before any
 * cloud call. The organization setup step stores its parsed response, and the later cloud steps
 * and the certificate step read the organization id and CA certificate from it. Cloud calls go
 * through one synchronous JSON POST helper; network failures are logged and turned into an empty
 * string rather than thrown.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using System.Security.Cryptography;

using Newtonsoft.Json;
using CameraAssistantExtension.SiteController.Private;

namespace CameraAssistantExtension.SiteController
{
    class QueryController
    {
        /// <summary>
        /// Set only by SetDebugWindowRef; AddText dereferences it, so a step run before that call
        /// throws.
        /// </summary>
        DebugWindow debugWindow;
        /// <summary>
        /// Sent after the scheme prefix in every cloud request's Authorization header; empty until
        /// SetUrlAndData is called.
        /// </summary>
        string accessToken = string.Empty;
        string cloudUrl;
        /// <summary>
        /// Parsed result of the last organization setup; null until then, or when that setup got an
        /// empty response.
        /// </summary>
        OrganizationData organizationData;

        public QueryController() { }

        /// <summary>
        /// The test steps; a button's Tag names the step it runs.
        /// </summary>
        internal enum ButtonActions
        {
            OrganizationSetup,
            CreateSite,
            ProvisionOrganization,
            GetOrganization,
            GenerateKeyPair,
            ProvisionWithCSR,
            RequestCSRFromSiteController,
            GetCertificateDataFromPEM,
            Authorize
        }

        public void SetDebugWindowRef(ref DebugWindow window)
        {
            debugWindow = window;
        }

        /// <summary>
        /// Must run before CreateSiteOnCloud, ProvisionOrganization, GetOrganization,
        /// ProvisionWithCSR and GetCertificateDataFromPEM, which read the stored organization
        /// without a null check.
        /// </summary>
        public void SetupOrganizationAndGetOrgIdAndOrgCert(string orgName = "Solleno")
        {
            AddText(new string[] { "line" });
            AddText(new string[] { "[Execute] Setup Organization \"" + orgName + "\"" });

            string queryString = GqlCommands.SetupOrganization(orgName);
            string response = ExecuteGqlTowardsCloud(cloudUrl, queryString, "POST");
            // A failed request returns an empty string, so this stores null and the later steps
            // that read the organization throw a NullReferenceException.
            SaveOrganizationData(response);
        }

        public void CreateSiteOnCloud()
        {
            AddText(new string[] { "line" }); 
            AddText(new string[] { "[Execute] Create Site And Get SiteId"});

            // The site request takes the organization id from the stored setup response together
            // with a fixed name.
            string organizationId = organizationData.Data.OrganizationSetup.OrganizationId;
            string orgName = "Solleno";
            var gqlCommand = GqlCommands.CreateSite(organizationId, orgName);
            var response = this.ExecuteGqlTowardsCloud(this.cloudUrl, gqlCommand, "POST");
        }

        public void ProvisionOrganization()
        {
            AddText(new string[] { "line" }); 
            AddText(new string[] { "[Execute] Provision Organization"});

            string organizationId = organizationData.Data.OrganizationSetup.OrganizationId;
            var gqlCommand = GqlCommands.ProvisionOrganization(organizationId);
            var response = this.ExecuteGqlTowardsCloud(this.cloudUrl, gqlCommand, "POST");
        }

        public void SetUrlAndData(string token, string telvonexQueryUrl)
        {
            cloudUrl = telvonexQueryUrl;
            accessToken = token;
        }

        public void ProvisionWithCSR()
        {
            // The stored PEM text is turned into ASCII bytes and then Base64-encoded before it
            // goes into the provisioning command.
            string pemAsBase64 = Convert.ToBase64String(Encoding.ASCII.GetBytes(organizationData.Data.OrganizationSetup.CaCertificate.Pem));

            AddText(new string[] { "line" });
            AddText(new string[] { "[Execute] ProvisionWithCSR" });
            // Uses the helper's defaults, POST and a Bearer prefix, and echoes the whole response,
            // while the helper itself logs at most 350 characters of it.
            string response = ExecuteGqlTowardsCloud(cloudUrl, GqlCommands.ProvisionUser(organizationData.Data.OrganizationSetup.OrganizationId, pemAsBase64));
            AddText(response);
        }

        public void GetOrganization()
        {
            AddText(new string[] { "line" });
            AddText(new string[] { "[Execute] Get Organization" });

            string organizationId = organizationData.Data.OrganizationSetup.OrganizationId;
            var gqlCommand = GqlCommands.GetOrganization(organizationId);
            var response = this.ExecuteGqlTowardsCloud(this.cloudUrl, gqlCommand, "POST");
        }

        /// <summary>
        /// Creates a fresh exportable RSA key through CNG and returns its PKCS#8 private blob as
        /// Base64; the key is not stored in the class.
        /// </summary>
        public string GenerateKeyPairAndGetClientCertificate()
        {
            AddText(new string[] { "line" }); 
            AddText(new string[] { "[Execute] Generate KeyPair And Get Client Certificate" });

            byte[] privateKey;
            string base64Key;

            var keyCreateParameters = new CngKeyCreationParameters
            {
                ExportPolicy = CngExportPolicies.AllowPlaintextExport,
                KeyCreationOptions = CngKeyCreationOptions.None,
                KeyUsage = CngKeyUsages.AllUsages,
            };

            try
            {
                // Sets the CNG Length property to 2048 bits, passed as the raw bytes of an int.
                keyCreateParameters.Parameters.Add(new CngProperty("Length", BitConverter.GetBytes(2048), CngPropertyOptions.None));
                var key = CngKey.Create(CngAlgorithm.Rsa, null, keyCreateParameters);
                // Exporting as PKCS#8 works only because the creation parameters allow plaintext
                // export.
                privateKey = key.Export(CngKeyBlobFormat.Pkcs8PrivateBlob);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }


            base64Key = Convert.ToBase64String(privateKey);
            AddText(new string[] { "[INFO] Key created:" });
            // Only a preview is logged: a 1,600-character key shows its first 350 characters
            // followed by "...etc ".
            AddText(new string[] { base64Key.Substring(0, Math.Min(base64Key.Length, 350)), "...etc " });


            return base64Key;
        }

        public void RequestCSRFromSiteController(string address, string port)
        {
            // The null-conditional tolerates a missing setup: both values become null and
            // concatenate as empty text, giving orgId=[]&siteId=[].
            string orgId = organizationData?.Data.OrganizationSetup.OrganizationId;
            string siteId = organizationData?.Data.OrganizationSetup.Name;

            AddText(new string[] { "line" });
            AddText(new string[] { "[Execute] Get CSR from Site Controller" });

            if (!address.StartsWith("http")) address = address.Insert(0, "https://");
            string url = address + ":" + port + "/csr?orgId=[" + orgId + "]&siteId=[" + siteId + "]";

            AddText(new string[] { "line" });
            AddText(new string[] { "Testing Webrequest with url: ", url });
            WebRequest request = WebRequest.Create(url);
            string username = "root";
            string password = "<password>";
            string authInfo = username + ":" + password;
            CredentialCache credential_cache = new CredentialCache();

            // Basic credentials are written straight into the header as Base64 of "user:password"
            // in ASCII.
            request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(authInfo));
            try
            {
                // Five seconds; a slower or unreachable controller ends in the catch, which logs
                // the message and the inner message.
                request.Timeout = 5000;
                using (WebResponse response = request.GetResponse())
                using (Stream dataStream = response.GetResponseStream())
                using (StreamReader reader = new StreamReader(dataStream, Encoding.UTF8))
                {
                    string certificateData = reader.ReadToEnd();
                    AddText(new string[] { "Certificates received:" });
                    AddText(new string[] { certificateData });
                }
            }
            catch (Exception e)
            {
                AddText(new string[] { e.Message });
                AddText(new string[] { e.InnerException?.Message });
            }
        }

        public void GetCertificateDataFromPEM()
        {
            AddText(new string[] { "line" });
            AddText(new string[] { "[Execute] Get Certificate Data from PEM" });

            ECDsa eCDsa = ECDsa.Create();
            string pemBase64 = organizationData.Data.OrganizationSetup.CaCertificate.Pem;
            // Reads the stored PEM field as Base64 DER bytes; text that is not Base64 makes
            // Convert throw a FormatException.
            System.Security.Cryptography.X509Certificates.X509Certificate2 x509CertificateRootCA = new System.Security.Cryptography.X509Certificates.X509Certificate2(Convert.FromBase64String(pemBase64));

            AddText(new string[] { "[Reponse]" });
            AddText(new string[] { "Subject: ", x509CertificateRootCA.Subject });
            AddText(new string[] { "Issuer: ", x509CertificateRootCA.Issuer });
            AddText(new string[] { "SerialNumber: ", x509CertificateRootCA.SerialNumber });
            AddText(new string[] { "Thumbprint: ", x509CertificateRootCA.Thumbprint });
        }

        /// <summary>
        /// Posts an empty body with the current token and reports false only when the thrown
        /// message contains "Unauthorized".
        /// </summary>
        internal bool GetIfAuthorized()
        {
            using (WebClient Client = new WebClient())
            {
                Client.Headers[HttpRequestHeader.ContentType] = "application/json";
                Client.Headers[HttpRequestHeader.Authorization] = "Bearer " + accessToken;

                try
                {
                    string response = Client.UploadString(cloudUrl, "POST", string.Empty);
                }
                catch (Exception ex)
                {
                    if (ex.Message.Contains("Unauthorized"))
                    {
                        return false;
                    }
                }
            }
            // Any other failure, such as a timeout or a 500 response, also ends here and returns
            // true.
            return true;
        }

        private void SaveOrganizationData(string data)
        {
            organizationData = GetDeserializedData(data);
        }

        private OrganizationData GetDeserializedData(string organizationData)
        {
            // An empty response from a failed call is logged, and null is returned instead of
            // being deserialized.
            if (!string.IsNullOrEmpty(organizationData))
            {
                return JsonConvert.DeserializeObject<OrganizationData>(organizationData);
            }
            else
            {
                AddText(new string[] { "[ERROR] ", "Could not deserialize data" });
                return null;
            }
        }

        /// <summary>
        /// Sends the query string as a JSON body synchronously and returns the response, or an
        /// empty string on any exception.
        /// </summary>
        private string ExecuteGqlTowardsCloud(string host, string queryString, string method = "POST", string authString = "Bearer ")
        {
            using (WebClient Client = new WebClient())
            {
                Client.Headers[HttpRequestHeader.ContentType] = "application/json";
                // The header is the prefix, "Bearer " by default, followed by the token, so an
                // empty token sends just the prefix.
                Client.Headers[HttpRequestHeader.Authorization] = authString + accessToken;

                // Register Callbacks
                Client.UploadStringCompleted += new UploadStringCompletedEventHandler(WebClient_UploadStringCompleted);

                AddText(new string[] { "[Sending] ", method, " to url: ", host });
                AddText(new string[] { "[Sending] ", queryString });
                try
                {
                    string response = Client.UploadString(host, method, queryString);

                    AddText(new string[] { "line" });
                    AddText(new string[] { "[Received] Response: " }); 
                    // The log shows at most 350 characters, but the full response is returned to
                    // the caller.
                    AddText(new string[] { response.Substring(0, Math.Min(response.Length, 350)), "... "});
                    return response;
                }
                catch (Exception ex)
                {
                    AddText(new string[] { "[ERROR] ", ex.Message });
                    AddText(new string[] { ex.InnerException?.Message });
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds an HttpWebRequest with JSON content and a bearer token in an "Authentication"
        /// header, and returns the body, or an empty string on failure.
        /// </summary>
        private string ExecuteHttpClientTowardsCloud(string host, string queryString, string method = "GET", string authString = "Bearer ")
        {
            // Turns off Expect: 100-continue process-wide through ServicePointManager, not only
            // for this request.
            System.Net.ServicePointManager.Expect100Continue = false;
            var request = (HttpWebRequest)WebRequest.Create(host);
            request.Method = method;
            request.ContentType = "application/json";
            request.Headers.Add("Authentication", "Bearer " + accessToken);
            request.CookieContainer = new CookieContainer();
            try
            {
                var response = (HttpWebResponse)request.GetResponse();
                var responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
                AddText(new string[] { "[Received] ", responseString });
                return responseString;
            }
            catch (Exception ex)
            {
                AddText(new string[] { "[ERROR] ", ex.Message });
                AddText(new string[] { ex.InnerException?.Message });
            }
            return string.Empty;
        }

        /// <summary>
        /// Each step passes an array; a single "line" entry is how the steps mark a new section in
        /// the window.
        /// </summary>
        private void AddText(params string[] values)
        {
            debugWindow.AddText(values);
        }

        private void WebClient_UploadStringCompleted(object sender, UploadStringCompletedEventArgs e)
        {
            AddText(new string[] { "WebClient_UploadStringCompleted" });
        }
    }
}
