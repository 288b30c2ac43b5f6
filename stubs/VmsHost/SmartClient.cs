// Stand-in for the VMS's Smart Client: lists the view items, side panels, toolbars, work spaces, settings
// panels and search agents the plug-ins register, opens a view item in a window, clicks a work space toolbar's button, runs a search agent over a
// time span and prints its results, and answers the Smart Client's own requests. See the README.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.Search;

namespace Telvonex.Stubs.VmsHost
{
    public class SmartClient
    {
        private readonly LoadedPlugins plugins;
        private readonly List<Action> closers = new List<Action>();
        private object workspaceRequestReceiver;

        public SmartClient(LoadedPlugins plugins)
        {
            this.plugins = plugins;
        }

        /// <summary>Initializes and lists the registered client parts; returns the window of --view-item, if any.</summary>
        public Form Start(Options options)
        {
            // The shown work space is set once to the built-in Live work space, and nothing in
            // this class changes it afterwards, so plug-ins here always see Live; in the Smart
            // Client, ClientControl.Instance.ShownWorkSpace follows the work space the user
            // selects.
            ClientControl.Instance.ShownWorkSpace = new Item(new FQID(SiteFile.Current.ManagementServer.FQID.ServerId, Guid.Empty, ClientControl.LiveBuildInWorkSpaceId, FolderType.No, Kind.WorkSpace), "Live");
            // Every GetCurrentWorkspaceRequest is answered with that same fixed Live item.
            workspaceRequestReceiver = EnvironmentManager.Instance.RegisterReceiver((m, d, s) => ClientControl.Instance.ShownWorkSpace,
                new MessageIdFilter(MessageId.SmartClient.GetCurrentWorkspaceRequest));

            var viewItems = Registered("View item", d => d.ViewItemPlugins, p => p.Name, p => p.Id, p => p.Init(), p => p.Close());
            Registered("View item toolbar", d => d.ViewItemToolbarPlugins, p => p.Name, p => p.Id, p => p.Init(), p => p.Close());
            Registered("Side panel", d => d.SidePanelPlugins, p => p.Name, p => p.Id, p => p.Init(), p => p.Close());
            Registered("Work space", d => d.WorkSpacePlugins, p => p.Name + " (" + p.ViewAndLayoutItem.GetChildren().Count + " view items)", p => p.Id, p => p.Init(), p => p.Close());
            var workSpaceToolbars = Registered("Work space toolbar", d => d.WorkSpaceToolbarPlugins, p => p.Name, p => p.Id, p => p.Init(), p => p.Close());
            Registered("Settings panel", d => d.SettingsPanelPlugins, p => p.Title, p => p.Id, p => p.Init(), p => p.Close());
            var searchAgents = Registered("Search agent", d => d.SearchAgentPlugins, p => p.Name, p => p.Id, p => p.Init(), p => p.Close());
            Registered("Search filter editor", d => d.SearchUserControlsPlugins, p => p.Name + " (" + p.FilterConfigurationType.Name + ")", p => p.Id, p => p.Init(), p => p.Close());
            var searchToolbars = Registered("Search toolbar", d => d.SearchToolbarPlugins, p => p.Name, p => p.Id, p => p.Init(), p => p.Close());

            if (options.Search != null)
            {
                var agent = searchAgents.FirstOrDefault(a => Named(options.Search, a.Name, a.Id));
                if (agent == null)
                {
                    Console.WriteLine("No search agent named " + options.Search);
                }
                else
                {
                    var results = RunSearch(agent, options.From, options.To, ResolveItems(options.Items), options.Filters);
                    if (options.Toolbar != null)
                    {
                        var toolbar = searchToolbars.FirstOrDefault(t => Named(options.Toolbar, t.Name, t.Id));
                        if (toolbar == null)
                        {
                            Console.WriteLine("No search toolbar named " + options.Toolbar);
                        }
                        else
                        {
                            SearchRun.RunToolbar(toolbar, results);
                        }
                    }
                }
            }
            else if (options.Toolbar != null)
            {
                return ActivateWorkSpaceToolbar(workSpaceToolbars, options.Toolbar);
            }
            if (options.ViewItem != null)
            {
                var plugin = viewItems.FirstOrDefault(p => Named(options.ViewItem, p.Name, p.Id));
                if (plugin == null)
                {
                    Console.WriteLine("No view item named " + options.ViewItem);
                    return null;
                }
                return OpenViewItem(plugin);
            }
            return null;
        }

