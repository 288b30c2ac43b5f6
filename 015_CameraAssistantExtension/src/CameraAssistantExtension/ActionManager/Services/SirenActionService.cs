/*
 * Fetches the siren profiles of one device after confirming the device lists API version "1.0".
 * Both requests go through a driver built from the device identifier, and each profile is paired
 * with that identifier. Version problems surface as SirenAPIException.
 */
using Telvonex.OptimizerCommon.Actions.Siren;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using CameraAssistantExtension.ActionManager.Siren;
using VideoOS.Platform;

namespace CameraAssistantExtension.ActionManager.Services
{
    internal interface ISirenActionService
    {
        Task<IEnumerable<DeviceProfile>> GetProfilesAsync(FQID deviceFqid);
    }

    internal class SirenActionService : ISirenActionService
    {
        private readonly ISirenApiService apiService = new SirenApiService();
        private readonly string supportedApiVersion = "1.0";

        [Localizable(false)]
        public async Task<IEnumerable<DeviceProfile>> GetProfilesAsync(FQID fqid)
        {
            var driver = new Telvonex.OptimizerCommon.DriverCommands.DriverCommandSender(fqid);

            var versions = await apiService.RequestVersionAsync(driver);
            // An empty version list and a list without the exact string "1.0" both throw, so
            // profiles are requested only from devices listing that version.
            if (versions.Count == 0)
            {
                throw new SirenAPIException("Could not check Siren Api version");
            }

            if (!versions.Contains(supportedApiVersion))
            {
                throw new SirenAPIException($"Siren Api version {supportedApiVersion} not supported by device");
            }

            var profile = await apiService.RequestProfilesAsync(driver);

            // Lazy projection: new DeviceProfile objects are created each time the returned
            // sequence is enumerated.
            return profile.Select(p => new DeviceProfile() { Profile = p, Device = fqid });
        }
    }

    [Serializable]
    internal class SirenAPIException : Exception
    {
        internal SirenAPIException(string message)
        : base(message)
        {

        }
    }
}
