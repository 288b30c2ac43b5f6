using Telvonex.LoggerRegistryConfig;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Administration
{
    [Localizable(false)]
    public class XProtectVersionService
    {
        // Example
        // Client version: 13.1
        // Example Client product name: Milestone XProtect® Corporate 2019 R1 (64-bit)
        // Example Client product build number: v9.1a(2019-04-29).088
        // Server version: 13.1
        // Example Sever product name: Directory Enterprise Plugin 13.1
        // Example Sever product build number: v9.1a(2019-04-15).010
        internal static bool IsSameOrNewerClientVersion(XProtectVersion requiredVersion)
        {
            // Takes the first run of digits and dots in the product string, e.g. "13.1".
            var match = Regex.Match(EnvironmentManager.Instance.EnvironmentProduct, @".+?([\d\.]+)", RegexOptions.None);
            if (!match.Success)
            {
                throw new Exception("Product version not found");
            }

            var versionString = match.Groups[1].Value;
            // Padding to "09.x" makes the string comparison rank it below "10.0"; unpadded, "9.1"
            // would compare as newer.
            if (versionString.StartsWith("9."))
            {
                versionString = "0" + versionString;
            }

            if (IsSmartClient()) // SmartClient
            {
                // Ordinal comparison of strings, e.g. "13.2" against "13.1" gives true; both
                // branches compare the same way.
                return versionString.ToString().CompareTo(requiredVersion.Value) >= 0;
            }

            // MGMT CLIENT
            return versionString.ToString().CompareTo(requiredVersion.Value) >= 0;
        }

        internal static bool IsSameOrNewerServerVersion(XProtectVersion requiredVersion)
        {
            // In the management client the local product version is taken as the server version.
            if (EnvironmentManager.Instance.EnvironmentType == EnvironmentType.Administration)
            {
                return IsSameOrNewerClientVersion(requiredVersion);
            }

            var serverItem = Configuration.Instance.GetItemsByKind(Kind.Server).FirstOrDefault();
            // A server item without a "ProductName" property throws here rather than reaching the
            // null check.
            var productName = serverItem.Properties.FirstOrDefault(p =>
                p.Key == "ProductName").Value;
            if (productName == null)
            {
                Log.Error("ProductName is null");
                return false;
            }

            var serverVersion = ParseServerVersion(productName);
            return serverVersion.CompareTo(requiredVersion.Value) >= 0;
        }

        internal static bool IsSmartClient()
        {
            return EnvironmentManager.Instance.EnvironmentType == EnvironmentType.SmartClient;
        }

        internal static bool IsCCode()
        {
            var serverType = SystemInfoHelper.GetServerType();

            switch (serverType)
            {
                case ServerType.Corporate:
                case ServerType.Expert:
                case ServerType.ProfessionalPlus:
                case ServerType.EssentialPlus:
                case ServerType.ExpressPlus:
                    return true;
            }

            return false;
        }

        internal static string ParseServerVersion(string productName)
        {
            int milestoneVersion = 0;
            int version = 0;

            // Splitting on non-digits, e.g. "... 2019 R1" gives "2019" then "1", which produces
            // "13.1".
            var numberSections = Regex.Split(productName, @"\D+");
            foreach (var number in numberSections)
            {
                if (!string.IsNullOrEmpty(number))
                {
                    if (number.StartsWith("20"))
                    {
                        var versionNumber = int.Parse(number);
                        if (milestoneVersion == 0)
                        {
                            // The first number starting with "20" becomes the major, e.g. 2016
                            // gives 10; from 2020 the major is the year's last two digits, e.g.
                            // 2024 gives 24 (see XProtectVersions).
                            milestoneVersion = versionNumber >= 2020 ? versionNumber - 2000 : versionNumber - 2006;
                            continue;
                        }
                    }

                    if (milestoneVersion != 0)
                    {
                        version = int.Parse(number);

                        // Milestone reports their "R2" version as "0.1" in the API and their R3 version as "0.2" etc
                        // 16R1 16.0
                        // 16R2 16.0.1
                        // 16R3 16.0.2
                        if (milestoneVersion < 11) // from 2017 and forward there is also a change from R3 having 3.0 to 2.0 etc. (Not checking explicit for 17 but any old release will not be using this API anyway)
                        {
                            // Majors below 11 are shifted down one, e.g. "2016 R2" gives "10.1";
                            // the result is clamped at 0.
                            version -= 1;
                            if (version < 0)
                            {
                                version = 0;
                            }
                        }

                        break;
                    }
                }
            }

            // With no year found, the result is "0.0".
            return milestoneVersion + "." + version;
        }
    }
}
