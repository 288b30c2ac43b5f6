// Stand-in for the access-control service: the server side of one WebSocket (RFC 6455) over a TLS stream: the
// upgrade handshake, text messages (masked or not, in fragments), ping and close. See the README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.Stubs.AccessControlService
{
    public class WebSocketConnection
    {
        private const string HandshakeGuid = "258EAFA5-E914-47DA-95CA-C5AB0DC85B11";
        private readonly Stream stream;
        private readonly SemaphoreSlim sendLock = new SemaphoreSlim(1);

        public WebSocketConnection(Stream stream)
        {
            this.stream = stream;
        }

        public bool IsOpen { get; private set; }

        /// <summary>Answers the upgrade request whose headers were read; the key is Sec-WebSocket-Key.</summary>
        public async Task AcceptAsync(string key)
        {
            string accept;
            using (var sha1 = SHA1.Create())
            {
                accept = Convert.ToBase64String(sha1.ComputeHash(Encoding.ASCII.GetBytes(key + HandshakeGuid)));
            }
            var response = "HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n";
            var bytes = Encoding.ASCII.GetBytes(response);
            await stream.WriteAsync(bytes, 0, bytes.Length);
            await stream.FlushAsync();
            IsOpen = true;
        }

        /// <summary>The next text message, or null when the client closed the connection.</summary>
        public async Task<string> ReceiveAsync()
        {
            var message = new List<byte>();
            while (true)
            {
                var header = await ReadExactlyAsync(2);
                if (header == null)
                {
                    IsOpen = false;
                    return null;
                }
                bool isFinal = (header[0] & 0x80) != 0;
                int opcode = header[0] & 0x0F;
                bool isMasked = (header[1] & 0x80) != 0;
                long length = header[1] & 0x7F;
                if (length == 126)
                {
                    var extended = await ReadExactlyAsync(2);
                    length = (extended[0] << 8) | extended[1];
                }
                else if (length == 127)
                {
                    var extended = await ReadExactlyAsync(8);
                    length = 0;
                    foreach (var b in extended)
                    {
                        length = (length << 8) | b;
                    }
                }
                // A frame without a mask is accepted here, whereas RFC 6455 requires a server to
                // close the connection when a client sends an unmasked frame.
                var mask = isMasked ? await ReadExactlyAsync(4) : null;
                var payload = length == 0 ? new byte[0] : await ReadExactlyAsync((int)length);
                if (payload == null)
                {
                    IsOpen = false;
                    return null;
                }
                if (mask != null)
                {
                    for (int i = 0; i < payload.Length; i++)
                    {
                        payload[i] ^= mask[i % 4];
                    }
                }

                switch (opcode)
                {
                    case 0x8: // close: answered, then the connection ends
                        await SendFrameAsync(0x8, payload);
                        IsOpen = false;
                        return null;
                    case 0x9: // ping
                        await SendFrameAsync(0xA, payload);
                        continue;
                    case 0xA: // pong
                        continue;
                    // Binary frames, continuations and even reserved opcodes are all added to the
                    // message and returned as UTF-8 text, whereas RFC 6455 keeps binary messages
                    // apart from text, requires text to be valid UTF-8, and fails the connection
                    // on reserved opcodes.
                    default: // text, binary or continuation
                        message.AddRange(payload);
                        if (isFinal)
                        {
                            return Encoding.UTF8.GetString(message.ToArray());
                        }
                        continue;
                }
            }
        }

        public Task SendAsync(string text)
        {
            return SendFrameAsync(0x1, Encoding.UTF8.GetBytes(text));
        }

        public async Task CloseAsync()
        {
            if (IsOpen)
            {
                IsOpen = false;
                try
                {
                    await SendFrameAsync(0x8, new byte[] { 0x03, 0xE8 });
                }
                catch (Exception)
                {
                    // The client is gone already.
                }
            }
        }

        private async Task SendFrameAsync(int opcode, byte[] payload)
        {
            var header = new List<byte> { (byte)(0x80 | opcode) };
            if (payload.Length < 126)
            {
                header.Add((byte)payload.Length);
            }
            else if (payload.Length <= ushort.MaxValue)
            {
                header.Add(126);
                header.Add((byte)(payload.Length >> 8));
                header.Add((byte)payload.Length);
            }
            else
            {
                header.Add(127);
                for (int shift = 56; shift >= 0; shift -= 8)
                {
                    header.Add((byte)((long)payload.Length >> shift));
                }
            }
            await sendLock.WaitAsync();
            try
            {
                await stream.WriteAsync(header.ToArray(), 0, header.Count);
                await stream.WriteAsync(payload, 0, payload.Length);
                await stream.FlushAsync();
            }
            finally
            {
                sendLock.Release();
            }
        }

        private async Task<byte[]> ReadExactlyAsync(int count)
        {
            var buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = await stream.ReadAsync(buffer, read, count - read);
                if (n == 0)
                {
                    return null;
                }
                read += n;
            }
            return buffer;
        }
    }
}
