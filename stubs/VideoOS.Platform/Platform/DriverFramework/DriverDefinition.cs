// Stand-in for the VMS SDK (VideoOS.*): the entry point of a driver of the Recording Server's driver framework; the host creates a container per hardware with it. See the README.
using System;
using System.Collections.Generic;
using System.Security;
using VideoOS.Platform.DriverFramework.Data.Settings;
using VideoOS.Platform.DriverFramework.Definitions;

namespace VideoOS.Platform.DriverFramework
{
    public abstract class DriverDefinition
    {
        private DriverInfo driverInfo;

        /// <summary>What the driver says about itself, asked once.</summary>
        public DriverInfo DriverInfo => driverInfo ?? (driverInfo = CreateDriverInfo());

        protected abstract Container CreateContainer(Uri uri, string userName, SecureString password, ICollection<HardwareSetting> hardwareSettings);

        protected abstract DriverInfo CreateDriverInfo();

        /// <summary>The framework's call: a new container for one hardware (null when the driver could not make one).</summary>
        internal Container NewContainer(Uri uri, string userName, SecureString password, ICollection<HardwareSetting> hardwareSettings)
        {
            return CreateContainer(uri, userName, password, hardwareSettings);
        }
    }
}
