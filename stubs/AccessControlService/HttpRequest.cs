// Stand-in for the access-control service: reads one HTTP/1.1 request (request line, headers, body by
// Content-Length) from a stream. See the README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Telvonex.Stubs.AccessControlService
{
    public static class HttpRequest
    {
        /// <summary>The headers by lower-case name, plus "method" and "path"; null at end of stream.</summary>
        public static async Task<Dictionary<string, string>> ReadHeadersAsync(Stream stream)
        {
            var requestLine = await ReadLineAsync(stream);
            if (string.IsNullOrEmpty(requestLine))
            {
                return null;
            }
            var parts = requestLine.Split(' ');
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["method"] = parts[0],
                ["path"] = parts.Length > 1 ? parts[1] : "/"
            };
            string line;
            while (!string.IsNullOrEmpty(line = await ReadLineAsync(stream)))
            {
                int colon = line.IndexOf(':');
                if (colon > 0)
                {
                    headers[line.Substring(0, colon).Trim().ToLowerInvariant()] = line.Substring(colon + 1).Trim();
                }
            }
            return headers;
        }

        public static async Task<string> ReadBodyAsync(Stream stream, Dictionary<string, string> headers)
        {
            if (!headers.TryGetValue("content-length", out var lengthText) || !int.TryParse(lengthText, out var length) || length == 0)
            {
                return string.Empty;
            }
            var buffer = new byte[length];
            int read = 0;
            while (read < length)
            {
                int n = await stream.ReadAsync(buffer, read, length - read);
                if (n == 0)
                {
                    break;
                }
                read += n;
            }
            return Encoding.UTF8.GetString(buffer, 0, read);
        }

        /// <summary>Reads byte by byte so that nothing after the headers is consumed.</summary>
        private static async Task<string> ReadLineAsync(Stream stream)
        {
            var bytes = new List<byte>();
            var one = new byte[1];
            while (true)
            {
                int n = await stream.ReadAsync(one, 0, 1);
                if (n == 0)
                {
                    return bytes.Count == 0 ? null : Encoding.ASCII.GetString(bytes.ToArray());
                }
                if (one[0] == '\n')
                {
                    return Encoding.ASCII.GetString(bytes.ToArray()).TrimEnd('\r');
                }
                bytes.Add(one[0]);
            }
        }
    }
}
