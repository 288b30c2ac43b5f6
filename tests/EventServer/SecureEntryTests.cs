/*
 * Tests the access-control plug-in inside the host's event server part, against an access-control
 * service that runs in the test process. Each test creates a SecureEntryService, which makes the
 * certificates, starts the service on free ports and sets the environment variables the plug-in
 * reads. The test then starts the event server with the plug-in assembly and exercises one path.
 * The event server is closed in a finally block before the service is disposed. The paths covered
 * are door commands and the state that comes back, event batches that become VMS events and are
 * acknowledged, token requests, and audit records written through the helper. Two more cover
 * schedules pushed once a late service comes up, and refusal while the service is down.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using Telvonex.OptimizerCommon.RoleSettings.SecureEntry;
using Telvonex.OptimizerCommon.SystemControl.Communication;
using Telvonex.OptimizerCommon.SystemControl.Communication.SecureConnection;
using Telvonex.OptimizerCommon.SystemControl.Communication.SimpleMessage;
using Telvonex.Stubs.AccessControlService;
using Telvonex.Stubs.VmsHost;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using VideoOS.Platform.Login;
using VideoOS.Platform.Messaging;
using Xunit;
using EventServerHost = Telvonex.Stubs.VmsHost.EventServer;

namespace Telvonex.Tests.EventServer
{
    /// <summary>
    /// The access-control plug-in of WelvaTec in the host's Event Server part, against the access-control
    /// service stand-in.
    /// </summary>
    [Collection("VideoOS site")]
    public class SecureEntryTests
    {
        /// <summary>
        /// Single limit for every wait on configuration, events, acknowledgements, audit lines and
        /// schedules.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

        public SecureEntryTests()
        {
            // Reloads the default site before each test, since the tests in this collection share
            // VideoOS site state.
            SiteFile.Load(SiteFile.DefaultPath());
        }

        [Fact]
        public void DoorCommandReachesTheServiceAndTheNewDoorStateComesBack()
        {
            using (var service = new SecureEntryService())
            {
                var eventServer = StartEventServer();
                try
                {
                    var accessControl = eventServer.AccessControl.Single();
                    // Commands need the fetched configuration, which maps the door name "Front
                    // door" to the element id "door-1".
                    Assert.True(accessControl.WaitForConfiguration(Timeout), "no configuration fetched");
                    Assert.Contains(accessControl.Configuration.Elements, e => e.Id == "door-1" && e.Name == "Front door");

                    // The command addresses the door by its name. The check two lines down shows
                    // that the service received the id "door-1", so the plug-in translated the
                    // name.
                    var result = accessControl.ExecuteCommand("Front door", "unlock");

                    Assert.True(result.Success, result.ErrorText);
                    Assert.Contains(("unlock", "door-1"), service.State.ReceivedCommands);
                    // The new state arrives asynchronously from the service, so it is polled until
                    // door-1 lists "Unlocked".
                    Assert.True(SpinWait.SpinUntil(() => accessControl.States.TryGetValue("door-1", out var state) && state.StateTypes.Contains("Unlocked"), Timeout));
                    // The test expects the lockdown command on "Staff entrance" to fail.
                    Assert.False(accessControl.ExecuteCommand("Staff entrance", "lockdown").Success);
                }
                finally
                {
                    eventServer.Close();
                }
            }
        }

        [Fact]
        public void EventBatchBecomesAVmsEventAndIsAcknowledged()
        {
            using (var service = new SecureEntryService())
            {
                // The VMS event's source is the door behind "door-1", and its message is "Access
                // granted: " followed by the pushed text. Credential holder ch-1 must be known by
                // name.
                PushAccessGrantedEvent(service, "ev-1", "Alice Andersson", (eventServer, ackId, vmsEvent) =>
                {
                    Assert.Equal("Front door", vmsEvent.EventHeader.Source.Name);
                    Assert.Equal("Access granted: Alice Andersson", vmsEvent.EventHeader.Message);
                    Assert.Equal("Alice Andersson", eventServer.AccessControl.Single().Systems.Single().CredentialHolderManager.GetCredentialHolder("ch-1").Name);
                    // The acknowledgement set is read under a lock on State, because the service's
                    // own threads add to it.
                    Assert.True(SpinWait.SpinUntil(() => { lock (service.State) { return service.State.EventBatchAcks.Contains(ackId); } }, Timeout), "batch not acknowledged");
                });
            }
        }

        [Fact]
        public void ClientTokenRequestIsAnsweredWithTheServiceAddressTokenAndPinnedKey()
        {
            using (var service = new SecureEntryService())
            {
                // Sets up the default permissions before the event server starts; the token tests
                // depend on them.
                new SecureEntryPermissionItemManager().InitDefaultPermissions();
                var eventServer = StartEventServer();
                try
                {
                    var connectionInfo = Authorize();

                    // The address is the REST server's port, not the port of the server the
                    // plug-in connects to.
                    Assert.Equal("https://127.0.0.1:" + service.Rest.Port, connectionInfo.Address);
                    // One token must be valid for both scopes, config_rw and cardholders_rw.
                    Assert.True(service.State.IsTokenValid(connectionInfo.AccessToken, "config_rw"));
                    Assert.True(service.State.IsTokenValid(connectionInfo.AccessToken, "cardholders_rw"));
                    var serviceCertificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(service.ServiceCertificateFile);
                    // The pinned key must be the public key of the service certificate that
                    // SecureEntryService wrote.
                    Assert.Equal(serviceCertificate.GetPublicKeyString(), connectionInfo.PublicCertificateKey);

                    // The granted user's audit session writes the service's audit entries through Telvonex.MipSdkExtensions.exe.
                    var door = "Gate " + Guid.NewGuid().ToString("N");
                    // The SID falls back to the user identity when there is no user information.
                    var login = LoginSettingsCache.GetLoginSettings(EnvironmentManager.Instance.MasterSite);
                    var auditLog = Path.Combine(Path.GetDirectoryName(SiteFile.Current.FilePath), "audit.log");
                    // The audit log sits next to the site file. The door name is unique for each
                    // run, so older log lines cannot satisfy the check.
                    service.Server.PushAuditLogs(new[] { new JObject { ["id"] = "doorUnlocked", ["sid"] = login.UserInformation?.Sid ?? login.UserIdentity, ["timeStamp"] = DateTime.UtcNow.ToString("o"), ["parameters"] = new JObject { ["door"] = door } } });
                    // The closing quote in the search ends the match at the end of the message
                    // value, so a longer door name that begins the same way does not count.
                    Assert.True(SpinWait.SpinUntil(() => File.Exists(auditLog) && File.ReadAllText(auditLog).Contains("Door " + door + " unlocked\""), Timeout), "no audit entry");
                }
                finally
                {
                    eventServer.Close();
                }
            }
        }

        [Fact]
        public void AnEventMessageLongerThanOneReceiveBufferKeepsItsMultiByteCharacters()
        {
            using (var service = new SecureEntryService())
            {
                // Three bytes per character in UTF-8, over several kilobytes: the message arrives in pieces
                // that end inside a character.
                var text = string.Concat(Enumerable.Repeat("入口のドアが開きました。", 150));
                // Twelve characters repeated 150 times give 1800 characters, which is 5400 bytes
                // in UTF-8.
                PushAccessGrantedEvent(service, "ev-2", text, (eventServer, ackId, vmsEvent) =>
                    Assert.Equal("Access granted: " + text, vmsEvent.EventHeader.Message));
            }
        }

        [Fact]
        public void AnAuditRecordWithAnUnknownIdDoesNotStopTheRestOfItsBatch()
        {
            using (var service = new SecureEntryService())
            {
                new SecureEntryPermissionItemManager().InitDefaultPermissions();
                var eventServer = StartEventServer();
                try
                {
                    Authorize();

                    var door = "Gate " + Guid.NewGuid().ToString("N");
                    var login = LoginSettingsCache.GetLoginSettings(EnvironmentManager.Instance.MasterSite);
                    var sid = login.UserInformation?.Sid ?? login.UserIdentity;
                    var auditLog = Path.Combine(Path.GetDirectoryName(SiteFile.Current.FilePath), "audit.log");
                    // The first record has the id doorRemoved, which the test treats as unknown.
                    // The doorUnlocked record after it must still reach the audit log.
                    service.Server.PushAuditLogs(new[]
                    {
                        new JObject { ["id"] = "doorRemoved", ["sid"] = sid, ["timeStamp"] = DateTime.UtcNow.ToString("o"), ["parameters"] = new JObject { ["door"] = door } },
                        new JObject { ["id"] = "doorUnlocked", ["sid"] = sid, ["timeStamp"] = DateTime.UtcNow.ToString("o"), ["parameters"] = new JObject { ["door"] = door } }
                    });
                    Assert.True(SpinWait.SpinUntil(() => File.Exists(auditLog) && File.ReadAllText(auditLog).Contains("Door " + door + " unlocked\""), Timeout), "no audit entry");
                }
                finally
                {
                    eventServer.Close();
                }
            }
        }

        [Fact]
        public void TimeProfilesReachTheServiceAsSchedulesWhenItBecomesReachableAfterTheStart()
        {
            using (var service = new SecureEntryService())
            {
                new SecureEntryPermissionItemManager().InitDefaultPermissions();
                // The port is kept and the service is stopped before the event server starts, so
                // the plug-in's first synchronization fails. The REST server keeps running.
                var port = service.Server.Port;
                service.Server.Dispose();
                var eventServer = StartEventServer();
                AccessControlServer restarted = null;
                try
                {
                    // Answered once the plug-in has its services; their first synchronization finds no service.
                    Assert.Throws<AggregateException>(() => Authorize());
                    // Gives the failed first synchronization time to settle, then confirms that no
                    // schedules arrived.
                    Thread.Sleep(TimeSpan.FromSeconds(2));
                    Assert.Empty(service.State.GetCollection("mxp/schedules"));

                    var certificates = Path.GetDirectoryName(service.ServiceCertificateFile);
                    // A new server on the same port, with the same state and certificates, so the
                    // plug-in can reach it again at the address it already has.
                    restarted = new AccessControlServer(service.State, Certificates.Load(service.ServiceCertificateFile, Path.Combine(certificates, "service.key")), port,
                        new System.Security.Cryptography.X509Certificates.X509Certificate2(Path.Combine(certificates, "client.pem")));
                    restarted.RestPort = service.Rest.Port;
                    restarted.Start();

                    // Polls until exactly two schedules are stored. One of them, identified by id,
                    // must carry an iCalendar body.
                    Assert.True(SpinWait.SpinUntil(() => service.State.GetCollection("mxp/schedules").Count == 2, Timeout), "no schedules imported");
                    Assert.Contains(service.State.GetCollection("mxp/schedules"), s => (string)s["id"] == "7b0f3a10-0000-4000-8000-000000000701" && ((string)s["iCal"]).Contains("BEGIN:VCALENDAR"));
                }
                finally
                {
                    eventServer.Close();
                    // Disposed after the event server closes. It stays null if the test failed
                    // before creating it.
                    restarted?.Dispose();
                }
            }
        }

        [Fact]
        public void TokenRequestWhileTheServiceIsNotReachableIsRefusedAsServerNotAvailable()
        {
            using (var service = new SecureEntryService())
            {
                new SecureEntryPermissionItemManager().InitDefaultPermissions();
                // The service stays down for the whole test, so the token request cannot reach it.
                service.Server.Dispose();
                var eventServer = StartEventServer();
                try
                {
                    // Authorize blocks on Result, so the client's error comes wrapped in an
                    // AggregateException.
                    var error = Assert.Throws<AggregateException>(() => Authorize()).InnerException;

                    var clientError = Assert.IsType<SimpleMessageClientException>(error);
                    // Exactly one source error, with code ServerNotAvailable. The plug-in also
                    // reports itself as not connected.
                    Assert.Equal(SecureConnectionError.ServerNotAvailable.ToString(), clientError.SourceErrors.Single().Value.ErrorCode);
                    Assert.False(eventServer.AccessControl.Single().IsConnected);
                }
                finally
                {
                    eventServer.Close();
                }
            }
        }

        /// <summary>
        /// A client's token request. The plug-in starts answering once the host's configuration indication (posted
        /// when the event server starts) has reached it; a request sent before that gets no answer and is sent again.
        /// </summary>
        internal static ConnectionInfo Authorize()
        {
            // Up to six attempts, each cancelled after 5 seconds. Cancellations on attempts 1 to 5
            // are swallowed and retried, and the sixth one propagates. Any other error propagates
            // at once, which the two refusal tests rely on.
            for (int attempt = 1; ; attempt++)
            {
                using (var wait = new CancellationTokenSource(TimeSpan.FromSeconds(5)))
                {
                    try
                    {
                        return new SecureConnectionClient(OptimizerMessages.SecureEntryAuth).AuthorizeAsync(KnownEndpoint.EventServer, wait.Token).Result;
                    }
                    catch (AggregateException e) when (e.InnerException is OperationCanceledException && attempt < 6)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Starts the event server, pushes one access-granted event at the Front door with the message given, and hands
        /// check the running event server, the push's acknowledgement id and the one VMS event it became.
        /// </summary>
        private static void PushAccessGrantedEvent(SecureEntryService service, string id, string message, Action<EventServerHost, int, BaseEvent> check)
        {
            // Filled on the receiver's thread and read by the test thread, so both sides lock it.
            var received = new List<BaseEvent>();
            // Registered before the event server starts so no event is missed. The filter passes
            // only NewEventIndication messages, and the handler returns null.
            var receiver = EnvironmentManager.Instance.RegisterReceiver((msg, destination, sender) =>
            {
                lock (received)
                {
                    received.Add((BaseEvent)msg.Data);
                }
                return null;
            }, new MessageIdFilter(MessageId.Server.NewEventIndication));
            var eventServer = StartEventServer();
            try
            {
                // The configuration must be fetched first, or "door-1" would not resolve to the
                // Front door.
                Assert.True(eventServer.AccessControl.Single().WaitForConfiguration(Timeout), "no configuration fetched");

                // PushEvents returns the acknowledgement id, which the check compares against the
                // service's acknowledgement set.
                var ackId = service.Server.PushEvents(new[]
                {
                    new JObject
                    {
                        ["id"] = id, ["eventTypeId"] = "accessGranted", ["sourceOperationInstanceId"] = "door-1",
                        ["timeStamp"] = DateTime.UtcNow.ToString("o"), ["message"] = message, ["relatedCredentialHolders"] = new JArray("ch-1")
                    }
                });

                Assert.True(SpinWait.SpinUntil(() => { lock (received) { return received.Any(); } }, Timeout), "no VMS event");
                // Single also asserts that the pushed event produced exactly one VMS event.
                check(eventServer, ackId, received.Single());
            }
            finally
            {
                eventServer.Close();
                // The receiver is removed only after the event server has closed.
                EnvironmentManager.Instance.UnRegisterReceiver(receiver);
            }
        }

        /// <summary>The host's Event Server part with the WelvaTec assembly, as the README starts it.</summary>
        private static EventServerHost StartEventServer()
        {
            // Loads only the plug-in's own assembly and starts the event part of the host.
            var loaded = PluginLoader.Load(new[] { typeof(Telvonex.EventServer.SecureEntryPluginDefinition).Assembly.Location });
            var eventServer = new EventServerHost(loaded);
            eventServer.Start(new Options { Event = true });
            return eventServer;
        }
    }
}
