// Stand-in for the VMS's programs (Management Client, Smart Client, Event Server, Recording Server): loads
// the plug-in assemblies, creates each PluginDefinition, sets the environment type the VMS program would,
// calls Init, plays the chosen parts and calls Close on exit. See the README.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VideoOS.Platform;

namespace Telvonex.Stubs.VmsHost
{
    public static class Program
    {
        public const string Usage =
            "VmsHost.exe (--admin | --client | --event | --recorder)... [--site <site.json>] [--plugins <dll or folder>]...\n" +
            "            [--node <name>] [--view-item <name>] [--action <name> --items <name,...>] [--ac-command <command id>:<element> | cardholders:<text>]\n" +
            "            [--search <name> --from <time> --to <time> [--filter <filter name>=<value>]... [--toolbar <name>]] [--toolbar <work space toolbar>]\n" +
            "            [--theme Dark|Light] [--close-after <seconds>]\n" +
            "Without --plugins the host loads the plug-ins in its own folder.";

        [STAThread]
        public static int Main(string[] args)
        {
            Options options;
            try
            {
                options = Options.Parse(args);
            }
            catch (ArgumentException ex)
            {
                Console.Error.WriteLine(ex.Message);
                Console.Error.WriteLine(Usage);
                return 1;
            }
            if (options.Site != null)
            {
                SiteFile.Load(options.Site);
            }
            Console.WriteLine("Site: " + SiteFile.Current.Name + " (" + SiteFile.Current.FilePath + ")");

            // One process plays one VMS program: the environment type is set before the plug-ins' Init.
            EnvironmentManager.Instance.EnvironmentType = options.Admin ? EnvironmentType.Administration
                : options.Client ? EnvironmentType.SmartClient : EnvironmentType.Service;
            // With --event or --recorder given beside --admin or --client, the server parts run in
            // this same process under the client's environment type set above, whereas the VMS
            // runs each of its programs as a process of its own with its own environment type.
            if (options.Event)
            {
                // The Event Server carries the site's message communication between the VMS's programs.
                VideoOS.Platform.Messaging.MessageCommunicationManager.StartEventServer();
            }
            if (options.Theme != null)
            {
                ClientControl.Instance.SetTheme((VideoOS.Platform.Client.ThemeType)Enum.Parse(typeof(VideoOS.Platform.Client.ThemeType), options.Theme, true));
            }
            var loaded = PluginLoader.Load(options.Plugins.Count > 0 ? options.Plugins : new List<string> { AppDomain.CurrentDomain.BaseDirectory });
            loaded.Init();
            // The recording server and its driver-command route stand behind every VMS program.
            var recorder = new RecordingServer(loaded);
            recorder.Start(options.Recorder);

            Form window = null;
            var closers = new List<Action>();
            if (options.Admin)
            {
                var admin = new ManagementClient(loaded);
                window = admin.Start(options);
                closers.Add(admin.Close);
            }
            if (options.Client)
            {
                var client = new SmartClient(loaded);
                window = client.Start(options) ?? window;
                closers.Add(client.Close);
            }
            if (options.Event)
            {
                var eventServer = new EventServer(loaded);
                eventServer.Start(options);
                closers.Add(eventServer.Close);
            }

            if (window != null)
            {
                if (options.CloseAfter.HasValue)
                {
                    var timer = new System.Windows.Forms.Timer { Interval = (int)(options.CloseAfter.Value * 1000) };
                    timer.Tick += (s, e) =>
                    {
                        // A plug-in's modal window keeps the main window disabled, and Mono does not close a disabled
                        // window: the modal windows are closed first and the main window on a later tick.
                        var modal = Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList();
                        timer.Interval = 100;
                        if (modal.Count == 0)
                        {
                            timer.Stop();
                            window.Close();
                        }
                        modal.ForEach(f => f.Close());
                    };
                    timer.Start();
                }
                Application.Run(window);
            }
            else if (options.Event || options.Recorder)
            {
                WaitForExit(options.CloseAfter);
            }

            closers.Reverse();
            closers.ForEach(close => close());
            recorder.Close();
            loaded.Close();
            return 0;
        }

        /// <summary>A server part runs until Enter, end of input, Ctrl+C or --close-after.</summary>
        private static void WaitForExit(double? closeAfter)
        {
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            if (!closeAfter.HasValue)
            {
                Console.WriteLine("Running; press Enter to stop.");
                new Thread(() => { Console.In.ReadLine(); stop.Set(); }) { IsBackground = true }.Start();
                stop.WaitOne();
            }
            else
            {
                stop.WaitOne(TimeSpan.FromSeconds(closeAfter.Value));
            }
        }

