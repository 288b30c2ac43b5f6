/*
 * Declares named registry reads for strings, booleans and integers that each take a default value,
 * writes for strings and booleans, and deletion, all with an isUserSpecific flag that defaults to
 * false.
 */
namespace Telvonex.OptimizerCommon.Util {
    public interface IRegistryService {
        string ReadString(string name, string defaultValue, bool isUserSpecific = false);

        void WriteString(string name, string value, bool isUserSpecific = false);

        bool ReadBool(string name, bool defaultValue, bool isUserSpecific = false);

        int ReadInt(string name, int defaultValue, bool isUserSpecific = false);

        void WriteBool(string name, bool boolean, bool isUserSpecific = false);

        void DeleteValue(string name, bool isUserSpecific = false);
    }
}
