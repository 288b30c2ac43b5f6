// Stand-in for the VMS SDK (VideoOS.*): what an export covers (items, time span, destination). See the README.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.Client
{
    public class ExportParameters
    {
        public List<Item> Items { get; set; } = new List<Item>();
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string DestinationPath { get; set; }
    }
}
