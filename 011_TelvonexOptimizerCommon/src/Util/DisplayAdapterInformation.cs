using System.ComponentModel;
using System.Linq;
using System.Management;

namespace Telvonex.OptimizerCommon.Util
{
    /// <summary>
    /// The machine's graphics cards, for the session information.
    /// </summary>
    [Localizable(false)]
    public static class DisplayAdapterInformation
    {
        /// <summary>The names of the video controllers, the primary first, separated by ';'. Throws where WMI is missing.</summary>
        public static string GetGraphicsCard()
        {
            using (var searcher = new ManagementObjectSearcher("SELECT Name FROM Win32_VideoController"))
            {
                return string.Join(";", searcher.Get().Cast<ManagementObject>().Select(o => (string)o["Name"]));
            }
        }
    }
}
