// Stand-in for the VMS SDK (VideoOS.*): the message communication of a server: delivers transmitted messages
// to the registered filters (in this process and, through the site's Event Server, in its other programs) and
// answers the server's own requests. See the README.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;

namespace VideoOS.Platform.Messaging
{
    public class MessageCommunication : IDisposable
    {
        public const string WhoAreOnlineRequest = "MessageCommunication.WhoAreOnlineRequest";
        public const string WhoAreOnlineResponse = "MessageCommunication.WhoAreOnlineResponse";
        public const string ProvideCurrentStateRequest = "MessageCommunication.ProvideCurrentStateRequest";
        public const string ProvideCurrentStateResponse = "MessageCommunication.ProvideCurrentStateResponse";

        private readonly List<Registration> registrations = new List<Registration>();
        private readonly ServerId serverId;
        private readonly MessageLink link;

        internal MessageCommunication(ServerId serverId, bool eventServer)
        {
            this.serverId = serverId;
            IsConnected = true;
            link = MessageLink.Open(this, eventServer);
        }

        public event EventHandler ConnectionStateChangedEvent;

        public bool IsConnected { get; private set; }

        public object RegisterCommunicationFilter(MessageReceiver receiver, CommunicationIdFilter filter)
        {
            var registration = new Registration { Receiver = receiver, Filter = filter };
            lock (registrations)
            {
                registrations.Add(registration);
            }
            return registration;
        }

        public void UnRegisterCommunicationFilter(object registration)
        {
            lock (registrations)
            {
                registrations.Remove(registration as Registration);
            }
        }

        /// <summary>
        /// Hands the message to each matching filter on a worker thread, as the real bus delivers from
        /// its connection, and sends it to the site's other programs; a destination reaches them all.
        /// </summary>
        public void TransmitMessage(Message message, FQID destinationEndpoint, FQID destinationObject, FQID sender)
        {
            if (!IsConnected)
            {
                throw new InvalidOperationException("Message communication is not connected");
            }
            if (message.MessageId == WhoAreOnlineRequest)
            {
                // The answer names only this process's own endpoint, with the site file's logon
                // user as its identity. In the real SDK, the Event Server answers with every
                // endpoint connected to the message communication.
                var online = new Collection<EndPointIdentityData>
                {
                    new EndPointIdentityData { EndPointFQID = MessageCommunicationManager.EndPointFQID, IdentityName = (string)SiteFile.Current.LogonUser?["name"] }
                };
                Deliver(new Message(WhoAreOnlineResponse, online), sender, null);
            }
            else if (message.MessageId == ProvideCurrentStateRequest)
            {
                ThreadPool.QueueUserWorkItem(_ => Deliver(new Message(ProvideCurrentStateResponse, CurrentStates()), sender, null));
            }
            Deliver(message, destinationEndpoint, sender);
            link?.Send(message, destinationEndpoint, sender);
        }

        /// <summary>
        /// The event server's view of the devices: a disabled one is "Disabled"; an enabled one is
        /// "Responding" when its hardware's address accepts a connection, else "Not Responding".
        /// </summary>
        private static Collection<ItemState> CurrentStates()
        {
            // The states come from this process trying a TCP connection to each hardware's
            // Address, waiting up to a second and trying each hardware only once. In the real SDK,
            // the Event Server reports states it keeps itself and does not probe devices on each
            // request.
            var site = SiteFile.Current;
            var reachable = new Dictionary<Item, bool>();
            var states = new Collection<ItemState>();
            foreach (var item in site.AllItems.Where(i => i.FQID.Kind != Kind.Server && i.FQID.Kind != Kind.User && i.FQID.Kind != Kind.Role))
            {
                var hardware = site.HardwareOf(item);
                if (hardware == null)
                {
                    continue;
                }
                if (!reachable.TryGetValue(hardware, out var responding))
                {
                    responding = Responds(hardware);
                    reachable[hardware] = responding;
                }
                var state = !item.Enabled || !hardware.Enabled ? "Disabled" : responding ? "Responding" : "Not Responding";
                states.Add(new ItemState { FQID = item.FQID, State = state });
            }
            return states;
        }

        private static bool Responds(Item hardware)
        {
            if (!hardware.Properties.TryGetValue("Address", out var address) || !Uri.TryCreate(address, UriKind.Absolute, out var uri))
            {
                return false;
            }
            try
            {
                using (var client = new System.Net.Sockets.TcpClient())
                {
                    return client.ConnectAsync(uri.Host, uri.Port).Wait(1000) && client.Connected;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        internal void Deliver(Message message, FQID destination, FQID sender)
        {
            List<Registration> matching;
            lock (registrations)
            {
                matching = registrations.Where(r => r.Filter == null || r.Filter.Matches(message)).ToList();
            }
            foreach (var registration in matching)
            {
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    try
                    {
                        registration.Receiver(message, destination, sender);
                    }
                    catch (Exception ex)
                    {
                        EnvironmentManager.Instance.ExceptionHandler("MessageCommunication " + message.MessageId, ex);
                    }
                });
            }
        }

        public void Dispose()
        {
            IsConnected = false;
            link?.Close();
            lock (registrations)
            {
                registrations.Clear();
            }
            ConnectionStateChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        private class Registration
        {
            public MessageReceiver Receiver;
            public CommunicationIdFilter Filter;
        }
    }
}
