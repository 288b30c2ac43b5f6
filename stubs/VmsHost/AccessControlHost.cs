// Stand-in for the VMS's Event Server: its access-control part. Starts an access-control plug-in definition,
// makes one access-control system per plug-in, connects it, fetches its configuration (units, event and
// command types), keeps the states it reports, turns each of its events into a VMS event (NewEventIndication),
// runs commands on its elements and searches its cardholders. See the README.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using VideoOS.Platform;
using VideoOS.Platform.AccessControl.Elements;
using VideoOS.Platform.AccessControl.Plugin;
using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;

namespace Telvonex.Stubs.VmsHost
{
    /// <summary>
    /// Start must run before the other calls: it makes and connects one system per plug-in, and the
    /// handlers it attaches then fill Configuration and the states and post events as the systems
    /// report. Close tears down in the reverse order.
    /// </summary>
    public class AccessControlHost
    {
        private readonly ACPluginDefinition definition;
        private readonly List<ACSystem> systems = new List<ACSystem>();
        /// <summary>
        /// Every read and write of this dictionary takes a lock on the dictionary itself, so the
        /// States getter hands out a copy made under that lock rather than the live dictionary.
        /// </summary>
        private readonly Dictionary<string, ACState> states = new Dictionary<string, ACState>();

        public AccessControlHost(ACPluginDefinition definition)
        {
            this.definition = definition;
        }

        /// <summary>The last configuration a system fetched, else null.</summary>
        public ACConfiguration Configuration { get; private set; }

        /// <summary>
        /// Holds the last connection change reported by any system, so with several plug-ins the
        /// most recent report wins for all of them.
        /// </summary>
        public bool IsConnected { get; private set; }

        /// <summary>The plug-in's access-control systems, as the VMS asks them (e.g. for an event's credential holders).</summary>
        public IReadOnlyList<ACSystem> Systems => systems;

        /// <summary>The latest state of each element, by element id.</summary>
        public Dictionary<string, ACState> States
        {
            get
            {
                lock (states)
                {
                    return new Dictionary<string, ACState>(states);
                }
            }
        }

        /// <summary>
        /// Exceptions from Init, GenerateAccessControlSystem or Connect are not caught here and
        /// stop the loop; EventServer.Start catches them per definition. A null ACPlugins list
        /// counts as none.
        /// </summary>
        public void Start()
        {
            definition.Init();
            foreach (var plugin in definition.ACPlugins ?? new List<ACPlugin>())
            {
                plugin.Init();
                var system = plugin.GenerateAccessControlSystem();
                // The VMS keeps one server element per access-control system it was given.
                var server = new ACServer(plugin.Id.ToString(), plugin.Name, null, null, null);
                // The system starts from a configuration holding only that server, whose id is the
                // plug-in's id; the units and types arrive later through the fetch.
                system.Init(ACConfiguration.CreateACConfiguration(DateTime.UtcNow, new ACElement[] { server }));
                systems.Add(system);

                // The handlers are attached before Connect, so a connection change raised during
                // Connect is still seen. A connection triggers the fetch, and its result comes
                // back through FetchConfigurationStatusChanged to OnFetchStatus.
                system.ConnectionManager.ACSystemConnectionStateChanged += (sender, isConnected) =>
                {
                    IsConnected = isConnected;
                    Console.WriteLine("Access-control system " + plugin.Name + (isConnected ? " connected" : " disconnected"));
                    if (isConnected)
                    {
                        system.ConfigurationManager.StartFetchConfiguration();
                    }
                };
                system.ConfigurationManager.FetchConfigurationStatusChanged += (sender, e) => OnFetchStatus(system, e);
                system.StateManager.StatesChanged += (sender, changed) => OnStates(changed);
                system.EventManager.EventsOccurred += (sender, events) => OnEvents(events);
                system.ConnectionManager.Connect();
                Console.WriteLine("Access-control plug-in " + plugin.Name + " " + plugin.VersionText + " connecting");
            }
        }

        /// <summary>Runs a command on an element named by id or name; false with the error text when it fails.</summary>
        public ACCommandResult ExecuteCommand(string element, string commandTypeId)
        {
            // The element is matched by unit id, or by name ignoring case; when Configuration is
            // null or nothing matches, the text is passed on unchanged as the id. For example,
            // "front door" naming a unit with id "u1" runs the command on "u1".
            var unit = Configuration?.Elements.OfType<ACUnit>().FirstOrDefault(u => u.Id == element || string.Equals(u.Name, element, StringComparison.OrdinalIgnoreCase));
            // Only the first system runs commands, even when the definition gave several plug-ins.
            var system = systems.FirstOrDefault();
            if (system == null)
            {
                return new ACCommandResult(false, "No access-control system");
            }
            var result = system.CommandManager.ExecuteCommand(unit?.Id ?? element, commandTypeId);
            Console.WriteLine("Command " + commandTypeId + " on " + element + ": " + (result.Success ? "done" : "failed: " + result.ErrorText));
            return result;
        }

