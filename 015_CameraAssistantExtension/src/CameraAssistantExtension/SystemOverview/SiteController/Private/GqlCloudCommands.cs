/*
 * Builds request bodies as strings. The query and mutation methods wrap GraphQL text in a JSON
 * object with one query key, while ProvisionSiteController builds a flat JSON object instead.
 * Caller values go through GqlValue inside GraphQL text and through JsonValue in plain JSON, so
 * their quotes and backslashes stay inside their string literal.
 */
using Newtonsoft.Json;

using System.ComponentModel;

namespace CameraAssistantExtension.SystemOverview.SiteController.Private
{
    [Localizable(false)]
    internal static class GqlCloudCommands
    {
        #region GQL Commands to Cloud
        /// <summary>
        /// The C# escape \\\" yields \" in the string, which JSON reads as a quote, so GraphQL sees
        /// orgId inside plain double quotes.
        /// </summary>
        internal static string DevicesPartOfSite(string orgId)
        {
            // GraphQL command
            var graphql = "query { organization (input: { id: \\\"" + GqlValue(orgId) + "\\\"}) { devices(input: { selectionPartOfSite: {} }) { devices { id name serial address } } } }";

            return "{ \"query\": \"" + graphql + "\" }";
        }
        /* Query, get list of organizations
         * query {
         *      organizationsV3 {
         *          items {
         *              id
         *              name
         *          }
         *      }
         *  }
         */
        internal static string ListOrganizations()
        {
            return "{ \"query\": \"query { organizationsV3 { items { id name } } }\" }";
        }

        // Get Org Certificate
        internal static string GetOrganization(string orgId)
        {
            // GraphQL command
            var graphql = "query { organization (input: { id: \\\"" + GqlValue(orgId) + "\\\"}) { id name caCertificate { pem } } }";

            return "{ \"query\": \"" + graphql + "\" }";
        }

        /*
         * Get list of sites belonging to organization
         */
        internal static string ListSites(string orgId)
        {
            // The selected fields mirror the Site, LocalIPs and Item classes. Selected fields
            // missing from those classes are ignored when read, and class fields that are not
            // selected stay null or 0.
            return "{ \"query\": \"query { organization(input: { id: \\\"" + GqlValue(orgId) + "\\\"}) { id name sites(input: {}) { sites { id name comment hostname version devicesPartOfSiteCount localIPs { items { ip port} } apiPort } } } }\" }";
        }
        #region Create Org & Site Commands and SC Provisioning
        //Command to create organization in Cloud
        internal static string SetupOrganization(string orgName)
        {
            // Selects organizationId and ca_certificate, which Organization maps through its
            // write-only aliases.
            return "{ \"query\": \"mutation { setupOrganization(input: { name: \\\"" + GqlValue(orgName) + "\\\" } ) { organizationId name ca_certificate { pem } } }\" }";
        }

        internal static string CreateSite(string orgId, string siteName, string comment)
        {
            // Each of the three values is escaped separately, and an empty comment yields an empty
            // GraphQL string.
            return "{ \"query\": \"mutation { registerSite(input: {organizationId: \\\"" + GqlValue(orgId) + "\\\" name: \\\"" + GqlValue(siteName) + "\\\" comment: \\\"" + GqlValue(comment) + "\\\" } ) { id name comment} }\" }";
        }

        internal static string GetSignedCertificate(string orgId, string siteId, string server_csr, string mqtt_csr, string server_ca_csr)
        {
            // PEM text spans lines. GqlValue turns each newline into \\n, which the JSON layer
            // decodes to \n and GraphQL then decodes to a real newline.
            return "{ \"query\": \"mutation { provisionSite(input: { organizationId: \\\"" + GqlValue(orgId) + "\\\" id: \\\"" + GqlValue(siteId) + "\\\" scServerCertCsr: { pem: \\\"" + GqlValue(server_csr) + "\\\" } scMqttCertCsr: { pem: \\\"" + GqlValue(mqtt_csr) + "\\\" } scCaCertCsr: { pem: \\\"" + GqlValue(server_ca_csr) + "\\\" } }) { scServerCert { pem } scMqttCert { pem } scCaCert { pem } } }\" }";
        }

        // Provision SC
        internal static string ProvisionSiteController(string orgName, string org_ca, string server_cert, string mqtt_cert, string server_ca_cert)
        {
            // Plain JSON with no GraphQL layer, so JsonValue escapes each value once, and a null
            // argument becomes an empty string.
            return "{ \"OrgName\": \"" + JsonValue(orgName) + "\", \"OrgCaCertPem\": \"" + JsonValue(org_ca) + "\", \"ScServerCertPem\": \"" + JsonValue(server_cert) + "\", \"ScMqttCertPem\": \"" + JsonValue(mqtt_cert) + "\", \"ScCaCertPem\": \"" + JsonValue(server_ca_cert) + "\" }";
        }
        #endregion//  Create Org & Site Commands and SC Provisioning

        // Escapes a value for use inside a JSON string literal (without the surrounding quotes)
        private static string JsonValue(string value)
        {
            // JsonConvert.ToString returns a quoted JSON literal. A null value is first replaced
            // by an empty string, which gives just two quote characters.
            var quoted = JsonConvert.ToString(value ?? string.Empty);
            // Strips the first and last characters, which are the quotes, leaving only the escaped
            // content. An empty input therefore yields an empty string.
            return quoted.Substring(1, quoted.Length - 2);
        }

        // Escapes a value for a GraphQL string literal that is itself embedded in a JSON string
        private static string GqlValue(string value)
        {
            // Escapes twice: the inner pass is for the GraphQL literal and the outer pass for the
            // JSON string around it. For example, a"b becomes a\"b after one pass and a\\\"b after
            // two.
            return JsonValue(JsonValue(value));
        }
        #endregion // GQL Commands to Cloud
    }
}//CameraAssistantExtension.SystemOverview.SiteController.Private
