// Stand-in for the VMS SDK (VideoOS.*): a driver's connection to its hardware; the framework connects it with the hardware's address, credentials and settings. See the README.
using System;
using System.Collections.Generic;
using System.Security;
using VideoOS.Platform.DriverFramework.Data.Settings;

namespace VideoOS.Platform.DriverFramework.Managers
{
    public abstract class ConnectionManager
    {
        protected ConnectionManager(Container container)
        {
            Container = container;
        }

        protected Container Container { get; }

        public abstract bool IsConnected { get; }

        public abstract void Connect(Uri uri, string userName, SecureString password, ICollection<HardwareSetting> hardwareSettings);

        public abstract void Close();
    }
}
