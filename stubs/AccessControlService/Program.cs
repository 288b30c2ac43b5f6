// Stand-in for the access-control service the event server's access-control plug-in talks to: serves its
// WebSocket protocol and REST paths from its data file, and pushes events and door states typed on the console.
// See the README.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Telvonex.Stubs.AccessControlService
{
    public static class Program
    {
        private const string Usage =
            "Usage: AccessControlService.exe --cert <server cert .pem> --key <server key .pem> [--client-cert <trusted client cert .pem>]\n" +
            "       [--port <wss port, 53458>] [--rest-port <https port, 53459>] [--data <accesscontrol.json>] [--definitions <folder>] [--close-after <seconds>]\n" +
            "Console: event <source id> <event type id> [message] | state <door id> <state>[,<state>...] | audit <id> <user sid> [key=value...] | quit";

        public static int Main(string[] args)
        {
            var options = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                options[args[i]] = args[i + 1];
            }
            if (args.Length % 2 != 0 || !options.ContainsKey("--cert") || !options.ContainsKey("--key"))
            {
                Console.Error.WriteLine(Usage);
                return 1;
            }

            var state = AccessControlState.Load(options.TryGetValue("--data", out var data) ? data : AccessControlState.DefaultDataFile);
            if (options.TryGetValue("--definitions", out var definitions))
            {
                state.WriteDefinitions(definitions);
                Console.WriteLine("Definitions written to " + definitions);
            }
            var certificate = Certificates.Load(options["--cert"], options["--key"]);
            var trustedClient = options.TryGetValue("--client-cert", out var clientCert) ? new System.Security.Cryptography.X509Certificates.X509Certificate2(clientCert) : null;

            using (var rest = new RestServer(state, certificate, int.Parse(options.TryGetValue("--rest-port", out var restPort) ? restPort : "53459")))
            using (var server = new AccessControlServer(state, certificate, int.Parse(options.TryGetValue("--port", out var port) ? port : "53458"), trustedClient))
            {
                rest.Start();
                server.RestPort = rest.Port;
                server.MessageReceived += (type, body) => Console.WriteLine("Received " + type + " " + body?.ToString(Newtonsoft.Json.Formatting.None));
                server.Start();
                Console.WriteLine("Access-control service at " + server.Address + ", REST at https://127.0.0.1:" + rest.Port + "/");

                if (options.TryGetValue("--close-after", out var seconds))
                {
                    Thread.Sleep(TimeSpan.FromSeconds(double.Parse(seconds, System.Globalization.CultureInfo.InvariantCulture)));
                    return 0;
                }
                string line;
                while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                {
                    Console.WriteLine(RunCommand(server, line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)));
                }
            }
            return 0;
        }

        private static string RunCommand(AccessControlServer server, string[] words)
        {
            if (words.Length >= 3 && words[0] == "event")
            {
                var ackId = server.PushEvents(new[]
                {
                    new JObject
                    {
                        ["id"] = Guid.NewGuid().ToString(), ["eventTypeId"] = words[2], ["sourceOperationInstanceId"] = words[1],
                        ["timeStamp"] = DateTime.UtcNow.ToString("o"), ["message"] = string.Join(" ", words.Skip(3)), ["reason"] = string.Empty
                    }
                });
                return "Event batch " + ackId + " pushed";
            }
            if (words.Length == 3 && words[0] == "state")
            {
                server.PushDoorStates(new[] { AccessControlState.DoorStateEvent(words[1], "doorStateChanged", words[2].Split(','), DateTime.UtcNow) });
                return "Door state pushed";
            }
            if (words.Length >= 3 && words[0] == "audit")
            {
                var parameters = new JObject();
                foreach (var pair in words.Skip(3).Select(w => w.Split(new[] { '=' }, 2)).Where(p => p.Length == 2))
                {
                    parameters[pair[0]] = pair[1];
                }
                var ackId = server.PushAuditLogs(new[]
                {
                    new JObject { ["id"] = words[1], ["sid"] = words[2], ["timeStamp"] = DateTime.UtcNow.ToString("o"), ["parameters"] = parameters }
                });
                return "Audit batch " + ackId + " pushed";
            }
            return Usage;
        }
    }
}
