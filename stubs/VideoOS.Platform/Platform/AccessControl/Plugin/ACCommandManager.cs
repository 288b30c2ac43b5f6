// Stand-in for the VMS SDK (VideoOS.*): runs a command of the VMS (e.g. from an operator or a rule) on an element of an access-control system. See the README.

namespace VideoOS.Platform.AccessControl.Plugin
{
    public abstract class ACCommandManager
    {
        public abstract ACCommandResult ExecuteCommand(string operationableInstanceId, string commandTypeId);
    }
}
