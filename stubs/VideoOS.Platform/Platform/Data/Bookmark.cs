// Stand-in for the VMS SDK (VideoOS.*): a bookmark: a device's time span with a header and a description. See the README.
using System;

namespace VideoOS.Platform.Data
{
    public class Bookmark
    {
        public FQID BookmarkFQID { get; set; }
        public FQID GetDeviceFQID { get; set; }
        public DateTime TimeBegin { get; set; }
        public DateTime TimeTrigged { get; set; }
        public DateTime TimeEnd { get; set; }
        public string Reference { get; set; }
        public string Header { get; set; }
        public string Description { get; set; }
    }
}
