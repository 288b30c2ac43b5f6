// Stand-in for the VMS SDK (VideoOS.*): starts and hands out the message communication of a server, one per
// server in this process, linked to the site's Event Server (MessageLink). See the README.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.Messaging
{
    public static class MessageCommunicationManager
    {
        private static readonly Dictionary<Guid, MessageCommunication> communications = new Dictionary<Guid, MessageCommunication>();
        private static bool eventServer;

        /// <summary>The end point of this process on the message communication.</summary>
        public static FQID EndPointFQID { get; } = new FQID(null, Guid.Empty, Guid.NewGuid(), FolderType.No, Guid.Empty);

        public static void Start(ServerId serverId)
        {
            lock (communications)
            {
                if (!communications.ContainsKey(serverId.Id))
                {
                    EndPointFQID.ServerId = EndPointFQID.ServerId ?? serverId;
                    communications[serverId.Id] = new MessageCommunication(serverId, eventServer);
                }
            }
        }

        /// <summary>
        /// Not an SDK member: the VMS's Event Server (the host's event part) starts the site's communication before
        /// its plug-ins start theirs; it carries the messages between the site's programs.
        /// </summary>
        internal static void StartEventServer()
        {
            eventServer = true;
            Start(EnvironmentManager.Instance.MasterSite.ServerId);
        }

        /// <summary>The started communication of a server, else null.</summary>
        public static MessageCommunication Get(ServerId serverId)
        {
            lock (communications)
            {
                return serverId != null && communications.TryGetValue(serverId.Id, out var communication) ? communication : null;
            }
        }

        public static void Stop(ServerId serverId)
        {
            MessageCommunication communication;
            lock (communications)
            {
                if (!communications.TryGetValue(serverId.Id, out communication))
                {
                    return;
                }
                communications.Remove(serverId.Id);
            }
            communication.Dispose();
        }
    }
}
