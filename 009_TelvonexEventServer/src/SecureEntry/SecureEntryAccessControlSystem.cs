/*
 * Builds the plugin's access control system from a set of managers and exposes each one through
 * the overridden manager properties. Init creates the command, connection, credential holder and
 * state managers first. It then hands the state manager to the event manager, and creates and
 * applies the configuration manager last, since that one takes both the configuration and the
 * state manager. Close and Dispose both end in CloseManagers, which disposes the configuration,
 * credential holder, event and connection managers and sets them to null, so a later call finds
 * nulls and does nothing.
 */
using Telvonex.EventServer.SecureEntry.Managers;
using VideoOS.Platform.AccessControl.Plugin;
using Telvonex.LoggerRegistryConfig;
using System;
using System.Collections.Generic;
namespace Telvonex.EventServer.SecureEntry
{
    internal class SecureEntryAccessControlSystem : ACSystem, IDisposable
    {
        private SecureEntryCommandManager commandManager;
        private SecureEntryConfigurationManager configurationManager;
        private SecureEntryConnectionManager connectionManager;
        private SecureEntryCredentialHolderManager credentialHolderManager;
        private SecureEntryEventManager eventManager;
        private SecureEntryStateManager stateManager;

        private bool disposedValue;

        public override ACConnectionManager ConnectionManager => connectionManager;
        public override ACConfigurationManager ConfigurationManager => configurationManager;
        public override ACCredentialHolderManager CredentialHolderManager => credentialHolderManager;
        public override ACCommandManager CommandManager => commandManager;
        public override ACStateManager StateManager => stateManager;
        public override ACEventManager EventManager => eventManager;
        /// <summary>
        /// Returns null, so this system offers no external commands.
        /// </summary>
        public override IEnumerable<ACExternalCommand> ExternalCommands => null;

        public override void Init(ACConfiguration acConfig)
        {
            Log.Info("Initializing access control system.");
            commandManager = new SecureEntryCommandManager();
            connectionManager = new SecureEntryConnectionManager();
            credentialHolderManager = new SecureEntryCredentialHolderManager();
            stateManager = new SecureEntryStateManager();
            // The event manager gets the same state manager instance that the configuration
            // manager receives below, so both work on one shared state object.
            eventManager = new SecureEntryEventManager(stateManager);

            // Configuration manager should be initialized last since it relies on other managers to be initialized.
            configurationManager = new SecureEntryConfigurationManager(acConfig, stateManager);
            configurationManager.ApplyConfiguration(acConfig);
        }

        public override void Close()
        {
            Log.Info("Access control system unloaded.");

            CloseManagers();
        }

        public override void SetProperties(IEnumerable<ACProperty> properties)
        {

        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// disposedValue turns repeated Dispose calls into no-ops. Managers are closed only when
        /// disposing is true, which is the case from the public Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    CloseManagers();
                }
                disposedValue = true;
            }
        }

        /// <summary>
        /// Each manager is checked for null before it is disposed and is set to null afterwards.
        /// Calling this again after Close, or before Init has run, therefore skips managers that
        /// were already released or never created.
        /// </summary>
        private void CloseManagers()
        {
            if (configurationManager != null)
            {
                configurationManager.Dispose();
                configurationManager = null;
            }
            if (credentialHolderManager != null)
            {
                credentialHolderManager.Dispose();
                credentialHolderManager = null;
            }
            if (eventManager != null)
            {
                eventManager.Dispose();
                eventManager = null;
            }
            if (connectionManager != null)
            {
                connectionManager.Dispose();
                connectionManager = null;
            }
        }
    }
}
