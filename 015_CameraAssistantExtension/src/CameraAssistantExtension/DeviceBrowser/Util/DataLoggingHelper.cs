using System.Security.Cryptography;
using System.Text;
using Telvonex.OptimizerCommon.Util;

namespace CameraAssistantExtension.DeviceBrowser.Util
{
    /// <summary>
    /// Identifies a device in usage data without giving away its serial number.
    /// </summary>
    internal static class DataLoggingHelper
    {
        /// <summary>
        /// The SHA-256 of the serial number as lowercase hex; empty without a device or serial.
        /// </summary>
        public static string GetDeviceId(Device device)
        {
            if (string.IsNullOrEmpty(device?.SerialNumber))
            {
                return string.Empty;
            }

            using (var sha = SHA256.Create())
            {
                var sb = new StringBuilder();
                foreach (byte b in sha.ComputeHash(Encoding.UTF8.GetBytes(device.SerialNumber)))
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