        /// <summary>Each plug-in of one sort from all definitions: initialized (as the Smart Client does at start) and listed.</summary>
        private List<T> Registered<T>(string sort, Func<PluginDefinition, IEnumerable<T>> get, Func<T, string> name, Func<T, Guid> id, Action<T> init, Action<T> close)
        {
            var result = new List<T>();
            foreach (var definition in plugins.Initialized)
            {
                IEnumerable<T> registered;
                try
                {
                    registered = get(definition) ?? Enumerable.Empty<T>();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(sort + "s of " + definition.Name + " failed: " + Program.Describe(ex));
                    continue;
                }
                foreach (var plugin in registered.Where(p => p != null))
                {
                    try
                    {
                        init(plugin);
                        result.Add(plugin);
                        closers.Add(() => close(plugin));
                        Console.WriteLine(sort + ": " + name(plugin) + " {" + id(plugin) + "} (" + definition.Name + ")");
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(sort + " " + plugin.GetType().FullName + " Init failed: " + Program.Describe(ex));
                    }
                }
            }
            return result;
        }

        /// <summary>Clicks the work space toolbar's button as the Smart Client does; returns the window it opens, if any.</summary>
        private Form ActivateWorkSpaceToolbar(List<WorkSpaceToolbarPlugin> toolbars, string name)
        {
            var toolbar = toolbars.FirstOrDefault(t => Named(name, t.Name, t.Id));
            if (toolbar == null)
            {
                Console.WriteLine("No work space toolbar named " + name);
                return null;
            }
            try
            {
                var instance = toolbar.GenerateWorkSpaceToolbarPluginInstance();
                closers.Add(instance.Close);
                instance.Init(ClientControl.Instance.ShownWorkSpace);
                var before = Application.OpenForms.Cast<Form>().ToList();
                instance.Activate();
                var opened = Application.OpenForms.Cast<Form>().Except(before).FirstOrDefault();
                Console.WriteLine("Work space toolbar " + toolbar.Name + " button \"" + instance.Title + "\" opens " + (opened == null ? "no window" : opened.GetType().FullName));
                return opened;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Work space toolbar " + toolbar.Name + ": " + Program.Describe(ex));
                return null;
            }
        }

