// Stand-in for the VMS SDK (VideoOS.*): not an SDK type; how the Event Server carries the message communication
// between the site's programs. The Event Server's process listens on the address of the site file's event server
// ("host", "port"); the communication of every other process connects to it (again after a loss). A transmitted
// message crosses as one frame (its length, then message, destination and sender serialized: the data must be
// serializable, as the VMS requires); the Event Server passes each frame it gets to its other connections and
// delivers it to its own filters. See the README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;

namespace VideoOS.Platform.Messaging
{
    internal class MessageLink
    {
        private readonly MessageCommunication communication;
        private readonly List<NetworkStream> peers = new List<NetworkStream>();
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private TcpListener listener;
        private volatile bool closed;

        private MessageLink(MessageCommunication communication)
        {
            this.communication = communication;
        }

        /// <summary>The link of a communication to the site's event server (null when the site has none).</summary>
        public static MessageLink Open(MessageCommunication communication, bool eventServer)
        {
            var address = SiteFile.Current.AllItems.Select(i => i.FQID.ServerId).FirstOrDefault(s => s?.ServerType == ServerId.CorporateEventServerType);
            if (address == null)
            {
                return null;
            }
            var link = new MessageLink(communication);
            // Mono waits at exit for a thread blocked in a receive: the link is closed first.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => link.Close();
            if (eventServer)
            {
                link.listener = new TcpListener(Dns.GetHostAddresses(address.ServerHostname).First(), address.Serverport);
                link.listener.Start();
                new Thread(link.Accept) { IsBackground = true }.Start();
            }
            else
            {
                new Thread(() => link.Connect(address)) { IsBackground = true }.Start();
            }
            return link;
        }

        /// <summary>Sends a transmitted message to the other processes; data that can't be serialized stays in this one.</summary>
        public void Send(Message message, FQID destination, FQID sender)
        {
            lock (peers)
            {
                if (peers.Count == 0)
                {
                    return;
                }
            }
            byte[] frame;
            try
            {
                using (var buffer = new MemoryStream())
                {
                    new BinaryFormatter().Serialize(buffer, new object[] { message, destination, sender });
                    frame = buffer.ToArray();
                }
            }
            catch (SerializationException ex)
            {
                EnvironmentManager.Instance.ExceptionHandler("MessageCommunication " + message.MessageId + " (not sent to the other programs)", ex);
                return;
            }
            Send(frame, null);
        }

        private void Send(byte[] frame, NetworkStream from)
        {
            List<NetworkStream> targets;
            lock (peers)
            {
                targets = peers.Where(p => p != from).ToList();
            }
            foreach (var peer in targets)
            {
                try
                {
                    lock (peer)
                    {
                        peer.Write(BitConverter.GetBytes(frame.Length), 0, 4);
                        peer.Write(frame, 0, frame.Length);
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException)
                {
                    // Gone: its reader drops it.
                }
            }
        }

        private void Accept()
        {
            while (!closed)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
                {
                    return;
                }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Connect(ServerId address)
        {
            while (!closed)
            {
                try
                {
                    Serve(new TcpClient(address.ServerHostname, address.Serverport));
                }
                catch (SocketException)
                {
                    // The event server isn't there (yet).
                }
                Thread.Sleep(1000);
            }
        }

        /// <summary>Reads the frames of one connection until it ends.</summary>
        private void Serve(TcpClient client)
        {
            var stream = client.GetStream();
            lock (peers)
            {
                peers.Add(stream);
                clients.Add(client);
            }
            try
            {
                var reader = new BinaryReader(stream);
                while (!closed)
                {
                    var frame = reader.ReadBytes(reader.ReadInt32());
                    if (listener != null)
                    {
                        Send(frame, stream);
                    }
                    Receive(frame);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException)
            {
                // The other side is gone.
            }
            finally
            {
                lock (peers)
                {
                    peers.Remove(stream);
                    clients.Remove(client);
                }
                client.Close();
            }
        }

        private void Receive(byte[] frame)
        {
            try
            {
                var parts = (object[])new BinaryFormatter().Deserialize(new MemoryStream(frame));
                communication.Deliver((Message)parts[0], (FQID)parts[1], (FQID)parts[2]);
            }
            catch (Exception ex)
            {
                EnvironmentManager.Instance.ExceptionHandler("MessageCommunication (a message from another program)", ex);
            }
        }

        public void Close()
        {
            closed = true;
            listener?.Stop();
            lock (peers)
            {
                // A shutdown ends the receive that a reader is blocked in; closing alone doesn't.
                clients.ForEach(c => c.Client.Shutdown(SocketShutdown.Both));
            }
        }
    }
}
