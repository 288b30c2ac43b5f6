/*
 * Builds a NetworkDevice for a hardware, camera or speaker FQID from that hardware's
 * configuration: address and user name, the HTTPS, port, authentication and certificate settings
 * from the first child of the hardware settings item, and the stored password. The settings are
 * folded into a SecurityOptions flag set. That set decides whether the host is split from the
 * address together with the HTTPS port or the HTTP port. Any other device kind throws before a
 * device is built.
 */
using System;
using System.ComponentModel;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;
using Telvonex.OptimizerCommon.Administration;
using Telvonex.OptimizerCommon.Network;
using Telvonex.OptimizerCommon.Administration.MipSdk;

namespace Telvonex.OptimizerCommon.DriverCommands
{
  /// <summary>
  /// Factory for IDevice class returned from DriverCommand.
  /// </summary>
  [Localizable(false)]
  public class NetworkDeviceFactory
  {
    /// <summary>
    /// Created on the first call and reused after that; each call repopulates it for the requested
    /// device before reading from it.
    /// </summary>
    private static DeviceConfigurationItems deviceConfigurationItems;

    /// <summary>
    /// Create a new IDevice of suitable class.
    /// </summary>
    /// <param name="device">The device to use.</param>
    /// <returns>Network device correctly configured.</returns>
    public static NetworkDevice Create(FQID device)
    {
      // Defaults kept when no matching property is found; no property in the loops below changes
      // the HTTP port.
      string address = "http://0.0.0.0/";
      int httpPort = 80;
      int primaryHttpsPort = 443;
      string username = "root";
      string password;
      bool forceHttps = false;
      SecurityOptions securityOptions = SecurityOptions.None;

      if (deviceConfigurationItems == null)
      {
        deviceConfigurationItems = new DeviceConfigurationItems();
      }

      // Every other kind reaches the else branch and throws, so password is always assigned before
      // it is used below.
      if (device.Kind == Kind.Hardware || device.Kind == Kind.Camera || device.Kind == Kind.Speaker)
      {
        // Demux cameras gets their settings from the Hardware object
        deviceConfigurationItems.PopulateConfigurationItems(device, true, false);

        // Hardware Hardware (not HardwareSettings) has web server IP address and credentials
        foreach (Property p in deviceConfigurationItems.HardwareConfigurationItem.Properties)
        {
          if (p.Key == "Address")
          {
            address = p.Value;
          }
          else if (p.Key == "UserName")
          {
            username = p.Value;
          }
        }

        // Hardware HardwareSettings has web server ports and configuration
        ConfigurationItem settings = deviceConfigurationItems.HardwareSettingsConfigurationItem;
        // Keys are matched by prefix with StartsWith, so whatever follows the last slash is
        // ignored.
        foreach (Property p in settings.Children[0].Properties) //0:DeviceBrand 1:TCP
        {
          if (p.Key.StartsWith("hardware/HTTPSEnabled/"))
          {
            // ToLower makes the check case-insensitive, so "Yes" also counts; if several such keys
            // appear, the last one decides.
            forceHttps = p.Value.ToLower().Equals("yes");
          }
          else if (p.Key.StartsWith("hardware/HTTPSPort/"))
          {
            // int.Parse throws if the value is not a whole number.
            primaryHttpsPort = int.Parse(p.Value);
          }
          else if (p.Key.StartsWith("hardware/AuthenticationType/"))
          {
            if (p.Value == "Digest")
              securityOptions |= SecurityOptions.ForceDigest;
          }
          else if (p.Key.StartsWith("hardware/HTTPSValidateCertificate/"))
          {
            if (p.Value.ToLower().Equals("yes"))
              securityOptions |= SecurityOptions.ValidateCertificate;
          }
          else if (p.Key.StartsWith("hardware/HTTPSValidateHostname/"))
          {
            if (p.Value.ToLower().Equals("yes"))
              securityOptions |= SecurityOptions.ValidateHostname;
          }
        }
        if (forceHttps)
          securityOptions |= SecurityOptions.ForceHttps;


        // Get password
        password = deviceConfigurationItems.GetPassword();
      }
      else
      {
        throw new Exception("LocalDriverCommands only supports Kind.Hardware, Kind.Camera and Kind.Speaker");
      }

      // Address examples: 'https://192.168.0.90:50992/', '192.168.0.90'
      string ipAddress;
      // Which port is passed by ref follows ForceHttps: the HTTPS port for HTTPS devices and the
      // HTTP port otherwise, so only that one can be changed by the helper.
      if (securityOptions.HasFlag(SecurityOptions.ForceHttps))
        ipAddress = DeviceHelper.GetHostFromAddress(address, ref primaryHttpsPort);
      else
        ipAddress = DeviceHelper.GetHostFromAddress(address, ref httpPort);

      return new NetworkDevice(ipAddress, username, password, httpPort, primaryHttpsPort, securityOptions);
    }
  }
}
