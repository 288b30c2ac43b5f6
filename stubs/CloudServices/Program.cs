// Stand-in for the vendor's cloud, its edge-host site controllers and its version files: starts the cloud on
// 127.0.0.1 (--port, default 37100) and a site controller for each entry of the data file (--data, default
// cloud.json beside the program). --signed-in <email> plays an account already signed in at the cloud. See the README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace Telvonex.Stubs.CloudServices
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
            var data = options.TryGetValue("data", out var file) ? file : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cloud.json");
            var state = CloudState.Load(data);
            if (options.TryGetValue("signed-in", out var email))
            {
                state.SignedIn = email;
            }
            using (var cloud = new CloudServer(state, options.TryGetValue("port", out var port) ? int.Parse(port) : 37100))
            {
                var controllers = state.SiteControllerEntries.Select(e => new SiteController(e, state)).ToList();
                cloud.Start();
                controllers.ForEach(c => c.Start());
                Console.WriteLine("Cloud on " + cloud.Address + " (TELVONEX_CLOUD_URL and TELVONEX_CLOUD_LOGIN_URL)");
                controllers.ForEach(c => Console.WriteLine("Site controller " + c.Name + ": discovery http://" + c.Host + ":" + c.DiscoveryPort + "/discovery, API https://" + c.Host + ":" + c.ApiPort + "/"));
                Console.WriteLine("Ctrl-C stops.");
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
                controllers.ForEach(c => c.Dispose());
            }
            return 0;
        }
    }
}
