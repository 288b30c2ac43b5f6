/*
 * Runs a named siren profile on a device. It lists the device's profiles, picks the first one
 * whose name matches exactly, and runs it with the configured method. The result of that run
 * becomes the action's result.
 */
namespace Telvonex.EventServer.Actions
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Telvonex.OptimizerCommon.Actions;
    using Telvonex.OptimizerCommon.Actions.Siren;
    using Telvonex.OptimizerCommon.DriverCommands;
    using VideoOS.Platform;

    using Log = Telvonex.LoggerRegistryConfig.Log;

    internal class SirenAction : DriverCommandBaseAction
    {
        private readonly SirenParameter parameter;
        private readonly SirenApiService sirenApiService = new SirenApiService();

        public SirenAction(FQID actionItem, IParameter parameter) : base(actionItem)
        {
            // A parameter of another type becomes null here and is rejected when the action runs.
            this.parameter = parameter as SirenParameter;
        }

        public override async Task<bool> ExecuteAsync()
        {
            // Thrown outside the try, so a missing parameter always reaches the caller.
            if (this.parameter == null)
            {
                throw new Exception("Parameter not set");
            }

            try
            {
                string profileName = this.parameter.ProfileName;
                
                var driver = new DriverCommandSender(ActionItemFqid);
                var profiles = await this.sirenApiService.RequestProfilesAsync(driver);
                // A null profile list and a missing name both end in the logged false below.
                Profile siren = profiles?.FirstOrDefault((Profile p) => p.Name.Equals(profileName));
                if (siren == null)
                {
                    Log.Error("Profile \"" + profileName + "\" is not available on " + this.GetDeviceName());
                    return false;
                }

                // The service's own success flag is passed through unchanged.
                return await this.sirenApiService.ExecuteProfileAsync(driver, siren, this.parameter.Method);
            }
            catch (Exception e)
            {
                // Only expected driver failures become false; all others propagate.
                if (!IsExpectedDriverCommandException(e))
                {
                    throw;
                }

                return false;
            }
        }
    }
}
