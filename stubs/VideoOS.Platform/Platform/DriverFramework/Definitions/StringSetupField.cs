// Stand-in for the VMS SDK (VideoOS.*): a text setting of a hardware. See the README.
using System;

namespace VideoOS.Platform.DriverFramework.Definitions
{
    public class StringSetupField : ISetupField
    {
        public string Key { get; set; }
        public string DisplayName { get; set; }
        public Guid ReferenceId { get; set; }
        public bool IsVisible { get; set; }
        public bool IsReadOnly { get; set; }
        public string DefaultValue { get; set; }
    }
}
