using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Util
{
    /// <summary>
    /// Class that holds data needed for connection of a XProtect site. 
    /// </summary>
    public class SiteData
    {
        /// <param name="isMasterSite">Indicates wheter or not this site is a master or a subsite.</param>
        /// <param name="host">The address to the host where the site could be connected. E.g 127.0.0.1</param>
        /// <param name="port">The port needed for connection. E.g 80 </param>
        /// <param name="siteId">The serverId for the site.</param>
        public SiteData(bool isMasterSite, string host, int port, ServerId siteId)
        {
            // For a subsite the host and port come from its own ServerId, not from the master's
            // login.
            LoginHost = host;
            LoginPort = port;
            SiteId = siteId;
            IsMasterSite = isMasterSite;
        }

        /// <summary>
        /// When set to true, this site is the interconnected site where the current user actually logged in. 
        /// </summary>
        public bool IsMasterSite { get; }

        /// <summary>
        /// The full host to the server, if this site is a slave site this wilol be the routing host. E.g http://routing.surveillance.soap:80/137BF8CA-C76B-D511-91EF-803E63F761B0/
        /// </summary>
        public string LoginHost { get; }

        /// <summary>
        /// The port needed for connection
        /// </summary>
        public int LoginPort { get; }

        /// <summary>
        /// The unique ID of the site.
        /// </summary>
        public ServerId SiteId { get; }
    }
}
