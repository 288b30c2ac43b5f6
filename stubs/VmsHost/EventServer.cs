// Stand-in for the VMS's Event Server: lists the plug-ins' rule actions and executes one on named items,
// starts the background plug-ins that target it and the access-control plug-ins, and tells the plug-ins that
// the configuration is loaded. See the README.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VideoOS.Platform;
using VideoOS.Platform.AccessControl.Plugin;
using VideoOS.Platform.Admin;
using VideoOS.Platform.Background;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.RuleAction;

namespace Telvonex.Stubs.VmsHost
{
    /// <summary>
    /// Start brings the parts up in a fixed order (background plug-ins, item managers,
    /// access-control hosts, the configuration message, then the optional command and action) and
    /// logs each failure before going on. Close undoes what succeeded.
    /// </summary>
    public class EventServer
    {
        private readonly LoadedPlugins plugins;
        /// <summary>
        /// Holds one close call for each part that started, in start order, so Close can run them
        /// in reverse.
        /// </summary>
        private readonly List<Action> closers = new List<Action>();

        /// <summary>The access-control part of each access-control plug-in definition.</summary>
        public List<AccessControlHost> AccessControl { get; } = new List<AccessControlHost>();

        public EventServer(LoadedPlugins plugins)
        {
            this.plugins = plugins;
        }

        public void Start(Options options)
        {
            foreach (var definition in plugins.Initialized)
            {
                foreach (var background in Safe(() => definition.BackgroundPlugins, definition.Name + " background plug-ins"))
                {
                    // Only background plug-ins that list the Service environment are started; a
                    // null list counts as not listed.
                    if (background.TargetEnvironments == null || !background.TargetEnvironments.Contains(EnvironmentType.Service))
                    {
                        continue;
                    }
                    try
                    {
                        background.Init();
                        // The closer is added only after Init returned, so a plug-in whose Init
                        // threw is never closed.
                        closers.Add(background.Close);
                        Console.WriteLine("Background plug-in started: " + background.Name);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Background plug-in " + background.Name + " failed: " + Program.Describe(ex));
                    }
                }
            }
            // The item managers of the plug-ins' nodes serve the items the rules pick.
            foreach (var node in plugins.Initialized.SelectMany(d => Safe(() => d.ItemNodes, d.Name + " ItemNodes")).Where(n => n.ItemManager != null))
            {
                try
                {
                    // Each node's item manager is started, so that FindItem can later ask it for
                    // the items the rules pick.
                    node.ItemManager.Init();
                    closers.Add(node.ItemManager.Close);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("ItemManager of " + node.NodesName + " failed: " + Program.Describe(ex));
                }
            }
            foreach (var accessControl in plugins.AccessControlDefinitions.OfType<ACPluginDefinition>())
            {
                var host = new AccessControlHost(accessControl);
                try
                {
                    // A host is kept, and later closed, only when Start returned; a host whose
                    // Start threw partway is dropped without Close.
                    host.Start();
                    AccessControl.Add(host);
                    closers.Add(host.Close);
                    Console.WriteLine("Access-control plug-in started: " + accessControl.GetType().FullName);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Access-control plug-in " + accessControl.GetType().FullName + " failed: " + Program.Describe(ex));
                }
            }

            // The Event Server has its configuration: the plug-ins waiting for it go on.
            EnvironmentManager.Instance.PostMessage(new Message(MessageId.Server.ConfigurationChangedIndication, SiteFile.Current.ManagementServer.FQID));

            // The split keeps at most two parts: "unlock:front door" gives "unlock" and "front
            // door", "a:b:c" gives "a" and "b:c", and text without a colon leaves an empty
            // element.
            if (options.AccessControlCommand != null)
            {
                // "<command id>:<element name or id>" or "cardholders:<text>", once the configuration is there.
                var parts = options.AccessControlCommand.Split(new[] { ':' }, 2);
                // Each host waits up to 30 seconds as it is reached; a host still without a
                // configuration then is skipped.
                foreach (var host in AccessControl.Where(h => h.WaitForConfiguration(TimeSpan.FromSeconds(30))))
                {
                    if (parts[0] == "cardholders")
                    {
                        host.SearchCredentialHolders(parts.Length > 1 ? parts[1] : string.Empty);
                        continue;
                    }
                    host.ExecuteCommand(parts.Length > 1 ? parts[1] : string.Empty, parts[0]);
                }
            }

            // ListActions runs even when no action is named, so every rule action is printed on
            // each start.
            var actions = ListActions();
            if (options.Action != null)
            {
                var action = actions.FirstOrDefault(a => string.Equals(a.Definition.Name, options.Action, StringComparison.OrdinalIgnoreCase)
                                                        || a.Definition.Id.ToString() == options.Action);
                // When nothing matches, FirstOrDefault gives the default tuple, whose Manager is
                // null.
                if (action.Manager == null)
                {
                    Console.WriteLine("No rule action named " + options.Action);
                }
                else
                {
                    Execute(action.Manager, action.Definition, options.Items);
                }
            }
        }

