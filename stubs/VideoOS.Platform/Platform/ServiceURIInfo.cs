// Stand-in for the VMS SDK (VideoOS.*): a service registered on the site (from the site file's "services"). See the README.
using System;

namespace VideoOS.Platform
{
    public class ServiceURIInfo
    {
        public Guid Type { get; set; }
        public string Name { get; set; }
        public string[] UriArray { get; set; }
    }
}
