/*
 * Builds GraphQL request text for the site controller by joining caller values into fixed query
 * and mutation templates. The organization, user and site methods return a JSON object whose query
 * field holds the GraphQL text, with the inner quotes written as backslash-quote so the result
 * parses as JSON. The device, IP range and password methods return bare GraphQL documents as
 * verbatim multi-line strings. ProvisionSitecontrollerWithSignedCertificates returns a JSON object
 * whose quotes are already backslash-escaped, so it reads as JSON only once it is embedded inside
 * another JSON string.
 */
using System;

namespace CameraAssistantExtension.SiteController.Private
{
    internal static class GqlCommands
    {
        internal static string GetOrganization(string orgId)
        {
            // For orgId abc the result is { "query": "query { organization(input: { id: \"abc\"})
            // { id name ca_certificate { pem } } }" }; each triple backslash in the C# literal
            // yields a backslash-quote in the output.
            string query = "{ \"query\": \"query { organization(input: { id: \\\"" + orgId + "\\\"}) { id name ca_certificate { pem } } }\" }";
            query.CleanString();
            return query;
        }

        internal static string ProvisionOrganization(string orgId)
        {
            string query = "{ \"query\": \"mutation { provisionOrganization(input: { organizationId: \\\"" + orgId + "\\\"}) { organizationId ca_certificate { pem } } }\" }";
            query.CleanString();
            return query;
        }

        internal static string ListOrganizationsAndSites()
        {
            // Fetches every organization together with its sites in one request; sites is called
            // with an empty input object.
            string query = "{ \"query\": \"query { organizations { items { id name sites(input: {}) { sites { id name } } } } }\" }";
            query.CleanString();
            return query;
        }

        internal static void CleanString(this string stringToClean)
        {
            stringToClean = stringToClean.Replace("\t", string.Empty);
            stringToClean = stringToClean.Replace("\r", string.Empty);
        }

        internal static string ProvisionUser(string orgId, string certificate)
        {
            // The certificate text goes in as is as the pem string of the csr field, and the
            // response selects only the PEM of the issued client certificate.
            string query = "{ \"query\": \"mutation { provisionUser(input: { organizationId: \\\"" + orgId + "\\\", csr: { pem: \\\"" + certificate + "\\\"} }) { clientCert { pem } } }\" }";
            query.CleanString();
            return query;
        }

        internal static string SetupOrganization(string orgName)
        {
            string query = "{ \"query\": \"mutation { setupOrganization(input: { name: \\\"" + orgName + "\\\" } ) { organizationId name ca_certificate { pem } } }\" }";
            query.CleanString();
            return query;
        }

        internal static string ListDiscoveredDevices()
        {
            // Returns the same discovered-device selection as QueryNewDiscoveredDevices, but
            // wrapped in JSON and with only id, name and address.
            string query = "{ \"query\": \"query { organizations { items { devices(input: { selectionDiscovered: { } }) { devices { id name address } } } } }\" }";
            query.CleanString();
            return query;
        }

        internal static string CreateSite(string orgId, string siteName)
        {
            // orgId and name are separated only by a space, which GraphQL accepts because commas
            // between arguments are optional.
            string query = "{ \"query\": \"mutation { registerSite(input: { organizationId: \\\"" + orgId + "\\\" name: \\\"" + siteName + "\\\" } ) { id name } }\" }";
            query.CleanString();
            return query;
        }

        internal static string GetSignedCertificate(string orgId, string siteId, string serverCsr, string mqttCsr, string serverCaCsr)
        {
             // Sends three CSRs in one provisionSite mutation and asks for the three signed
             // certificates back in the same order: server, MQTT and CA.
             string query = "{ \"query\": \"mutation { provisionSite( input: { organizationId: \\\"" + orgId + "\\\" id: \\\"" + siteId + "\\\" scServerCertCsr: { pem: \\\"" + serverCsr + "\\\" } scMqttCertCsr: { pem: \\\"" + mqttCsr + "\\\" } scCaCertCsr: { pem: \\\"" + serverCaCsr + "\\\" } }) { scServerCert { pem } scMqttCert { pem } scCaCert { pem } } }\" }";
            query.CleanString();
            return query;
        }

