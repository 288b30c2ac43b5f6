// Stand-in for the VMS SDK (VideoOS.*): what a driver says about itself (id, name, maker, version, products). See the README.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.DriverFramework.Definitions
{
    public class DriverInfo
    {
        public DriverInfo(Guid driverId, string name, string groupName, string version, ProductDefinition[] supportedProducts)
        {
            DriverId = driverId;
            Name = name;
            GroupName = groupName;
            Version = version;
            SupportedProducts = supportedProducts;
        }

        public Guid DriverId { get; }
        public string Name { get; }
        public string GroupName { get; }
        public string Version { get; }
        public ICollection<ProductDefinition> SupportedProducts { get; }
    }
}
