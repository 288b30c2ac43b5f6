/*
 * Registers the Secure Entry access-control plugin with the VMS and owns the services it needs.
 * Init checks the server version, subscribes to configuration-changed indications, and adds the
 * plugin only when the web-service client reports it is configured. The services are not built in
 * Init. The first configuration-changed indication creates the audit log and authorization
 * services and, when the client is configured, also the time-profile sync and device-discovery
 * server. An interlocked flag makes this happen at most once. Close disposes them in one pass,
 * unregisters the receiver and closes the web-service client.
 */
using Telvonex.ApplicationTracking;
using Telvonex.EventServer.SecureEntry;
using Telvonex.EventServer.SecureEntry.Protocol;
using Telvonex.EventServer.SecureEntry.Security;
using Telvonex.EventServer.SecureEntry.Services.Audit;
using Telvonex.EventServer.SecureEntry.Util;
using Telvonex.OptimizerCommon.Administration;
using Telvonex.OptimizerCommon.Actions;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using VideoOS.Platform;
using VideoOS.Platform.AccessControl.Plugin;
using VideoOS.Platform.Messaging;
using LogLog = Telvonex.LoggerRegistryConfig.Log;

namespace Telvonex.EventServer
{
    public class SecureEntryPluginDefinition : ACPluginDefinition, IDisposable
    {
        /// <summary>
        /// Returned to the platform through ACPlugins; it stays empty when the server is older than
        /// 2024 R1 or the client is not configured.
        /// </summary>
        private List<ACPlugin> accessControlPlugins = new List<ACPlugin> ();
        private AuthorizationService authorizationService;
        private TimeProfileSynchronizationService timeProfileService;
        private IAuditLogService auditLogService;
        private Telvonex.OptimizerCommon.SystemControl.Communication.DeviceDiscovery.DeviceDiscoveryServer deviceDiscoveryServer;
        private object configMessageReceiver;
        /// <summary>
        /// Starts at 0 and is switched to 1 atomically by the first indication; it is never reset,
        /// so the services are created at most once.
        /// </summary>
        private int isConnected;
        /// <summary>
        /// Set after the first Dispose so later Close or Dispose calls do nothing.
        /// </summary>
        private bool disposedValue;

        public override Guid Id => new Guid("B104CA84-C135-44E9-B9B7-1B55F5F93DD2");

        public override string Name => Properties.Resources.AccessControlPluginName;

        /// <summary>
        /// Requires the assembly to carry an AssemblyCompanyAttribute; without one the cast yields
        /// null and reading Company throws.
        /// </summary>
        public override string Manufacturer => ((AssemblyCompanyAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCompanyAttribute), false)).Company;

        public override string VersionString => Assembly.GetExecutingAssembly().GetName().Version.ToString();

        public override List<ACPlugin> ACPlugins => accessControlPlugins;

        public override void Init()
        {
            try
            {
                // On older servers neither the receiver nor the plugin is registered, so nothing
                // else in this class is set up.
                if(XProtectVersionService.IsSameOrNewerServerVersion(XProtectVersions.Version2024R1))
                {
                    InitConfigurationChangeIndicationReceiver();

                    if(SecureEntryWsClient.IsConfigured)
                    {
                        accessControlPlugins.Add(new SecureEntryPlugin());
                    }
                }
                else
                {
                    LogLog.Warn("Secure Entry requires VMS version 2024 R1 or higher");
                }
            }
            catch (Exception ex)
            {
                // Failures are tracked and swallowed so plugin loading carries on with whatever
                // was registered so far.
                TrackerFactory.Instance.TrackException(ex);
            }
        }

        public override void Close()
        {
            try
            {
                // Close just delegates to Dispose, tracking instead of throwing any error from
                // cleanup.
                Dispose();
            }
            catch(Exception ex)
            {
                TrackerFactory.Instance.TrackException(ex);
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Each service below is disposed only if the indication handler created it,
                    // then nulled.
                    EnvironmentManager.Instance.UnRegisterReceiver(configMessageReceiver);

                    if (timeProfileService != null)
                    {
                        timeProfileService.Dispose();
                        timeProfileService = null;
                    }

                    if (authorizationService != null)
                    {
                        authorizationService.Dispose();
                        authorizationService = null;
                    }

                    if(deviceDiscoveryServer != null)
                    {
                        deviceDiscoveryServer.Dispose();
                        deviceDiscoveryServer = null;
                    }

                    if(auditLogService != null)
                    {
                        auditLogService.Dispose();
                        auditLogService = null;
                    }

                    // The web-service client is closed last, after every service has been
                    // disposed.
                    SecureEntryWsClient.Close();
                }

                disposedValue = true;
            }
        }

        private void InitConfigurationChangeIndicationReceiver()
        {
            configMessageReceiver = EnvironmentManager.Instance.RegisterReceiver(
                OnConfigurationChangedIndication, new MessageIdFilter(MessageId.Server.ConfigurationChangedIndication));
        }

        private object OnConfigurationChangedIndication(Message message, FQID dest, FQID source)
        {
            try
            {
                // CompareExchange writes 1 only when the value is 0 and returns the old value, so
                // only the first indication sees 0; the flag stays 1 even if construction below
                // throws, so later indications do not retry.
                if (Interlocked.CompareExchange(ref isConnected, 1, 0) == 0)
                {
                    // Without a configured client, the audit service gets a null constants
                    // service; the audit and authorization services are therefore created either
                    // way.
                    auditLogService = new AuditLogService(SecureEntryWsClient.IsConfigured ? (ISecureEntryConstantsService)new SecureEntryConstantsService() : new NullSecureEntryConstantsService());

                    authorizationService = new AuthorizationService(auditLogService);

                    // The time-profile sync, the discovery server and the ready event exist only
                    // when the client is configured.
                    if (SecureEntryWsClient.IsConfigured)
                    {
                        timeProfileService = new TimeProfileSynchronizationService();

                        deviceDiscoveryServer = new Telvonex.OptimizerCommon.SystemControl.Communication.DeviceDiscovery.DeviceDiscoveryServer();

                        Tracker.Instance.TrackEvent("Secure Entry Event Server Plugin Ready");
                    }
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackError("Handle Configuration Changed Indication Error", ex);
            }

            return null;
        }
    }
}
