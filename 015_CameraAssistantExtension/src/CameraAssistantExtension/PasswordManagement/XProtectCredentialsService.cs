/*
 * Writes a device's user name and password into the server's hardware configuration and verifies
 * them by reading them back. SetCredentials saves the old pair, sets the name and then the
 * password. On a failed write or a mismatched read-back, it writes old values back before throwing
 * AccountException with a fixed message. DeviceListManager filters on that exact message, so
 * changing the text changes which errors end its whole run.
 */
using System;
using Telvonex.OptimizerCommon.Administration;
using Telvonex.OptimizerCommon.Util;
using VideoOS.ConfigurationAPI;
using System.ComponentModel;

namespace CameraAssistantExtension.PasswordManagement
{
    [Localizable(false)]
    class XProtectCredentialsService : ICredentialsService
    {
        private IHardwareConfigurationService hardwareConfigService;
        private Device device;
        /// <summary>
        /// Every AccountException from this class carries this text, and the caller's catch filter
        /// compares it literally.
        /// </summary>
        private string exceptionMessage = "Credentials could not be set";

        public XProtectCredentialsService(Device device)
        {
            // Reads the master site at construction, so one must exist before this class is
            // created.
            this.hardwareConfigService = new HardwareConfigurationService(VideoOS.Platform.EnvironmentManager.Instance.MasterSite.ServerId);
            this.device = device;
        }

        /// <summary>
        /// Sets Credentials and in case of fail rewriting with old credentials
        /// </summary>
        public void SetCredentials(string userName, string password)
        {
            // UserData is cast to the hardware ConfigurationItem used by every read and write
            // below.
            ConfigurationItem hardware = (ConfigurationItem)device.UserData;

            // Save old credentials to restore in case of fail
            GetCredentials(hardware, out string oldUserName, out string oldPassword);

            // The name is written before the password; a failure here throws before anything else
            // is changed.
            SetUserName(hardware, userName);

            try
            {
                SetPassword(hardware, password);
            }
            catch (Exception)
            {
                // After a failed password write, only the old user name is written back.
                RestoreCredentials(hardware, oldUserName);
                throw new AccountException(exceptionMessage);
            }

            // The read-back compares both values exactly, so any difference in the stored name or
            // password counts as failure.
            bool credentialsSetSuccessfully = CheckCredentials(hardware, userName, password);

            if (!credentialsSetSuccessfully)
            {
                // Here both old values are written back. An exception thrown while restoring is
                // not wrapped and replaces the AccountException.
                RestoreCredentials(hardware, oldUserName, oldPassword);
                throw new AccountException(exceptionMessage);
            }
        }

        /// <summary>
        /// Sets the username
        /// </summary>
        private void SetUserName(ConfigurationItem hardware, string userName)
        {
            try
            {
                hardwareConfigService.SetUserName(hardware, userName);
            }
            catch (Exception)
            {
                throw new AccountException(exceptionMessage);
            }
        }

        /// <summary>
        /// Sets the password
        /// </summary>
        private void SetPassword(ConfigurationItem hardware, string password)
        {
            try
            {
                hardwareConfigService.SetPassword(hardware, password);
            }
            catch (Exception)
            {
                throw new AccountException(exceptionMessage);
            }
        }

        private void GetCredentials(ConfigurationItem hardware, out string userName, out string password)
        {
            try
            {
                userName = hardwareConfigService.GetUserName(hardware);
                password = hardwareConfigService.GetPassword(hardware);
            }
            catch
            {
                // A failure reading either value becomes an AccountException with the shared
                // message.
                throw new AccountException(exceptionMessage);
            }
        }

        private void RestoreCredentials(ConfigurationItem hardware, string userNameOld, string passwordOld = null)
        {
            hardwareConfigService.SetUserName(hardware, userNameOld);

            // A null old password means the password is left as it is; only the read-back failure
            // path passes one.
            if (passwordOld != null)
            {
                hardwareConfigService.SetPassword(hardware, passwordOld);
            }
        }

        private bool CheckCredentials(ConfigurationItem hardware, string userName, string password)
        {
            string storedUserName, storedPassword;
            try
            {
                GetCredentials(hardware, out storedUserName, out storedPassword);
            }
            catch (Exception)
            {
                // Wraps the read failure in a plain Exception, which the reset loop's
                // AccountException and DeviceDriverException handlers do not catch.
                throw new Exception("Error when checking credentials");
            }

            return (userName == storedUserName && password == storedPassword);
        }
    }
}
