/*
 * Reads and writes named values under one base key path: in HKEY_CURRENT_USER when isUserSpecific
 * is true, and in HKEY_LOCAL_MACHINE otherwise. Reads open the key read-only and fall back to the
 * caller's default when the key or value is missing or any exception occurs. Writes and deletes go
 * through GetAppKey, which creates the key if needed. The read, write and delete methods log
 * failures instead of throwing them.
 */
using Telvonex.LoggerRegistryConfig;
using Microsoft.Win32;

namespace Telvonex.OptimizerCommon.Util
{
    /// <summary>
    /// Registry service that can handle interacting with different registry keys.
    /// </summary>
    public class RegistryService : IRegistryService
    {
        private string baseKeyPath;

        public RegistryService(string path)
        {
            baseKeyPath = path;
        }

        public string ReadString(string name, string defaultValue, bool isUserSpecific = false)
        {
            var value = defaultValue;
            try
            {
                // OpenSubKey without a writable flag opens the key read-only and returns null when
                // it is absent, which leaves the default in place.
                var registryKey = isUserSpecific ? Registry.CurrentUser.OpenSubKey(baseKeyPath) : Registry.LocalMachine.OpenSubKey(baseKeyPath);
                if(registryKey != null)
                {
                    // The cast throws if the stored value is not a string (a DWORD, for example);
                    // the exception is caught and the default is kept.
                    value = (string)registryKey.GetValue(name, defaultValue);
                }
            }
            catch (System.Exception ex)
            {
                Log.Error($"Failed to read {name} value (using default: {value})", ex);
            }

            return value;
        }

        public void WriteString(string name, string value, bool isUserSpecific = false)
        {
            try
            {
                if (isUserSpecific)
                {
                    var key = GetAppKey(RegistryHive.CurrentUser, RegistryView.Default);
                    key.SetValue(name, value, RegistryValueKind.String);
                }
                else
                {
                    var key = GetAppKey(RegistryHive.LocalMachine, RegistryView.Default);
                    key.SetValue(name, value, RegistryValueKind.String);
                }
            }
            catch (System.Exception ex)
            {
                Log.Error($"Failed to write {name} value", ex);
            }
        }

        public bool ReadBool(string name, bool defaultValue, bool isUserSpecific = false)
        {
            var value = defaultValue;
            try
            {
                var registryKey = isUserSpecific ? Registry.CurrentUser.OpenSubKey(baseKeyPath) : Registry.LocalMachine.OpenSubKey(baseKeyPath);
                if (registryKey != null)
                {
                    // Booleans are stored as DWORDs, where any nonzero value is true: 1 or 5 read
                    // as true and 0 as false. A string value fails the int cast, and the default
                    // is returned.
                    value = (int)registryKey.GetValue(name, defaultValue ? 1 : 0) != 0;
                }
            }
            catch (System.Exception ex)
            {
                Log.Error($"Failed to read {name} value (using default: {value.ToString()})", ex);
            }

            return value;
        }

        public int ReadInt(string name, int defaultValue, bool isUserSpecific = false)
        {
            var value = defaultValue;
            try
            {
                var registryKey = isUserSpecific ? Registry.CurrentUser.OpenSubKey(baseKeyPath) : Registry.LocalMachine.OpenSubKey(baseKeyPath);
                if (registryKey != null)
                {
                    // Accepts both a DWORD and a numeric string: 9222 and "9222" both give 9222,
                    // while "abc" or a value of another kind leaves the default.
                    var valueObject = registryKey.GetValue(name, defaultValue);
                    if(valueObject is int)
                    {
                        value = (int)valueObject;
                    }
                    else if(valueObject is string s1)
                    {
                        if(int.TryParse(s1, out var v))
                        {
                            value = v;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Log.Error($"Failed to read {name} value (using default: {value.ToString()})", ex);
            }

            return value;
        }

        public void WriteBool(string name, bool boolean, bool isUserSpecific = false)
        {
            try
            {
                // Stored as 1 or 0 in a DWORD, the form ReadBool expects.
                int intValue = boolean ? 1 : 0;
                if (isUserSpecific)
                {
                    var key = GetAppKey(RegistryHive.CurrentUser, RegistryView.Default);
                    key.SetValue(name, intValue, RegistryValueKind.DWord);
                }
                else
                {
                    var key = GetAppKey(RegistryHive.LocalMachine, RegistryView.Default);
                    key.SetValue(name, intValue, RegistryValueKind.DWord);
                }
            }
            catch (System.Exception ex)
            {
                Log.Error($"Failed to write {name} value", ex);
            }
        }

        public void DeleteValue(string name, bool isUserSpecific = false)
        {
            try
            {
                if (isUserSpecific)
                {
                    var key = GetAppKey(RegistryHive.CurrentUser, RegistryView.Default);
                    // RegistryKey.DeleteValue throws if the value does not exist; that case is
                    // caught and logged like any other failure.
                    key.DeleteValue(name);
                }
                else
                {
                    var key = GetAppKey(RegistryHive.LocalMachine, RegistryView.Default);
                    key.DeleteValue(name);
                }
            }
            catch (System.Exception ex)
            {
                Log.Error($"Failed to delete value: \"{name}\"", ex);
            }
        }

        public RegistryKey GetAppKey(RegistryHive registryHive, RegistryView registryView)
        {
            // CreateSubKey opens the key for writing and creates any missing part of the path;
            // RegistryView.Default follows the bitness of the running process.
            return RegistryKey.OpenBaseKey(registryHive, registryView).CreateSubKey(baseKeyPath);
        }
    }
}
