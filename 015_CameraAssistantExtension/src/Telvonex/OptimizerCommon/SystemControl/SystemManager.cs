/*
 * Tracks which machines exist on the platform and which optimizer modules and client sessions they
 * report, while answering other modules' hello requests. Init builds the single instance for the
 * master site, which attaches a Communicator, listens for its connection changes and subscribes to
 * both hello request versions until Dispose. RequestMachineListAsync clears the registry, seeds it
 * from the configured recording and management servers, briefly subscribes to who-are-online and
 * hello responses, broadcasts requests, waits and returns what arrived. Machines are keyed by
 * hostname and merged when DNS shows a shared address. Init must precede Instance; Release allows
 * a later Init.
 */
using Telvonex.OptimizerCommon.SystemControl.Communication;
using Telvonex.OptimizerCommon.SystemControl.Communication.Hello;
using Telvonex.OptimizerCommon.Tracking;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform;
using VideoOS.Platform.ConfigurationItems;
using VideoOS.Platform.Messaging;

namespace Telvonex.OptimizerCommon.SystemControl
{
    /// <summary>
    /// Singleton instance that manages the detected services and (trusted) machines.
    /// Uses the standard Failover recorder list to communicate with multiple Management Servers.
    /// To get the singleton instance use the method SystemManager.Instance.
    /// </summary>
    [Localizable(false)]
    public class SystemManager : ISystemManager, IDisposable
    {
        private const string ServerNotRespondingMessage = "Server Not Responding"; // Not to be localized

        /// <summary>
        /// Set by Init before the instance exists, and called whenever this module's type, version
        /// and status are needed, both for outgoing requests and for replies.
        /// </summary>
        private static ModuleInfoCallback moduleInfoCallback;
        private static SystemManager instance;

        /// <summary>
        /// Holds one entry per server id given to the constructor, and Init passes only the master
        /// site. Communicator.GetInstance shares these objects with any other code that uses the
        /// same ServerId.
        /// </summary>
        private List<Communicator> communicatorList = new List<Communicator>();
        /// <summary>
        /// Keyed by hostname, and written both by the task in RequestMachineListAsync and by the
        /// message handlers.
        /// </summary>
        private ConcurrentDictionary<string, Machine> machineList = new ConcurrentDictionary<string, Machine>();

        /// <summary>
        /// Becomes true the first time any communicator reports connected and is never reset. Only
        /// after that does a disconnect trigger resubscription.
        /// </summary>
        private bool hasBeenConnected = false;

        /// <summary>
        /// Version one, then version two. Every subscription, broadcast and dispatch loops over
        /// this list, so all hello traffic covers each version listed here.
        /// </summary>
        private List<IHelloMessageService> helloMessageServiceList;

        /// <summary>
        /// Returns the singleton instance. Initialization of SystemManager is required.
        /// If singleton is not initialized an exception is thrown.
        /// </summary>
        public static ISystemManager Instance
        {
            get
            {
                // Reading Instance before Init or after Release throws.
                if (instance == null)
                {
                    throw new Exception("System manager must be initialized"); // Not to be localized
                }

                return instance;
            }
        }

        /// <summary>
        /// Counts the communicators connected right now; with the single master-site communicator
        /// this is 0 or 1.
        /// </summary>
        public int ConnectionCount => communicatorList.Count(c => c.IsConnected);

        /// <summary>
        /// Initializes an instance of SystemManager.
        /// </summary>
        /// <param name="moduleInfoCallback">Callback function used to get information about which optimizer modules are loaded</param>
        public static void Init(ModuleInfoCallback moduleInfoCallback)
        {
            //Catch me if multiple plugins try to implement the is
            if (instance != null)
            {
                // A second Init without a Release in between throws.
                throw new Exception("Already initialized"); // Not to be localized
            }

            // Stored before construction because the constructor subscribes to hello requests, and
            // answering one calls this callback.
            SystemManager.moduleInfoCallback = moduleInfoCallback;

            if (instance == null)
            {
                instance = new SystemManager(new List<ServerId> { EnvironmentManager.Instance.MasterSite.ServerId });
            }
        }

