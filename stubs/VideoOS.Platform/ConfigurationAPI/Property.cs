// Stand-in for the VMS SDK (VideoOS.*): one key/value setting of a configuration item. See the README.
namespace VideoOS.ConfigurationAPI
{
    public class Property
    {
        public string Key { get; set; }

        public string Value { get; set; }

        public string DisplayName { get; set; }

        public string ValueType { get; set; } = "String";

        public bool IsSettable { get; set; } = true;

        /// <summary>
        /// The allowed values (name shown, value stored); empty when any value is allowed.
        /// </summary>
        public ValueTypeInfo[] ValueTypeInfos { get; set; } = new ValueTypeInfo[0];
    }
}
