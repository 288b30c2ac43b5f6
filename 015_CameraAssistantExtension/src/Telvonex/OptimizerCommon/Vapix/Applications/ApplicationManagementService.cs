/*
 * Fetches the applications installed on a device by sending a GET to the list CGI through the
 * injected driver. The XML reply is deserialized into ApplicationListResponse, and its entries are
 * returned. An empty or null reply gives an empty list instead of a parse error. Parse failures
 * are rethrown with the start of the reply text attached for diagnosis.
 */
using Telvonex.OptimizerCommon.Network;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Vapix.Applications
{
    [Localizable(false)]
    public class ApplicationManagementService : IApplicationManagementService
    {
        private IDeviceDriver deviceDriver;

        public ApplicationManagementService(IDeviceDriver deviceDriver)
        {
            this.deviceDriver = deviceDriver;
        }

        public async Task<IEnumerable<ApplicationInfo>> ListAsync(CancellationToken ct = default)
        {
            string response = await deviceDriver.SendGetCommandAsync("telvonex-cgi/applications/list.cgi", string.Empty, default(CancellationToken));
            if (string.IsNullOrEmpty(response))
            {
                return new List<ApplicationInfo>();
            }
            // The string is re-encoded as UTF-16 bytes so the serializer can read it as a stream.
            using (MemoryStream xmlConverter = new MemoryStream(Encoding.Unicode.GetBytes(response)))
            {
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(ApplicationListResponse));
                    var applicationList = (ApplicationListResponse)serializer.Deserialize(xmlConverter);
                    return applicationList.ApplicationsList;
                }
                catch (InvalidOperationException ex)
                {
                    // ToArray returns the whole buffer whatever the stream position, so the full
                    // reply text is recovered after a failed read.
                    string xmlSample = Encoding.Unicode.GetString(xmlConverter.ToArray());
                    // Only the first 200 characters are kept, so a 500-character reply adds 200
                    // characters plus "...", and the original exception stays as the inner one.
                    throw new InvalidOperationException(ex.Message + " '" + xmlSample.Substring(0, Math.Min(200, xmlSample.Length)) + "...'", ex);
                }
            }
        }
    }
}
