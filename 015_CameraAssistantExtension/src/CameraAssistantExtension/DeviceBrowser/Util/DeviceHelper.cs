/*
 * Turns a device's security options into browser security flags by inversion: each validation the
 * device leaves off becomes an ignore flag, so a device validating both yields no flags. Proxy
 * devices are judged by their proxy options instead.
 */
using System;
using Telvonex.OptimizerCommon.Util;
using Telvonex.WebBrowser;
using CameraAssistantExtension.DeviceBrowser.Proxy;

namespace CameraAssistantExtension.DeviceBrowser.Util
{
    internal static class DeviceHelper
    {
        /// <summary>
        /// Returns device's security options in a format to be used in BrowserCtrlWithASES
        /// </summary>
        public static BrowserSecurityOptions GetBrowserSecurityOptionsForDevice(Device device)    
        {
            // Checked before the proxy branch, so a proxy device without its own SecurityOptions
            // also throws.
            if (!device.SecurityOptions.HasValue)
            {
                throw new ArgumentException("Device's security options not set");
            }

            BrowserSecurityOptions securityOptions = 0;
            var secOpt = device is IProxyDevice ? ((IProxyDevice)device).ProxySecurityOptions : device.SecurityOptions.Value;

            // Example: options holding only ValidateHostname give IgnoreCertificateDateTimeErrors
            // alone.
            if (!secOpt.HasFlag(SecurityOptions.ValidateCertificate))
            {
                securityOptions |= BrowserSecurityOptions.IgnoreCertificateDateTimeErrors;
            }

            if (!secOpt.HasFlag(SecurityOptions.ValidateHostname))
            {
                securityOptions |= BrowserSecurityOptions.IgnoreCertificateHostnameMismatch;
            }

            return securityOptions;
        }
    }
}
