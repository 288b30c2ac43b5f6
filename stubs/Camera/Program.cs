// Stand-in for the network cameras and speakers of the site: one small HTTP server per hardware of the site
// file, on the address (127.0.0.1 and port) and with the credentials the site gives it. See the README.
using System;
using System.Collections.Generic;
using System.Threading;
using VideoOS.Platform;

namespace Telvonex.Stubs.Camera
{
    public static class Program
    {
        /// <summary>Camera.exe [--site file] [--hardware name-or-id]... : serves the site's hardware until Enter or end of input, printing what each device does.</summary>
        public static int Main(string[] args)
        {
            var names = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--site" && i + 1 < args.Length)
                {
                    SiteFile.Load(args[++i]);
                }
                else if (args[i] == "--hardware" && i + 1 < args.Length)
                {
                    names.Add(args[++i]);
                }
                else
                {
                    Console.Error.WriteLine("Usage: Camera.exe [--site <site.json>] [--hardware <name or id>]...");
                    return 1;
                }
            }

            var servers = CameraServer.StartAll(SiteFile.Current, names);
            foreach (var server in servers)
            {
                Console.WriteLine("Serving " + server.Name + " at " + server.Address + " (" + server.AuthenticationType + ")");
            }
            if (servers.Count == 0)
            {
                Console.Error.WriteLine("No hardware with an address in " + SiteFile.Current.FilePath);
                return 1;
            }

            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            new Thread(() => { Console.In.ReadLine(); stop.Set(); }) { IsBackground = true }.Start();
            // What each device did is printed as it happens.
            var printed = new Dictionary<CameraServer, int>();
            while (!stop.WaitOne(200))
            {
                foreach (var server in servers)
                {
                    var performed = server.Apis.Performed;
                    printed.TryGetValue(server, out var count);
                    for (; count < performed.Count; count++)
                    {
                        Console.WriteLine(server.Name + ": " + performed[count]);
                    }
                    printed[server] = count;
                }
            }
            servers.ForEach(s => s.Dispose());
            return 0;
        }

    }
}