        internal static string ProvisionSitecontrollerWithSignedCertificates(string orgName, string orgCa, string serverCsr, string mqttCsr, string serverCaCsr)
        {
            // The serverCsr, mqttCsr and serverCaCsr values fill ScServerCertPem, ScMqttCertPem
            // and ScCaCertPem, in that order.
            string payload = "{ \\\"OrgName\\\": \\\"" + orgName + "\\\", \\\"OrgCaCertPem\\\": \\\"" + orgCa + "\\\", \\\"ScServerCertPem\\\": \\\"" + serverCsr + "\\\", \\\"ScMqttCertPem\\\": \\\"" + mqttCsr + "\\\", \\\"ScCaCertPem\\\": \\\"" + serverCaCsr + "\\\" }";
            payload.CleanString();
            return payload;
        }

        internal static string AddDevicesWithExcludeIds(string devicesIds)
        {
            // devicesIds is placed inside square brackets as is, so the caller must supply the
            // list items already quoted and comma-separated; here they form the selection's
            // excludeIds filter.
            return @"mutation
			{
				addDevicesToSite
				(
					input:
				{
					selection:
					{
						filter: { 
							excludeIds:
								[" + devicesIds + @"]
						}
					}
				}
				)
				{
					empty
				}
			}
			";
        }

        internal static string AddFoundDevices(string devicesIds)
        {
            // Uses the listed ids as the selection's restrict list instead of as an exclusion
            // filter.
            return @"mutation
			{
				addDevicesToSite
				(
					input:
				{
					selection:
					{
						restrict: [" + devicesIds + @"]
					}
				}
				)
				{
					empty
				}
			}";
        }

        internal static string AddIpRange(string deviceIps)
        {
            // deviceIps becomes the ipRanges list items as is, and the range always gets the same
            // fixed name; the response returns its id, name and ipCount.
            return @"mutation
			{
				addIpRange
				(
					input:
				{
					name: ""XProtect devices""
					ipRanges:[" + deviceIps + @"]
				}
				) 
				{
					id
					name
					ipCount
				}
			}";
        }

        internal static string AddDeviceWithRestriction(string devicesIds)
        {

            // Same restrict selection as AddFoundDevices, sent as a named operation.
            return @"mutation
			addDevice{
				addDevicesToSite
				(
					input:
				{
					selection:
					{
					restrict: [" + devicesIds + @"]
					}
				}
				)
				{
					empty
				}
      }";
        }

        internal static string QueryDevicesPartOfSite()
        {
            // Returns id, name, address, isManaged and isPartOfSite for devices selected as part
            // of the site.
            return @"query {
				organizations {
					items {
						devices(input: {
							selectionPartOfSite: { }
						}) {
							devices {
								id
								name
								address
								isManaged
								isPartOfSite
							}
						}
					}
				}
			}";
        }

        internal static string QueryNewDiscoveredDevices()
        {

            // Same fields as QueryDevicesPartOfSite, but for discovered devices.
            return @"query {
				organizations {
					items {
						devices(input: {
							selectionDiscovered: { }
						}) {
							devices {
								id
									name
								address
									isManaged

								isPartOfSite
							}
						}
					}
				}
			}";
        }

        internal static string RefreshAllDevices()
        {

            // Takes no arguments: the input is an empty object and the result selects only empty.
            return @"mutation
			{
				refreshAllDevices
				(
					input:
				{

				}
				) 
				{
					empty

				}
			}";
 
        }

        internal static string SetDevicePassword(string id, string name, string password)
        {

            // id, name and password are inserted without surrounding quotes, so string values must
            // arrive already quoted; the result selects changed.
            return @"mutation
			AddDevicesWeFound{
				addDevicesPassword
				(
					input:
				{
					id: " + id + " name: " + name + " password: " + password + @"}
				)
				{
					changed
				}
			}
			";
        }

        internal static string SetPassword(string name, string password)
        {

            // Like SetDevicePassword but without an id, and it selects empty instead of changed.
            return @"mutation
			AddDevicesWeFound{
				addDevicesPassword
				(
					input:
				{
					name: " + name + " password: " + password + @"}
				)
				{
					empty
				}
			}
			";
        }

        internal static string RemoveAllDevices(string devicesToRemove )
        {
            // devicesToRemove fills the restrict list, so only the listed devices are taken out of
            // the site.
            return @"mutation
			removeDevice{
				removeDevicesFromSite
				(
					input:
				{
					selection:
					{
						restrict:[" + devicesToRemove + @"]
					}
				}
				)
				{
					empty
				}
			}
			";
        }
    }
}
