// Stand-in for the VMS SDK (VideoOS.*): one connected access-control system and its managers. See the README.
using System.Collections.Generic;

namespace VideoOS.Platform.AccessControl.Plugin
{
    /// <summary>
    /// Abstract members only; a plug-in supplies every manager and the lifecycle calls.
    /// </summary>
    public abstract class ACSystem
    {
        public abstract ACConnectionManager ConnectionManager { get; }
        public abstract ACConfigurationManager ConfigurationManager { get; }
        public abstract ACCredentialHolderManager CredentialHolderManager { get; }
        public abstract ACCommandManager CommandManager { get; }
        public abstract ACStateManager StateManager { get; }
        public abstract ACEventManager EventManager { get; }
        public abstract IEnumerable<ACExternalCommand> ExternalCommands { get; }
        public abstract void Init(ACConfiguration acConfig);
        public abstract void Close();
        public abstract void SetProperties(IEnumerable<ACProperty> properties);
    }
}
