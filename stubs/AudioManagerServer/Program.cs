// Stand-in for the audio manager server: serves each audio manager hardware of the site file until Enter or end
// of input, and pins its certificate for the run on that hardware (the driver setting "PublicKey" the VMS keeps in
// <site folder>/driversettings/<hardware id>.json), as accepting the certificate in the Management Client does.
// See the README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Newtonsoft.Json.Linq;
using VideoOS.Platform;

namespace Telvonex.Stubs.AudioManagerServer
{
    public static class Program
    {
        /// <summary>AudioManagerServer.exe [--site file] [--hardware name-or-id]... [--no-pin]</summary>
        public static int Main(string[] args)
        {
            var names = new List<string>();
            bool pin = true;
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
                else if (args[i] == "--no-pin")
                {
                    pin = false;
                }
                else
                {
                    Console.Error.WriteLine("Usage: AudioManagerServer.exe [--site <site.json>] [--hardware <name or id>]... [--no-pin]");
                    return 1;
                }
            }

            var servers = AudioManagerServer.StartAll(SiteFile.Current, names);
            if (servers.Count == 0)
            {
                Console.Error.WriteLine("No hardware with an \"audioManager\" entry in " + SiteFile.Current.FilePath);
                return 1;
            }
            foreach (var server in servers)
            {
                Console.WriteLine("Serving " + server.Name + " at " + server.Address + " (" + server.AuthenticationType + "), public key " + server.PublicKey);
                server.State.Changed += text => Console.WriteLine(server.Name + ": " + text);
                if (pin)
                {
                    PinPublicKey(SiteFile.Current, server.HardwareId, server.PublicKey);
                }
            }

            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            new Thread(() => { Console.In.ReadLine(); stop.Set(); }) { IsBackground = true }.Start();
            stop.WaitOne();
            servers.ForEach(s => s.Dispose());
            return 0;
        }

        public static void PinPublicKey(SiteFile site, Guid hardwareId, string publicKey)
        {
            var folder = Path.Combine(Path.GetDirectoryName(site.FilePath), "driversettings");
            Directory.CreateDirectory(folder);
            var file = Path.Combine(folder, hardwareId.ToString().ToLowerInvariant() + ".json");
            var settings = File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
            settings["PublicKey"] = publicKey;
            File.WriteAllText(file, settings.ToString());
            Console.WriteLine("Pinned the key on hardware " + hardwareId + " (" + file + ")");
        }
    }
}
