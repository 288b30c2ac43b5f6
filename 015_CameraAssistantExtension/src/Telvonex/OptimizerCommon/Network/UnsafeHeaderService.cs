namespace Telvonex.OptimizerCommon.Network
{
    using Telvonex.LoggerRegistryConfig;
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Net.Configuration;
    using System.Reflection;

    /// <summary>
    /// Turns on the useUnsafeHeaderParsing setting through reflection on non-public framework
    /// members. This affects every HttpWebRequest in the app domain, not only this driver's.
    /// </summary>
    [Localizable(isLocalizable: false)]
    public class UnsafeHeaderService
    {
        ///<summary>
        /// Starts the SetAllowUnsafeHeaderParsing method which enables
        /// unsafe header parsing for the current app domain.
        ///</summary>
        public void Start()
        {
            SetAllowUnsafeHeaderParsing20();
        }

        ///<summary>
        /// Set System.Net.Configuration.SettingsSectionInternal.useUnsafeHeaderParsing = true
        ///</summary>
        private static void SetAllowUnsafeHeaderParsing20()
        {

            // Get the assembly that contains the internal class
            Assembly aNetAssembly = Assembly.GetAssembly(typeof(SettingsSection));
            // Each lookup below targets a non-public member. If any one is absent, the method logs
            // and returns without changing anything, so requests keep the default parsing.
            if (aNetAssembly == null)
            {
                Log.Error("Could not get assembly for SettingsSection - could not enable unsafe headers");
                return;
            }

            // Use the assembly in order to get the internal type for the internal class
            Type aSettingsSectionType = aNetAssembly.GetType("System.Net.Configuration.SettingsSectionInternal");
            if (aSettingsSectionType == null)
            {
                Log.Error("Could not get SettingsSectionInternal type - could not enable unsafe headers");
                return;
            }

            // Use the internal static property to get an instance of the internal settings class.
            // If the static instance isn't created already invoking the property will create it for us.
            object anInstance = aSettingsSectionType.InvokeMember("Section",
              BindingFlags.Static | BindingFlags.GetProperty | BindingFlags.NonPublic, null, null, new Object[] { }, CultureInfo.InvariantCulture);
            if (anInstance == null)
            {
                Log.Error("Could not get instance of Section - could not enable unsafe headers");
                return;
            }

            // Locate the private field on the instance that controls this functionality
            FieldInfo aUseUnsafeHeaderParsing = aSettingsSectionType.GetField("useUnsafeHeaderParsing", BindingFlags.NonPublic | BindingFlags.Instance);
            if (aUseUnsafeHeaderParsing == null)
            {
                Log.Error("Could not get field info - could not enable unsafe headers");
                return;
            }

            // Written on the shared Section instance, so the change lasts for the app domain's
            // life, and calling Start again just writes the same value.
            aUseUnsafeHeaderParsing.SetValue(anInstance, true);
        }
    }
}
