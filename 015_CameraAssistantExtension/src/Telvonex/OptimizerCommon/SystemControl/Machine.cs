/*
 * Holds one machine's host name, addresses and display name, together with string-keyed concurrent
 * collections of the modules, sessions and services attached to it. ToString renders the whole set
 * as indented text, with a section heading per collection and one line per entry built from each
 * entry's own ToString.
 */
namespace Telvonex.OptimizerCommon.SystemControl
{
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Net;
    using System.Text;

    using JetBrains.Annotations;

    [Localizable(false)]
    public class Machine
    {
        /// <summary>
        /// Each collection is created when the object is constructed and has no setter, so callers
        /// add and remove entries in place rather than replacing the dictionary.
        /// </summary>
        [CanBeNull]
        public ConcurrentDictionary<string, Module> ModuleList { get; } = new ConcurrentDictionary<string, Module>();

        [CanBeNull]
        public ConcurrentDictionary<string, Session> SessionList { get; } = new ConcurrentDictionary<string, Session>();

        [CanBeNull]
        public ConcurrentDictionary<string, Service> ServiceList { get; } = new ConcurrentDictionary<string, Service>();

        public Machine([NotNull] string hostName, [NotNull] List<IPAddress> ipAddressList, [NotNull] string displayName)
        {
            this.HostName = hostName;
            // The caller's list is stored by reference, so later changes made by the caller show
            // up here.
            this.IpAddresses = ipAddressList;
            // A null or empty display name falls back to the host name. For example, ("srv01",
            // ips, "") gives DisplayName "srv01".
            this.DisplayName = string.IsNullOrEmpty(displayName) ? hostName : displayName;
        }

        public string DisplayName { get; }

        public string HostName { get; }

        [NotNull]
        public List<IPAddress> IpAddresses { get; }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("Machine: " + this.DisplayName);
            builder.AppendLine("\tModules:");
            // Values comes from ConcurrentDictionary, so other threads changing the collection
            // meanwhile does not make this loop throw. Lines appear in dictionary order, which is
            // not sorted.
            foreach (Module module in this.ModuleList.Values)
            {
                builder.AppendLine(string.Format("\t\t{0}", module));
            }

            builder.AppendLine("\tSessions:");
            foreach (Session session in this.SessionList.Values)
            {
                builder.AppendLine(string.Format("\t\t{0}", session));
            }

            builder.AppendLine("\tServices:");
            foreach (Service service in this.ServiceList.Values)
            {
                builder.AppendLine(string.Format("\t\t{0}", service));
            }

            return builder.ToString();
        }
    }
}
