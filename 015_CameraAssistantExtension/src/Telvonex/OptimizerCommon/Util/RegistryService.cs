/*
 * Contract for reading and writing named string and bool settings with defaults, each call taking
 * an isUserSpecific switch that defaults to false. The file also defines device types and a
 * delegate that returns Device details.
 */
using Telvonex.OptimizerCommon.Persistence;
using System;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Util
{
    internal delegate Device DeviceDetailsEventHandler(object sender, EventArgs e);

    internal enum DeviceType
    {
        Generic,
        Radar,
        Speaker,
        Camera,
        Output
    }

    internal interface IRegistryService
    {
        string ReadString(string name, string defaultValue, bool isUserSpecific = false);
        void WriteString(string name, string value, bool isUserSpecific = false);
        bool ReadBool(string name, bool defaultValue, bool isUserSpecific = false);
        void WriteBool(string name, bool boolean, bool isUserSpecific = false);
        void DeleteValue(string name, bool isUserSpecific = false);
    }

    /// <summary>
    /// Each value is a separate bit, so flags combine: ForceDigest | ForceHttps is 3.
    /// </summary>
    [Flags]
    internal enum SecurityOptions
    {
        None = 0,
        ForceDigest = 1,
        ForceHttps = 2
    }
}
