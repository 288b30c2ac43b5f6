// Stand-in for the site design server: serves the designs of a folder (--designs, default "designs" beside the
// program) on 127.0.0.1 (--port, default 37200) by access code. See the README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Telvonex.Stubs.DesignServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var options = new Dictionary<string, string>();
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                options[args[i].TrimStart('-')] = args[i + 1];
            }
            var designs = options.TryGetValue("designs", out var folder) ? folder : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "designs");
            using (var server = new DesignServer(designs, options.TryGetValue("port", out var port) ? int.Parse(port) : 37200))
            {
                server.Start();
                Console.WriteLine("Design server on " + server.Address + " serving " + designs);
                Console.WriteLine("TELVONEX_SITE_DESIGNER_URL=" + server.SettingsUrl);
                Console.WriteLine("Ctrl-C stops.");
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
            return 0;
        }
    }
}
