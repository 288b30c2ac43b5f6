/*
 * Declares asynchronous add-or-update of an Aamp server on a recording server item, and
 * synchronous deletion by hardware id.
 */
using System;
using System.Threading.Tasks;
using Telvonex.OptimizerCommon.Util.Data;
using VideoOS.ConfigurationAPI;
using ConfigurationItem = VideoOS.ConfigurationAPI.ConfigurationItem;

namespace CameraAssistantExtension.Speaker.Pro.Services.ServerManagement
{
    internal interface IAampServerManagementService
    {
        /// <summary>
        /// The caller supplies a callback that receives certificate information and returns a bool
        /// asynchronously.
        /// </summary>
        Task<bool> AddOrUpdateServerAsync(
            ConfigurationItem recordingServer,
            string username,
            string password,
            Uri connectionUri,
            string publicKey,
            Func<CertificateInfo, Task<bool>> onRemoteCertificateValidationFailedAsync,
            Guid existingHardwareId);

        void DeleteServer(Guid hardwareId);
    }
}