        /// <summary>Searches the cardholders by name as the VMS's cardholder search does, and looks up each one found.</summary>
        public void SearchCredentialHolders(string text)
        {
            // Systems without a cardholder manager, or whose manager does not support search, are
            // skipped. Each search asks for at most 100 results.
            foreach (var manager in systems.Select(s => s.CredentialHolderManager).Where(m => m != null && m.CredentialHolderSearchSupported))
            {
                var results = manager.SearchCredentialHolders(text, 100);
                // A null result is reported as a failed search and then lists no cardholders; each
                // hit is looked up again by id for its details.
                Console.WriteLine("Cardholders matching \"" + text + "\": " + (results == null ? "search failed" : results.Results.Count.ToString()));
                foreach (var result in results?.Results ?? new List<ACCredentialHolderSearchResult>())
                {
                    var holder = manager.GetCredentialHolder(result.Id);
                    Console.WriteLine("  " + result.Name + " {" + result.Id + "}" + (holder == null ? ": not found"
                                      : ": " + holder.Name + (holder.Properties.Any() ? ", " + string.Join(", ", holder.Properties.Select(p => p.Key + "=" + p.Value)) : string.Empty)
                                        + (holder.Picture != null ? ", picture " + holder.Picture.Width + "x" + holder.Picture.Height : ", no picture")));
                }
            }
        }

        /// <summary>Waits until a configuration was fetched.</summary>
        public bool WaitForConfiguration(TimeSpan timeout)
        {
            // Polls until any system's fetch has set Configuration. It gives false when the
            // timeout passes first; Configuration itself is not set on that path.
            return SpinWait.SpinUntil(() => Configuration != null, timeout);
        }

        public void Close()
        {
            // Each system is disconnected before it is closed, and it is disposed only when it
            // implements IDisposable. The plug-ins and then the definition are closed after all
            // systems, reversing the order of Start.
            foreach (var system in systems)
            {
                system.ConnectionManager.Disconnect();
                system.Close();
                (system as IDisposable)?.Dispose();
            }
            systems.Clear();
            foreach (var plugin in definition.ACPlugins ?? new List<ACPlugin>())
            {
                plugin.Close();
            }
            definition.Close();
        }

        private void OnFetchStatus(ACSystem system, ACFetchConfigurationStatusChangedEventArgs e)
        {
            if (e.Configuration != null)
            {
                // With several systems the configuration fetched last replaces the earlier ones.
                Configuration = e.Configuration;
                // ToDictionary throws when two unit types share an id.
                var types = e.Configuration.Elements.OfType<ACUnitType>().ToDictionary(t => t.Id, t => t.Name);
                Console.WriteLine("Access-control configuration: " + e.Configuration.Elements.Count + " elements");
                foreach (var unit in e.Configuration.Elements.OfType<ACUnit>())
                {
                    var state = system.StateManager.GetStates(new[] { unit.Id }).FirstOrDefault();
                    // A null TypeId is looked up as the empty string because Dictionary throws on
                    // a null key; an unknown type prints the raw TypeId instead of a name.
                    Console.WriteLine("  " + (types.TryGetValue(unit.TypeId ?? string.Empty, out var type) ? type : unit.TypeId) + ": " + unit.Name
                                      + " {" + unit.Id + "}" + (state != null && state.StateTypes.Any() ? " [" + string.Join(", ", state.StateTypes) + "]" : string.Empty));
                }
                foreach (var command in e.Configuration.Elements.OfType<ACCommandType>())
                {
                    Console.WriteLine("  Command: " + command.Name + " {" + command.Id + "}");
                }
                foreach (var eventType in e.Configuration.Elements.OfType<ACEventType>())
                {
                    Console.WriteLine("  Event type: " + eventType.Name + " {" + eventType.Id + "}");
                }
            }
            else if (e.ErrorMessage != null)
            {
                // A report with neither a configuration nor an error message prints nothing.
                Console.WriteLine("Access-control configuration failed: " + e.ErrorMessage);
            }
        }

        private void OnStates(IEnumerable<ACState> changed)
        {
            foreach (var state in changed)
            {
                lock (states)
                {
                    // States are keyed by the element's id, so a later state of the same element
                    // replaces the earlier one.
                    states[state.OperationableInstanceId] = state;
                }
                Console.WriteLine("Access-control state of " + NameOf(state.OperationableInstanceId) + ": " + string.Join(", ", state.StateTypes) + " (" + state.IconKey + ")");
            }
        }

        /// <summary>Each access-control event becomes an event of the VMS from its source element.</summary>
        private void OnEvents(IEnumerable<ACEvent> events)
        {
            foreach (var acEvent in events)
            {
                // When the type is unknown or no configuration was fetched, the message shows the
                // raw EventTypeId instead of the type name.
                var eventType = Configuration?.Elements.OfType<ACEventType>().FirstOrDefault(t => t.Id == acEvent.EventTypeId);
                // The source FQID takes the management server's ServerId, the event's SourceId as
                // ObjectId and an empty Kind. Event type "Access granted" with message "Card 12"
                // gives "Access granted: Card 12"; an empty message leaves just "Access granted".
                var vmsEvent = new BaseEvent
                {
                    EventHeader = new EventHeader
                    {
                        Source = new EventSource
                        {
                            FQID = new FQID(SiteFile.Current.ManagementServer.FQID.ServerId, Guid.Empty, acEvent.SourceId, FolderType.No, Guid.Empty),
                            Name = NameOf(acEvent.SourceId)
                        },
                        Message = (eventType?.Name ?? acEvent.EventTypeId) + (string.IsNullOrEmpty(acEvent.Message) ? string.Empty : ": " + acEvent.Message)
                    }
                };
                Console.WriteLine("Access-control event from " + vmsEvent.EventHeader.Source.Name + ": " + vmsEvent.EventHeader.Message);
                EnvironmentManager.Instance.PostMessage(new Message(MessageId.Server.NewEventIndication, vmsEvent));
            }
        }

        /// <summary>
        /// Falls back to the id itself when no configuration was fetched or no element has that id.
        /// </summary>
        private string NameOf(string elementId)
        {
            return Configuration?.Elements.FirstOrDefault(e => e.Id == elementId)?.Name ?? elementId;
        }
    }
}
