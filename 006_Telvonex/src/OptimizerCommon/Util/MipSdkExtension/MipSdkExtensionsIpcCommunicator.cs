/*
 * Binds the IMipSdkExtensions contract to the generic IPC communicator. The server registers
 * MipSdkExtensionsRemoteObjectImpl as a singleton remoting service. Each call on that object is
 * forwarded to the implementation last passed to SetupServer, which it reads through the static
 * ServerImplementation property.
 */
using System;
using VideoOS.Platform;
using Telvonex.MipSdkExtensions.Definitions;
using Telvonex.MipSdkExtensions.Definitions.Security;
using Telvonex.OptimizerCommon.Util.Service;

namespace Telvonex.OptimizerCommon.Util.MipSdkExtension {
    public class MipSdkExtensionsIpcCommunicator : IpcCommunicator<IMipSdkExtensions, MipSdkExtensionsRemoteObjectImpl>  {
        /// <summary>
        /// The port string is prefixed to form the IPC port name, so client and server must pass
        /// the same value to reach each other.
        /// </summary>
        public MipSdkExtensionsIpcCommunicator(string port) : base(port) {}
    }

    /// <summary>
    /// Being MarshalByRefObject, it is handed to clients as a proxy, so its members run in the
    /// server process.
    /// </summary>
    public class MipSdkExtensionsRemoteObjectImpl : MarshalByRefObject, IMipSdkExtensions {
        /// <summary>
        /// Every member throws InvalidOperationException until SetupServer has stored an
        /// implementation in this process.
        /// </summary>
        public string Status => MipSdkExtensionsIpcCommunicator.ServerImplementation.Status;

        public SecurityResponse Connect(LoginInfo loginInfo, SecurityChallenge challenge) {
            return MipSdkExtensionsIpcCommunicator.ServerImplementation.Connect(loginInfo, challenge);
        }

        public void Exit() {
            MipSdkExtensionsIpcCommunicator.ServerImplementation.Exit();
        }

        public void AuditRegisterDictionary(string culture, string version, string application,
                                            string component,
                                            SerializableDictionary<string, SerializableLogMessage> logMessages,
                                            string resourceType) {
            MipSdkExtensionsIpcCommunicator.ServerImplementation.AuditRegisterDictionary(culture, version, application, component, logMessages,
                                                         resourceType);
        }

        public void AuditEntry(string userSid, string application, string component, string messageId,
                               Item relatedItem, SerializableDictionary<string, string> parameters,
                               string permissionState) {
            MipSdkExtensionsIpcCommunicator.ServerImplementation.AuditEntry(userSid, application, component, messageId, relatedItem, parameters,
                                            permissionState);
        }
    }
}
