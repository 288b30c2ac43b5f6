/*
 * Supplies the driver framework with this driver's two entry points: a factory for the driver
 * container and a description of the driver. CreateContainer first sets up logging and tracking,
 * then reads the serial number from the hardware settings only to log it, and builds an
 * AampDriverContainer bound to this definition. Both methods log and track any exception and
 * return null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security;
using Telvonex.AudioManagerProDriver.DriverFramework;
using VideoOS.Platform.DriverFramework;
using VideoOS.Platform.DriverFramework.Definitions;
using VideoOS.Platform.DriverFramework.Data.Settings;
using Telvonex.LoggerRegistryConfig;
using Telvonex.AudioManagerProDriver.Util;

namespace Telvonex.AudioManagerProDriver
{
    public class AudioManagerProDriverDefinition : DriverDefinition
    {
        protected override Container CreateContainer(Uri uri, string userName, SecureString password, ICollection<HardwareSetting> hardwareSettings)
        {
            try
            {
                // Runs before the first Log call below so the log writer and tracker exist; true
                // selects driver-mode logging, which adds the driver prefix and writes to the
                // framework's driver log.
                DiagnosticsHelper.InitLoggingAndTracking(Assembly.GetExecutingAssembly(), true);

                // The key match is exact and case-sensitive; if no such setting exists,
                // serialNumber is null and the message shows empty parentheses.
                var serialNumber = hardwareSettings.FirstOrDefault(s => s.Key.Equals("SerialNumber"))?.Value;
                Log.Debug($"Creating driver container for TELVONEX Audio Manager Pro ({serialNumber})");

                return new AampDriverContainer(this);
            }
            catch (Exception ex)
            {
                Log.Error("Error when creating driver container", ex);
                Tracker.Instance.TrackException(ex);
            }

            return null;
        }

        protected override DriverInfo CreateDriverInfo()
        {
            try
            {
                Log.Debug("Creating driver info for TELVONEX Audio Manager Pro");

                // The driver ID string is parsed into a Guid on every call; a malformed value
                // throws here and the catch returns null.
                return new DriverInfo(
                    new Guid(Definitions.DriverId),
                    Definitions.DriverName,
                    Definitions.Telvonex,
                    Definitions.DriverFirmwareVersion,
                    new[] { Definitions.Product });
            }
            catch (Exception ex)
            {
                Log.Error("Error when creating driver info", ex);
                Tracker.Instance.TrackException(ex);
                return null;
            }
        }
    }
}
