/*
 * An immutable pair of a version string that the version service compares, such as "24.1", and its
 * display name, such as "2024 R1".
 */
namespace Telvonex.OptimizerCommon.Administration
{
    public class XProtectVersion
    {
        public XProtectVersion(string value, string niceName)
        {
            Value = value;
            NiceName = niceName;
        }

        public string Value { get; private set; }
        public string NiceName { get; private set; }
    }
}
