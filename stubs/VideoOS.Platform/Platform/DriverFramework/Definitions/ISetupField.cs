// Stand-in for the VMS SDK (VideoOS.*): a setting a driver shows in the hardware's settings. See the README.
using System;

namespace VideoOS.Platform.DriverFramework.Definitions
{
    public interface ISetupField
    {
        string Key { get; }
        string DisplayName { get; }
        Guid ReferenceId { get; }
    }
}