        /// <summary>True when the exception comes from WPF, which does not run under Mono.</summary>
        public static bool IsWpfFailure(Exception exception)
        {
            for (var e = exception; e != null; e = e.InnerException)
            {
                var text = e.GetType().FullName + " " + e.Message + " " + e.StackTrace;
                if (text.Contains("PresentationFramework") || text.Contains("PresentationCore") || text.Contains("WindowsBase")
                    || text.Contains("System.Windows.Controls") || text.Contains("System.Windows.Forms.Integration") || text.Contains("WindowsFormsIntegration") || text.Contains("System.Xaml")
                    || text.Contains("System.Windows.Media") || text.Contains("System.Windows.Threading"))
                {
                    return true;
                }
                // Mono names only the field's type when that type's own fields can't load: look at that type.
                var invalid = e is TypeLoadException ? System.Text.RegularExpressions.Regex.Match(e.Message, @"^Invalid type (\S+) for instance field") : null;
                var fieldType = invalid != null && invalid.Success ? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(invalid.Groups[1].Value)).FirstOrDefault(t => t != null) : null;
                if (fieldType != null)
                {
                    try
                    {
                        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(fieldType.TypeHandle);
                    }
                    catch (Exception inner)
                    {
                        return IsWpfFailure(inner);
                    }
                }
            }
            return false;
        }

        public static bool UnderMono => Type.GetType("Mono.Runtime") != null;

        public static string Describe(Exception exception)
        {
            return IsWpfFailure(exception)
                ? "WPF (does not run under Mono): " + exception.GetBaseException().Message
                : exception.GetType().Name + ": " + exception.Message;
        }
    }

    /// <summary>The command line.</summary>
    public class Options
    {
        public bool Admin, Client, Event, Recorder;
        public string Site, Node, ViewItem, Action, Search, Theme, AccessControlCommand;
        public List<string> Items = new List<string>();
        public List<string> Plugins = new List<string>();
        public List<string> Filters = new List<string>();
        public string Toolbar;
        public DateTime From = DateTime.UtcNow.AddHours(-1), To = DateTime.UtcNow;
        public double? CloseAfter;

        public static Options Parse(string[] args)
        {
            var options = new Options();
            for (int i = 0; i < args.Length; i++)
            {
                string Value() => i + 1 < args.Length ? args[++i] : throw new ArgumentException("Missing value after " + args[i]);
                switch (args[i])
                {
                    case "--admin": options.Admin = true; break;
                    case "--client": options.Client = true; break;
                    case "--event": options.Event = true; break;
                    case "--recorder": options.Recorder = true; break;
                    case "--site": options.Site = Value(); break;
                    case "--plugins": options.Plugins.Add(Value()); break;
                    case "--node": options.Node = Value(); break;
                    case "--view-item": options.ViewItem = Value(); break;
                    case "--action": options.Action = Value(); break;
                    case "--ac-command": options.AccessControlCommand = Value(); break;
                    case "--items": options.Items.AddRange(Value().Split(',').Select(s => s.Trim()).Where(s => s.Length > 0)); break;
                    case "--search": options.Search = Value(); break;
                    case "--filter": options.Filters.Add(Value()); break;
                    case "--toolbar": options.Toolbar = Value(); break;
                    case "--from": options.From = DateTime.Parse(Value(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeLocal); break;
                    case "--to": options.To = DateTime.Parse(Value(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeLocal); break;
                    case "--theme": options.Theme = Value(); break;
                    case "--close-after": options.CloseAfter = double.Parse(Value(), CultureInfo.InvariantCulture); break;
                    default:
                        if (args[i].StartsWith("--", StringComparison.Ordinal))
                        {
                            throw new ArgumentException("Unknown option " + args[i]);
                        }
                        options.Plugins.Add(args[i]);
                        break;
                }
            }
            if (options.Admin && options.Client)
            {
                throw new ArgumentException("--admin and --client are two programs: run them apart.");
            }
            if (!(options.Admin || options.Client || options.Event || options.Recorder))
            {
                throw new ArgumentException("Choose a part: --admin, --client, --event or --recorder.");
            }
            return options;
        }
    }
}
