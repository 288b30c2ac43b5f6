// Stand-in for the VMS's Event Server: lists the plug-ins' rule actions and executes one on named items,
// starts the background plug-ins that target it and the access-control plug-ins, and tells the plug-ins that
// the configuration is loaded. See the README.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VideoOS.Platform;
using VideoOS.Platform.Admin;
using VideoOS.Platform.Background;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.RuleAction;

namespace Telvonex.Stubs.VmsHost
{
    public class EventServer
    {
        private readonly LoadedPlugins plugins;
        private readonly List<Action> closers = new List<Action>();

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
                    if (background.TargetEnvironments == null || !background.TargetEnvironments.Contains(EnvironmentType.Service))
                    {
                        continue;
                    }
                    try
                    {
                        background.Init();
                        closers.Add(background.Close);
                        Console.WriteLine("Background plug-in started: " + background.Name);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Background plug-in " + background.Name + " failed: " + Program.Describe(ex));
                    }
                }
            }
            foreach (var accessControl in plugins.AccessControlDefinitions)
            {
                // The access-control framework is another part of the SDK: its definitions are started by name.
                try
                {
                    accessControl.GetType().GetMethod("Init", Type.EmptyTypes)?.Invoke(accessControl, null);
                    closers.Add(() => accessControl.GetType().GetMethod("Close", Type.EmptyTypes)?.Invoke(accessControl, null));
                    Console.WriteLine("Access-control plug-in started: " + accessControl.GetType().FullName);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Access-control plug-in " + accessControl.GetType().FullName + " failed: " + Program.Describe(ex.InnerException ?? ex));
                }
            }

            // The Event Server has its configuration: the plug-ins waiting for it go on.
            EnvironmentManager.Instance.PostMessage(new Message(MessageId.Server.ConfigurationChangedIndication, SiteFile.Current.ManagementServer.FQID));

            var actions = ListActions();
            if (options.Action != null)
            {
                var action = actions.FirstOrDefault(a => string.Equals(a.Definition.Name, options.Action, StringComparison.OrdinalIgnoreCase)
                                                        || a.Definition.Id.ToString() == options.Action);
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
            var items = new Collection<FQID>(itemNames.Select(n => FindItem(n, action.ActionItemKind?.Kind ?? Guid.Empty)).Where(i => i != null).Select(i => i.FQID).ToList());
            Console.WriteLine("Executing " + action.Name + " on " + items.Count + " item(s)");
            try
            {
                manager.ExecuteAction(action.Id, items, null);
                Console.WriteLine("Executed " + action.Name);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Action " + action.Name + " failed: " + Program.Describe(ex));
            }
        }

        private Item FindItem(string name, Guid kind)
        {
            Item Match(IEnumerable<Item> items) => items.FirstOrDefault(i => string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase) || i.FQID.ObjectId.ToString() == name);
            var item = Match(SiteFile.Current.AllItems) ?? Match(Configuration.Instance.GetItemsByKind(kind));
            if (item == null)
            {
                foreach (var node in plugins.Initialized.SelectMany(d => Safe(() => d.ItemNodes, d.Name + " ItemNodes")).Where(n => n.ItemKind == kind && n.ItemManager != null))
                {
                    item = item ?? Match(Safe(() => node.ItemManager.GetItems(), node.NodesName + " items"));
                }
            }
            if (item == null)
            {
                Console.WriteLine("No item named " + name);
            }
            return item;
        }

        private static string ElementText(ActionElement element)
        {
            return element == null ? string.Empty : element.DefaultText + " {" + element.Kind + "}";
        }

        private static IEnumerable<T> Safe<T>(Func<IEnumerable<T>> get, string what)
        {
            try
            {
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
