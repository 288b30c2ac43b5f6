using System.Collections.Generic;

namespace Telvonex.OptimizerCommon.Util
{
    /// <summary>
    /// What <see cref="DeviceFinder2" /> lists: hardware with devices of these item types (e.g.
    /// "Camera"), only the maker's hardware or all, and whether passwords are read.
    /// </summary>
    public class DeviceFinder2Settings
    {
        public DeviceFinder2Settings(IList<string> deviceItemTypes, bool onlyTelvonexDevices, bool getPasswords)
        {
            DeviceItemTypes = deviceItemTypes;
            OnlyTelvonexDevices = onlyTelvonexDevices;
            GetPasswords = getPasswords;
        }

        public IList<string> DeviceItemTypes { get; }

        public bool OnlyTelvonexDevices { get; }

        public bool GetPasswords { get; }
    }
}