        /// <summary>
        /// Releases an instance of SystemManager.
        /// </summary>
        public static void Release()
        {
            if (instance != null)
            {
                instance.Dispose();
                instance = null;
            }
        }

        /// <summary>
        /// Private constructor used to enforce singleton pattern.
        /// </summary>
        private SystemManager(List<ServerId> serverIdList)
        {
            helloMessageServiceList = new List<IHelloMessageService>
            {
                new HelloMessageService(),
                new HelloMessageServiceV2()
            };

            // Subscribing to both request ids here, rather than per request, lets this process
            // answer other modules' hellos until Dispose.
            foreach (var serverId in serverIdList)
            {
                var communicator = Communicator.GetInstance(serverId);
                communicator.OnConnectedStateChanged += Communicator_OnConnectedStateChanged;
                communicatorList.Add(communicator);
                helloMessageServiceList.ForEach(service =>
                {
                    communicator.AddFilter(service.RequestMessageId, OnOptimizerHello);
                });
            }
        }

        /// <summary>
        /// Async method for updating the list of online machines/servers.
        /// </summary>
        /// <param name="wait">Wait time for collecting responses after request</param>
        /// <returns></returns>
        public Task<ICollection<Machine>> RequestMachineListAsync(TimeSpan wait)
        {
            // Cleared synchronously before the task starts, so the result holds only what this
            // call discovers.
            machineList.Clear();

            // Runs on the thread pool because the body blocks for the whole wait period.
            return Task.Run(() =>
            {
                //Add all servers that are known by the XPCO (recording servers are added in the Management Server).
                AddServersToMachineList();

                // Response filters are added before any request is sent, so early replies are not
                // missed.
                foreach (var communicator in communicatorList)
                {
                    communicator.AddFilter("MessageCommunication.WhoAreOnlineResponse", OnWhoAreOnlineResponse);
                    helloMessageServiceList.ForEach(service =>
                    {
                        communicator.AddFilter(service.ResponseMessageId, OnOptimizerHello);
                    });
                }

                try
                {
                    var module = moduleInfoCallback();
                    helloMessageServiceList.ForEach(service =>
                    {
                        // Requests for every version are broadcast with no destination; a
                        // MIPException while sending them is swallowed by
                        // TransmitOptimizerHelloMessage.
                        TransmitOptimizerHelloMessage(service.CreateRequest(module.Type, module.Version));
                    });

                    // Sent through TransmitMessage directly, so a MIPException here faults the
                    // task after the finally block has run.
                    TransmitMessage(new Message("MessageCommunication.WhoAreOnlineRequest"));
                    // Replies arrive on message callbacks during this sleep; with a two-second
                    // wait, the task completes no sooner than two seconds after it starts.
                    Thread.Sleep(wait);
                }
                finally
                {
                    // Runs even when the callback or a send throws. RemoveFilter drops a platform
                    // filter only when its last receiver goes.
                    foreach (var communicator in communicatorList)
                    {
                        communicator.RemoveFilter("MessageCommunication.WhoAreOnlineResponse", OnWhoAreOnlineResponse);
                        helloMessageServiceList.ForEach(service =>
                        {
                            communicator.RemoveFilter(service.ResponseMessageId, OnOptimizerHello);
                        });
                    }
                }

                // ConcurrentDictionary.Values is a snapshot copy, so later changes to machineList
                // do not show in the returned collection.
                return machineList.Values;
            });

        }

