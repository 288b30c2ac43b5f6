/*
 * Puts the VMS platform's license manager behind IVmsLicenseManager. It reads activated and
 * reserved license information, and it saves reserved information only in the Smart Client.
 * Platform license-changed messages become a plain .NET event. The platform receiver is registered
 * when the first handler subscribes and unregistered when the last one leaves, so no messages are
 * received while nobody is listening.
 */
using System;
using Telvonex.LoggerRegistryConfig;
using VideoOS.Platform;
using VideoOS.Platform.License;
using VideoOS.Platform.Messaging;
using Env = VideoOS.Platform.EnvironmentManager;

namespace CameraAssistantExtension.SecureEntry.Services.License
{
    internal class XProtectLicenseManager : IVmsLicenseManager
    {
        private object registeredReceiver;

        public virtual event EventHandler LicenseChanged
        {
            add
            {
                InternalLicenseChanged += value;

                // Registers only once, however many handlers are added.
                if (registeredReceiver == null)
                {
                    registeredReceiver = Env.Instance.RegisterReceiver(
                        OnLicenseChangedIndication,
                        new MessageIdFilter(MessageId.System.LicenseChangedIndication));
                }
            }

            remove
            {
                InternalLicenseChanged -= value;

                // Unregisters only after the last handler is gone, and clears the field so a later
                // subscription registers again.
                if (InternalLicenseChanged == null && registeredReceiver != null)
                {
                    Env.Instance.UnRegisterReceiver(registeredReceiver);
                    registeredReceiver = null;
                }
            }
        }

        private event EventHandler InternalLicenseChanged;

        public virtual LicenseResponse GetActivatedLicense(Guid pluginId, string licenseType)
        {
            var licenseManager = EnvironmentManager.Instance.LicenseManager;
            return licenseManager.GetLicense(pluginId, licenseType);
        }

        public virtual LicenseInformation GetReservedLicenseInformation(Guid pluginId, string licenseType)
        {
            var licenseManager = EnvironmentManager.Instance.LicenseManager;
            return licenseManager.ReservedLicenseManager.GetLicenseInformation(pluginId, licenseType);
        }

        public virtual void SaveReservedLicenseInformation(LicenseInformation licenseInformation)
        {
            // Any environment other than the Smart Client throws NotImplementedException, so
            // callers check the environment before saving.
            if (Env.Instance.EnvironmentType != EnvironmentType.SmartClient)
            {
                throw new NotImplementedException(
                    $"Save license information is not supported in environment: {Env.Instance.EnvironmentType}");
            }

            var licenseManager = EnvironmentManager.Instance.LicenseManager;
            licenseManager.ReservedLicenseManager.SaveLicenseInformation(licenseInformation);
        }

        /// <summary>
        /// The message content is not read, so every license-changed indication raises the event
        /// once, and null is returned as the reply.
        /// </summary>
        private object OnLicenseChangedIndication(Message message, FQID destination, FQID sender)
        {
            Log.Debug("New license activation response received");

            InternalLicenseChanged?.Invoke(this, EventArgs.Empty);
            return null;
        }
    }
}
