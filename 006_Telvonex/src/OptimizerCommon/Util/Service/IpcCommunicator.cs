using System;
using System.ComponentModel;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Telvonex.OptimizerCommon.Util.Service {
    /// <summary>
    /// This is a communication between processes based on .NET Remoting. Both client and server runs remoting objects
    /// of the same type that implements a common interface. This interface and object may also be used within the same
    /// process to use it locally.
    /// </summary>
    /// <typeparam name="TInterface">The interface implemented by both client and server objects</typeparam>
    /// <typeparam name="TRemoteObjectImpl">The server-side implementation of TInterface</typeparam>
    [Localizable(false)]
    public class IpcCommunicator<TInterface, TRemoteObjectImpl> {
        /// <summary>
        /// Statics are per closed generic type, so each interface/implementation pair keeps its own
        /// server implementation. The client channel is shared across pairs only through the
        /// registered "ipc" name.
        /// </summary>
        private static IChannel clientChannel;
        private static TInterface serverImplementation;
        private readonly string portName;
        private readonly string remoteObjectName;
        private IChannel serverChannel;

        /// <summary>
        /// For example, port "7" gives pipe "IpcCommunicatorPort_7". Client and server must use the
        /// same port and TRemoteObjectImpl, since both build the address from these.
        /// </summary>
        public IpcCommunicator(string port) {
            portName = "IpcCommunicatorPort_" + port;
            remoteObjectName = typeof(TRemoteObjectImpl).Name + ".rem";
        }

        public static TInterface ServerImplementation {
            get {
                if (serverImplementation == null)
                    throw new InvalidOperationException("No server implementation registered for this communicator");
                return serverImplementation;
            }
        }

        /// <summary>
        /// The channel and service type are registered once per instance; later calls only replace
        /// the implementation.
        /// </summary>
        public void SetupServer(TInterface serverImplementation,
                                bool restrictToCurrentUser = false) {
            if (serverChannel == null) {
                var serverSinkProvider = new BinaryServerFormatterSinkProvider();
                // Low restricts which types the formatter will deserialize from callers.
                serverSinkProvider.TypeFilterLevel = TypeFilterLevel.Low;
                var properties = new System.Collections.Hashtable();
                // The pipe name equals portName, which SetupClient uses to build its URL.
                properties["name"] = portName;
                properties["portName"] = portName;
                if (IsMono) {
                    // Mono's IpcChannel is a Unix socket: it takes no Windows security descriptor and can't be secured.
                    serverChannel = new IpcChannel(properties, null, serverSinkProvider);
                    ChannelServices.RegisterChannel(serverChannel, false);
                } else {
                    serverChannel = CreateSecuredChannel(properties, serverSinkProvider, restrictToCurrentUser);
                    // The second argument asks remoting to secure the channel; the Mono path
                    // passes false.
                    ChannelServices.RegisterChannel(serverChannel, true);
                }
                // Singleton means one TRemoteObjectImpl serves calls from all clients.
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(TRemoteObjectImpl), remoteObjectName,
                                                                   WellKnownObjectMode.Singleton);
            }

            // Assigned even when the channel already existed, so the latest call wins for every
            // communicator of this type pair.
            IpcCommunicator<TInterface, TRemoteObjectImpl>.serverImplementation = serverImplementation;
        }

        /// <summary>
        /// Returns a proxy without contacting the server, so an absent server shows up only on the
        /// first call.
        /// </summary>
        public TInterface SetupClient() {
            if (clientChannel == null) {
                // The client channel ("ipc") is one per process: communicators of other types share it.
                lock (typeof(IpcChannel)) {
                    clientChannel = ChannelServices.GetChannel("ipc");
                    if (clientChannel == null) {
                        clientChannel = new IpcChannel();
                        ChannelServices.RegisterChannel(clientChannel, !IsMono);
                    }
                }
            }

            return (TInterface) Activator.GetObject(typeof(TInterface), "ipc://" + portName + "/" + remoteObjectName);
        }

        /// <summary>
        /// Only the server channel is released. The client channel, the service registration and
        /// serverImplementation stay for the rest of the process.
        /// </summary>
        public void Close() {
            if (serverChannel != null) {
                ChannelServices.UnregisterChannel(serverChannel);
                serverChannel = null;
            }
        }

        /// <summary>
        /// Only the Mono runtime defines Mono.Runtime; this is checked on every access.
        /// </summary>
        private static bool IsMono => Type.GetType("Mono.Runtime") != null;

        /// <summary>
        /// A channel only the given users can reach (Windows named pipes). Kept apart from SetupServer,
        /// so that Mono, which lacks this constructor, never compiles it.
        /// </summary>
        private IChannel CreateSecuredChannel(System.Collections.Hashtable properties, IServerChannelSinkProvider serverSinkProvider,
                                              bool restrictToCurrentUser) {
            // Unrestricted, the pipe admits everyone; restricted, only the current user's SID.
            var everyoneSid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            var currentUser = WindowsIdentity.GetCurrent().User;
            var sid = restrictToCurrentUser ? currentUser : everyoneSid;
            CommonSecurityDescriptor securityDescriptor = CreateSecurityDescriptorFromSid(sid);
            return new IpcChannel(properties, null, serverSinkProvider, securityDescriptor);
        }

        /// <summary>
        /// Creates a security descriptor that allows a specific SID
        /// </summary>
        /// <param name="sid">The SID to allow</param>
        /// <returns>The security descriptor</returns>
        private CommonSecurityDescriptor CreateSecurityDescriptorFromSid(SecurityIdentifier sid) {
            // The DACL holds a single allow entry for sid, so no other account is granted access.
            var acl = new DiscretionaryAcl(false, false, 1);
            var sd = new CommonSecurityDescriptor(false, false, ControlFlags.DiscretionaryAclPresent, null, null, null,
                                                  acl);
            sd.DiscretionaryAcl.AddAccess(AccessControlType.Allow, sid, 2032031, InheritanceFlags.None,
                                          PropagationFlags.None);
            return sd;
        }
    }
}