        #region IDisposable Support
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Removes only the hello request subscriptions made in the constructor.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var communicator in communicatorList)
                {
                    helloMessageServiceList.ForEach(service =>
                    {
                        communicator.RemoveFilter(service.RequestMessageId, OnOptimizerHello);
                    });
                }
            }
        }
        #endregion

        /// <summary>
        /// Adds servers in the XPCO's ConfigurationApi to the machineList.
        /// </summary>
        private void AddServersToMachineList()
        {
            var managementServer = new ManagementServer(EnvironmentManager.Instance.MasterSite);
            int numOfRecordingServers = managementServer.RecordingServerFolder.RecordingServers.Count;
            Telvonex.LoggerRegistryConfig.Log.Info(string.Format("Recording servers found:{0}", numOfRecordingServers));

            foreach (var recordingServer in managementServer.RecordingServerFolder.RecordingServers)
            {
                // Disabled recording servers are skipped.
                if (recordingServer.Enabled)
                {
                    var machine = AddOrGetMachine(recordingServer.HostName, recordingServer.DisplayName);
                    // The service address is the machine's first resolved address, or an empty
                    // string when none was resolved.
                    var recordingService = new Service(recordingServer.Id, "XPCORS", machine.IpAddresses.FirstOrDefault()?.ToString() ?? string.Empty); //The ServerId (recorder id ) can be overwritten by the machine's Management or Event IDs.

                    // A service with the same id is replaced.
                    machine.ServiceList.AddOrUpdate(recordingService.Id, recordingService, (key, oldValue) => recordingService);
                }
            }

            //The Management Server does not ad itself to the recording server list (bug from VMS?)
            var managementServerMachine = AddOrGetMachine(managementServer.ComputerName, managementServer.DisplayName);
            var masterService = new Service(managementServer.Id, managementServer.ServerId.ServerType, managementServerMachine.IpAddresses.FirstOrDefault()?.ToString() ?? string.Empty);
            // TryAdd keeps an existing entry with this id, whereas the recording services above
            // overwrite theirs.
            managementServerMachine.ServiceList.TryAdd(masterService.Id, masterService);
        }

        /// <summary>
        /// Has backwards compatibility for messages that should not reach 
        /// unknown old optimizer servers.
        /// </summary>
        /// <param name="message">Optimizer message</param>
        /// <param name="destinationEndPoint">Optimizer server</param>
        private void TransmitOptimizerHelloMessage(Message message, FQID destinationEndPoint = null)
        {
            try
            {
                TransmitMessage(message, destinationEndPoint);
            }
            catch (MIPException)
            {
                // Only the hello ids of the registered protocol versions are tolerated; a failure
                // while sending any other message is rethrown.
                if (message.MessageId == OptimizerMessages.HelloRequest
                    || message.MessageId == OptimizerMessages.HelloResponse
                    || helloMessageServiceList.Any(service => message.MessageId == service.RequestMessageId
                        || message.MessageId == service.ResponseMessageId))
                {
                    //This is allowed only for Hello messages for making backwards compatible requests 
                    //Swallow exception, ignore error
                }
                else
                {
                    throw;
                }
            }
        }

        private void TransmitMessage(Message message, FQID destinationEndPoint = null)
        {
            foreach (var communicator in communicatorList)
            {
                communicator.TransmitMessage(message, destinationEndPoint);
            }
        }

        /// <summary>
        /// Returns the machine for a hostname, creating it if needed. An unknown hostname is
        /// resolved through DNS, and if a resolved address already belongs to a stored machine,
        /// that machine's hostname is used instead. Example: when "hostB" resolves to an address
        /// already listed on machine "hostA", the call returns hostA's machine.
        /// </summary>
        private Machine AddOrGetMachine(string hostname, string displayName = "")
        {
            // Stays empty when the hostname is already a key, so known machines need no lookup.
            var hostnameIpAddresses = new List<System.Net.IPAddress>();

            if (!machineList.ContainsKey(hostname))
            {
                if (DnsNameHelper.TryGetIpAddressesFromDnsName(hostname, out hostnameIpAddresses))
                {
                    foreach (var ipAddress in hostnameIpAddresses)
                    {
                        // Do any machines in this conversion have a match IP address?
                        var listMatchingIp = machineList.Where(m => m.Value.IpAddresses.Any(ha => ha.Equals(ipAddress))).Select(m => m.Value).ToList();

                        //When IpAdresses match, use the same machine
                        if (listMatchingIp.Any())
                        {
                            // If the addresses match different machines, the machine matched by
                            // the last address wins.
                            hostname = listMatchingIp.First().HostName;
                        }
                    }
                }
            }

            // When the key already exists, as after a remap, the new Machine is discarded and the
            // stored display name and addresses are kept.
            var machine = machineList.GetOrAdd(hostname, new Machine(hostname, hostnameIpAddresses, displayName));
            return machine;
        }

        private void Communicator_OnConnectedStateChanged(object sender, EventArgs e)
        {
            try
            {
                //Communicator has been reconnected, subscribe again to optimizer messages
                var communicator = (Communicator)sender;
                if (communicator.IsConnected)
                {
                    hasBeenConnected = true;
                }
                else
                {
                    if (hasBeenConnected)
                    {
                        // On a disconnect after the first connection, a background task waits five
                        // seconds and drops this communicator's hello request subscriptions. It
                        // then waits one more second and adds them again, so the platform filters
                        // are registered anew away from the event thread.
                        Task.Run(() =>
                        {
                            Thread.Sleep(5000);
                            helloMessageServiceList.ForEach(service =>
                            {
                                communicator.RemoveFilter(service.RequestMessageId, OnOptimizerHello);
                            });

                            Thread.Sleep(1000);
                            helloMessageServiceList.ForEach(service =>
                            {
                                communicator.AddFilter(service.RequestMessageId, OnOptimizerHello);
                            });
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackError("CommunicationLost Handler Error", ex);
            }
        }

        private object OnWhoAreOnlineResponse(Message message, FQID dest, FQID source)
        {
            try
            {
                // Replies whose data is not a Collection<EndPointIdentityData> are ignored.
                if (!(message?.Data is System.Collections.ObjectModel.Collection<EndPointIdentityData> endPointIdentities))
                    return null;

                foreach (var party in endPointIdentities)
                {
                    // Sessions are keyed by the endpoint's object id, so a repeated reply replaces
                    // the earlier session.
                    var sessionId = party.EndPointFQID.ObjectId.ToString();
                    var session = new Session(sessionId, party.IdentityName, party.EndPointFQID.ServerId.ServerType);

                    var machine = AddOrGetMachine(party.EndPointFQID.ServerId.ServerHostname);
                    machine.SessionList.AddOrUpdate(session.Id, session, (key, oldValue) => session);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackError("WhoAreOnlineResponse Error", ex);
            }

            return null;
        }

        /// <summary>
        /// Registered for both the request and response ids of every version, and routes each
        /// message to the service that owns its id. Exceptions, such as a failed parse, are tracked
        /// rather than thrown.
        /// </summary>
        private object OnOptimizerHello(Message message, FQID dest, FQID source)
        {
            try
            {
                helloMessageServiceList.ForEach(service =>
                {
                    if (message.MessageId == service.RequestMessageId || message.MessageId == service.ResponseMessageId)
                    {
                        HandleOptimizerHelloMessage(service, message, source);
                    }
                });
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackError("OptimizerHello Error", ex);
            }

            return null;
        }

        private void HandleOptimizerHelloMessage(IHelloMessageService helloMessageService, Message message, FQID source)
        {
            // A request is answered directly to its sender with this module's current info, read
            // from the callback each time.
            if (message.MessageId == helloMessageService.RequestMessageId)
            {
                Telvonex.LoggerRegistryConfig.Log.Debug($"Received {message.MessageId} " +
                    $"(Source: {source?.ServerId?.ServerHostname})");

                var module = moduleInfoCallback();

                //Reply with Optimizer.HelloResponse
                TransmitOptimizerHelloMessage(
                    helloMessageService.CreateResponse(module.Type, module.Version, module.Status),
                    source);
            }
            else if (message.MessageId == helloMessageService.ResponseMessageId)
            {
                var module = helloMessageService.ParseMessage(message);
                Telvonex.LoggerRegistryConfig.Log.Debug($"Received {message.MessageId} - {module} " +
                    $"(Source: {source?.ServerId?.ServerHostname})");

                // The name comes from HelloMessageData, which derives it from the module type
                // rather than from the message. Entries are keyed by moduleInfo.Name, so a later
                // matching response replaces the earlier one.
                var moduleInfo = new Module(module.KnownModuleType, module.ModuleVersion, module.ModuleName, module.Status);
                // Responses without a sender are parsed and logged but not stored.
                if (source != null)
                {
                    var machine = AddOrGetMachine(source.ServerId.ServerHostname);
                    machine.ModuleList.AddOrUpdate(moduleInfo.Name, moduleInfo, (key, oldValue) => moduleInfo);
                }
            }
        }
    }
}