        /// <summary>Every rule action of every definition with an ActionManager.</summary>
        public List<(ActionManager Manager, ActionDefinition Definition)> ListActions()
        {
            var result = new List<(ActionManager, ActionDefinition)>();
            foreach (var definition in plugins.Initialized)
            {
                // Wrapping the getter in a one-element array lets Safe catch a throwing
                // ActionManager getter; that definition is then logged and skipped.
                var manager = Safe(() => definition.ActionManager == null ? null : new[] { definition.ActionManager }, definition.Name + " ActionManager").FirstOrDefault();
                if (manager == null)
                {
                    continue;
                }
                foreach (var action in Safe(() => manager.GetActionDefinitions(), definition.Name + " GetActionDefinitions"))
                {
                    result.Add((manager, action));
                    Console.WriteLine("Rule action: " + action.Name + " {" + action.Id + "} " + action.SelectionText
                                      + " [" + ElementText(action.ActionItemKind) + (action.ActionItemKind2 != null ? ", " + ElementText(action.ActionItemKind2) : string.Empty) + "]");
                }
            }
            return result;
        }

        /// <summary>Executes the action on the named items: site items, stored items or the items of the plug-ins' nodes.</summary>
        public void Execute(ActionManager manager, ActionDefinition action, IEnumerable<string> itemNames)
        {
            // An action with a second element gets the items of that element's kind as its second list.
            var kind2 = action.ActionItemKind2?.Kind;
            // Names that find no item are dropped, so the action can run on fewer items than were
            // named.
            var found = itemNames.Select(n => FindItem(n, action.ActionItemKind?.Kind ?? Guid.Empty, kind2)).Where(i => i != null).ToList();
            // With no second element kind2 is null, a Guid never equals null, and every item lands
            // in the first list. Otherwise items of kind2 go to the second list and all others to
            // the first.
            var items = new Collection<FQID>(found.Where(i => i.FQID.Kind != kind2).Select(i => i.FQID).ToList());
            var items2 = new Collection<FQID>(found.Where(i => i.FQID.Kind == kind2).Select(i => i.FQID).ToList());
            Console.WriteLine("Executing " + action.Name + " on " + items.Count + " item(s)" + (kind2 != null ? " and " + items2.Count + " second item(s)" : string.Empty));
            try
            {
                // ExecuteAction is used for a single list, ExecuteAction2 when there is a second
                // element; a throw from either is logged, not rethrown.
                if (kind2 == null)
                {
                    manager.ExecuteAction(action.Id, items, null);
                }
                else
                {
                    manager.ExecuteAction2(action.Id, items, items2, null);
                }
                Console.WriteLine("Executed " + action.Name);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Action " + action.Name + " failed: " + Program.Describe(ex));
            }
        }

        /// <summary>
        /// Searches in order: all site items of any kind, then the configuration's items of the
        /// kind, then the plug-in nodes' items. A name matches ignoring case, and an id matches
        /// only in Guid's lowercase hyphenated text.
        /// </summary>
        private Item FindItem(string name, Guid kind, Guid? kind2 = null)
        {
            Item Match(IEnumerable<Item> items) => items.FirstOrDefault(i => string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase) || i.FQID.ObjectId.ToString() == name);
            var item = Match(SiteFile.Current.AllItems) ?? Match(Configuration.Instance.GetItemsByKind(kind));
            // The plug-ins fill their nodes' items once they have the configuration: wait a little while none has any.
            var nodes = plugins.Initialized.SelectMany(d => Safe(() => d.ItemNodes, d.Name + " ItemNodes")).Where(n => (n.ItemKind == kind || n.ItemKind == kind2) && n.ItemManager != null).ToList();
            // Tries up to 50 times, 100 ms apart, about 5 seconds. It stops as soon as any node
            // returns items, even if none matches; with no matching nodes it waits the full 5
            // seconds before reporting no item.
            for (int wait = 0; item == null && wait < 50; wait++)
            {
                var nodeItems = nodes.SelectMany(node => Safe(() => node.ItemManager.GetItems(), node.NodesName + " items")).ToList();
                item = Match(nodeItems);
                if (nodeItems.Count > 0)
                {
                    break;
                }
                System.Threading.Thread.Sleep(100);
            }
            if (item == null)
            {
                Console.WriteLine("No item named " + name);
            }
            return item;
        }

        private static string ElementText(ActionElement element)
        {
            // An element prints as its default text followed by its kind in braces; a missing
            // element prints as nothing.
            return element == null ? string.Empty : element.DefaultText + " {" + element.Kind + "}";
        }

        private static IEnumerable<T> Safe<T>(Func<IEnumerable<T>> get, string what)
        {
            try
            {
                // ToList runs inside the try, so a sequence that throws while being enumerated is
                // caught too; a null sequence or a failure gives an empty list.
                return get()?.ToList() ?? new List<T>();
            }
            catch (Exception ex)
            {
                Console.WriteLine(what + " failed: " + Program.Describe(ex));
                return new List<T>();
            }
        }

        public void Close()
        {
            // Closers run newest first, a failing one is logged and the rest still run, and
            // clearing the list makes a second Close do nothing.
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
