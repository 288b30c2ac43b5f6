// Stand-in for the VMS SDK (VideoOS.*): one stored setting of a hardware, handed to its driver on connect. See the README.
namespace VideoOS.Platform.DriverFramework.Data.Settings
{
    public class HardwareSetting
    {
        public HardwareSetting(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; }
        public string Value { get; }
    }
}
