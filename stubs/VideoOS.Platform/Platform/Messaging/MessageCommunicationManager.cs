// Stand-in for the VMS SDK (VideoOS.*): starts and hands out the message communication of a server; here
// all parties live in this process, so one in-process bus per server. See the README.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.Messaging
{
    public static class MessageCommunicationManager
    {
        private static readonly Dictionary<Guid, MessageCommunication> communications = new Dictionary<Guid, MessageCommunication>();

        /// <summary>The end point of this process on the message communication.</summary>
        public static FQID EndPointFQID { get; } = new FQID(null, Guid.Empty, Guid.NewGuid(), FolderType.No, Guid.Empty);

        public static void Start(ServerId serverId)
        {
            lock (communications)
            {
                if (!communications.ContainsKey(serverId.Id))
                {
                    EndPointFQID.ServerId = EndPointFQID.ServerId ?? serverId;
                    communications[serverId.Id] = new MessageCommunication(serverId);
                }
            }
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