        /// <summary>Puts the view item in a window's view as the Smart Client does and shows its control.</summary>
        public Form OpenViewItem(ViewItemPlugin plugin)
        {
            var view = new ViewAndLayoutItem { Name = plugin.Name };
            view.InsertViewItemPlugin(0, plugin, new Dictionary<string, string>());
            var window = new Item(new FQID(SiteFile.Current.ManagementServer.FQID.ServerId, Guid.Empty, Guid.NewGuid(), FolderType.No, Kind.Window), "Smart Client window");
            window.children.Add(view);
            var viewItem = view.GetChildren()[0];
            var information = new WindowInformation { Window = window, ViewAndLayoutItem = view };

            var form = new Form { Text = "Smart Client (stand-in) - " + plugin.Name, Size = new Size(1000, 700) };
            try
            {
                var manager = plugin.GenerateViewItemManager();
                manager.ViewItemInstance = viewItem;
                manager.WindowInformation = information;
                // The view item was inserted with an empty dictionary, so the manager loads no
                // saved properties here; in the Smart Client, the properties stored with the
                // view's configuration are loaded.
                manager.LoadProperties(viewItem.Properties);
                var control = manager.GenerateViewItemUserControl();
                if (control != null)
                {
                    control.WindowInformation = information;
                    control.Dock = DockStyle.Fill;
                    form.Controls.Add(control);
                    control.Init();
                    closers.Add(control.Close);
                    Console.WriteLine("View item " + plugin.Name + " shows " + control.GetType().FullName);
                }
                else if (Program.UnderMono)
                {
                    Console.WriteLine("View item " + plugin.Name + " has a WPF control: WPF does not run under Mono, so the host does not create it.");
                    form.Controls.Add(new Label { Dock = DockStyle.Fill, Text = "This view item is WPF; WPF does not run under Mono." });
                }
                else
                {
                    ShowWpf(manager, information, form, plugin.Name);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("View item " + plugin.Name + ": " + Program.Describe(ex));
                form.Controls.Add(new Label { Dock = DockStyle.Fill, Text = Program.Describe(ex) });
            }
            return form;
        }

        /// <summary>Apart, so that only a run on .NET loads WPF (Mono has none).</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ShowWpf(ViewItemManager manager, WindowInformation information, Form form, string name)
        {
            var wpf = manager.GenerateViewItemWpfUserControl();
            wpf.WindowInformation = information;
            form.Controls.Add(new ElementHost { Dock = DockStyle.Fill, Child = wpf });
            wpf.Init();
            closers.Add(wpf.Close);
            Console.WriteLine("View item " + name + " shows WPF " + wpf.GetType().FullName);
        }

        /// <summary>Runs the agent's search over the time span and items and prints each result.</summary>
        public List<SearchResultData> RunSearch(SearchAgentPlugin agent, DateTime from, DateTime to, List<Item> items, IEnumerable<string> filters = null)
        {
            var results = new List<SearchResultData>();
            try
            {
                var definition = agent.CreateSearchDefinition(new SearchScope(from, to, items));
                if (definition == null)
                {
                    Console.WriteLine("Search " + agent.Name + ": no search definition");
                    return results;
                }
                SearchRun.SetFilters(agent, definition, filters ?? Enumerable.Empty<string>());
                definition.ErrorOccurred += (s, e) => Console.WriteLine("Search " + e.Error.ErrorType + ": " + e.Error.Message);
                definition.SearchResultsReady += (s, e) =>
                {
                    lock (results)
                    {
                        results.AddRange(e.Results);
                    }
                    foreach (var result in e.Results)
                    {
                        var properties = result.GetCachedPropertiesAsync(CancellationToken.None).Result;
                        Console.WriteLine("Result: " + result.TriggerTime.ToString("u") + " " + result.Title + " (" + result.Item?.Name + ")" +
                                          string.Concat(properties.Select(p => "; " + p.Title + " " + p.Value)));
                    }
                };
                Console.WriteLine("Search " + agent.Name + " from " + from.ToString("u") + " to " + to.ToString("u") + " over " + items.Count + " item(s)");
                definition.StartSearch(Guid.NewGuid(), CancellationToken.None);
                definition.Close();
                Console.WriteLine("Search done: " + results.Count + " result(s)");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Search " + agent.Name + " failed: " + Program.Describe(ex));
            }
            return results;
        }

        /// <summary>Items of the site by name; none named: every camera.</summary>
        private static List<Item> ResolveItems(List<string> names)
        {
            if (names.Count == 0)
            {
                return Configuration.Instance.GetItemsByKind(Kind.Camera);
            }
            return names.Select(n => SiteFile.Current.FindByName(n)).Where(i => i != null).ToList();
        }

        private static bool Named(string wanted, string name, Guid id)
        {
            return string.Equals(wanted, name, StringComparison.OrdinalIgnoreCase) || string.Equals(wanted, id.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        public void Close()
        {
            EnvironmentManager.Instance.UnRegisterReceiver(workspaceRequestReceiver);
            foreach (var close in Enumerable.Reverse(closers))
            {
                try
                {
                    close();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Close failed: " + Program.Describe(ex));
                }
            }
            closers.Clear();
        }
    }
}
