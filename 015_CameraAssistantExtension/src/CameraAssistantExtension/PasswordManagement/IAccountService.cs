/*
 * Account operations: generate a password, and check whether a named account exists on a device.
 * It can also add or reset an account through a device driver, and test a name and password pair.
 */
using Telvonex.OptimizerCommon.Network;
using System;
using System.Threading.Tasks;

namespace CameraAssistantExtension.PasswordManagement
{
    internal interface IAccountService
    {
        String GeneratePassword();
        Task<bool> HasAccountAsync(IDeviceDriver deviceDriver, String accountName);
        Task SetAccountAsync(IDeviceDriver deviceDriver, AccountAction action, String accountName, String password);
        Task<bool> TestAccountAsync(String accountName, String password);

    }
}
