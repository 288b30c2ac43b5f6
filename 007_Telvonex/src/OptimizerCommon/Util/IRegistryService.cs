/*
 * Abstracts named string and boolean storage: reads take a caller-supplied default, and there are
 * writes and deletes. Each call has a flag that selects user-specific scope.
 */
namespace Telvonex.OptimizerCommon.Util
{
    interface IRegistryService
    {
        string ReadString(string name, string defaultValue, bool isUserSpecific = false);
        void WriteString(string name, string value, bool isUserSpecific = false);
        bool ReadBool(string name, bool defaultValue, bool isUserSpecific = false);
        void WriteBool(string name, bool boolean, bool isUserSpecific = false);
        void DeleteValue(string name, bool isUserSpecific = false);
    }
}
