// Stand-in for the VMS SDK (VideoOS.*): a licence a plug-in asks the VMS for (data only; nothing here grants one). See the README.
using System;

namespace VideoOS.Platform.License
{
    public class LicenseInformation
    {
        public enum CounterMethodEnum
        {
            Manual,
            Automatic
        }

        public Guid PluginId { get; set; }
        public string LicenseType { get; set; }
        public string Name { get; set; }
        public int Counter { get; set; }
        public bool TrialMode { get; set; }
        public CounterMethodEnum CounterMethod { get; set; }
        public DateTime Expire { get; set; }
    }
}
