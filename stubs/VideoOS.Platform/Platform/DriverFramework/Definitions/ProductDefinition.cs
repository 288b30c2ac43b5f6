// Stand-in for the VMS SDK (VideoOS.*): a product a driver supports. See the README.
using System;

namespace VideoOS.Platform.DriverFramework.Definitions
{
    public class ProductDefinition
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }
}
