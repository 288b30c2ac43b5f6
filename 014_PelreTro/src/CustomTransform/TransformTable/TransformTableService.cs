/*
 * Reads lens transform tables from a camera over HTTP. IsSupported does a GET on the parameter CGI
 * and looks for the transform-table property set to yes. The other calls POST a JSON Request to
 * the transform-table CGI and deserialize the text reply into the matching Response type.
 * ThrowOnError then turns a reported error into an exception before any data is used. Every
 * request is built by CreateHttpWebRequest from the host, port and credentials stored at
 * construction, so one instance talks to one device.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using System.Collections.Generic;
using VideoOS.Platform.ConfigurationItems;
using Telvonex.OptimizerCommon;

namespace CustomTransform.TransformTable
{
    public class TransformTableService : ITransformTableService
    {
        /// <summary>
        /// Version sent in every request; it is separate from the version passed to
        /// IsSupportedVersion.
        /// </summary>
        private Version apiVersion;
        private string host;
        private int port;
        private NetworkCredential credentials;
        private readonly string paramCgiPath = "telvonex-cgi/view/param.cgi";
        private readonly string apiPath = "telvonex-cgi/transform-table.cgi";
        private readonly string identificationProperty = "Properties.TransformTable.TransformTable";
        private readonly string context = "DewarpingSDK";

        public TransformTableService(Version apiVersion, string host, int port, string userName, string password)
        {
            this.apiVersion = apiVersion;
            this.host = host;
            this.port = port;
            this.credentials = new NetworkCredential(userName, password);
        }

        public bool IsSupported()
        {
            // Lists the parameter group named by identificationProperty; the reply is plain text,
            // not JSON.
            string response = CallGetMethod(paramCgiPath, "action=list&group=" + identificationProperty);
            // True only if the text contains the property name followed by "=yes"; a value such as
            // "=no" gives false.
            bool supported = Regex.IsMatch(response, string.Format("{0}=yes", identificationProperty));

            return supported;
        }

        public bool IsSupportedVersion(Version version)
        {
            // The request carries this service's own apiVersion; the argument is only compared
            // with the device's list.
            var request = new Request(apiVersion, context, "getSupportedVersions");
            var response = JsonConvert.DeserializeObject<GetSupportedVersionsResponse>(CallPostMethod(apiPath, JsonConvert.SerializeObject(request)));
            ThrowOnError(response);
            // Version equality compares every defined component, so 1.0 does not match 1.0.0.
            return response.Data.ApiVersions.Any(v => v == version);
        }

        public IEnumerable<TableDescription> ListTables()
        {
            var request = new Request(apiVersion, context, "listTables");
            var response = JsonConvert.DeserializeObject<ListTableResponse>(CallPostMethod(apiPath, JsonConvert.SerializeObject(request)));
            ThrowOnError(response);
            // Returns the device's list unchanged; it is null if the reply has no items array.
            return response.Data.TableDescriptionList;
        }

        public byte[] GetTable(TableDescription tableDescription)
        {
            var id = tableDescription.Id;
            var request = new GetTableRequest(apiVersion, context, "getTable", id);
            var response = JsonConvert.DeserializeObject<GetTableResponse>(CallPostMethod(apiPath, JsonConvert.SerializeObject(request)));
            ThrowOnError(response);

            // Throws FormatException if the table text is not valid base64.
            return Convert.FromBase64String(response.Data.TableDataBase64);
        }

        private void ThrowOnError(Response response)
        {
            // Checked before Data is touched, so a device error surfaces as this message rather
            // than a null reference.
            if (response.Error != null)
            {
                // Placeholders are out of order on purpose: {2} is the method, {0} the message,
                // {1} the code. An example result is: Device returned an error for method
                // "getTable": <message> (code: 3).
                throw new Exception(string.Format("Device returned an error for method \"{2}\": {0} (code: {1})",
                    response.Error.Message, response.Error.Code, response.Method));
            }
        }

        public string CallGetMethod(string path, string query)
        {
            HttpWebRequest request = CreateHttpWebRequest(path, query);

            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                // Reads the whole body as text. GetResponse raises WebException for HTTP error
                // statuses, so callers see those as exceptions.
                return new StreamReader(response.GetResponseStream()).ReadToEnd();
            }
        }

        public string CallPostMethod(string path, string postString)
        {
            HttpWebRequest request = CreateHttpWebRequest(path, "");

            request.Method = "POST";
            byte[] bytes = Encoding.UTF8.GetBytes(postString);
            // ContentLength is the UTF-8 byte count, not the character count; "é" counts as 2.
            request.ContentLength = bytes.Length;
            Stream reqStream = request.GetRequestStream();
            reqStream.Write(bytes, 0, bytes.Length);
            // The request stream is closed before GetResponse so the body is complete when the
            // request is sent.
            reqStream.Close();

            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                return new StreamReader(response.GetResponseStream()).ReadToEnd();
            }
        }

        private HttpWebRequest CreateHttpWebRequest(string path, string query)
        {
            UriBuilder builder = new UriBuilder();
            builder.Host = host;
            builder.Scheme = "http://";
            builder.Port = port;
            builder.Path = path;
            builder.Query = query;

            var request = (HttpWebRequest)WebRequest.Create(builder.ToString());
            // Redirects are not followed, so the credentials go only to the URL built here.
            request.AllowAutoRedirect = false;
            request.Credentials = credentials;
            return request;
        }
    }
}
