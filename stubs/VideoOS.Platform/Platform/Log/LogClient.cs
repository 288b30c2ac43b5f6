// Stand-in for the VMS SDK (VideoOS.*): writes audit entries to the site's audit log, <site folder>/audit.log, one
// JSON object a line, the message taken from a registered dictionary with the entry's parameters filled in. See the
// README.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VideoOS.Platform.Log
{
    public class LogClient
    {
        private static readonly object fileLock = new object();
        private readonly List<LogMessageDictionary> dictionaries = new List<LogMessageDictionary>();

        public static LogClient Instance { get; } = new LogClient();

        /// <summary>A later dictionary for the same application, component and language replaces the earlier.</summary>
        public void RegisterDictionary(LogMessageDictionary dictionary)
        {
            lock (dictionaries)
            {
                dictionaries.RemoveAll(d => d.Application == dictionary.Application && d.Component == dictionary.Component && d.Culture == dictionary.Culture);
                dictionaries.Add(dictionary);
            }
        }

        /// <summary>Throws ArgumentException when no dictionary of the application and component holds the message id.</summary>
        public void AuditEntry(string applicationName, string componentName, string messageId, Item relatedObject, Dictionary<string, string> parameters, string permissionState)
        {
            LogMessage message;
            lock (dictionaries)
            {
                var candidates = dictionaries.Where(d => d.Application == applicationName && d.Component == componentName && d.Messages.ContainsKey(messageId)).ToList();
                var dictionary = candidates.FirstOrDefault(d => d.Culture == CultureInfo.CurrentUICulture.Name)
                                 ?? candidates.FirstOrDefault(d => d.Culture == "en-US")
                                 ?? candidates.FirstOrDefault();
                if (dictionary == null)
                {
                    throw new ArgumentException("The message id " + messageId + " is not registered for " + applicationName + "/" + componentName);
                }
                message = dictionary.Messages[messageId];
            }

            var text = (parameters ?? new Dictionary<string, string>()).Aggregate(message.Message ?? string.Empty, (t, p) => t.Replace("{" + p.Key + "}", p.Value));
            var entry = new JObject
            {
                ["time"] = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture),
                ["server"] = SDK.Environment.LoggedOnServer?.ToString(),
                ["application"] = applicationName,
                ["component"] = componentName,
                ["messageId"] = messageId,
                ["category"] = message.Category,
                ["group"] = message.Group,
                ["severity"] = message.Severity,
                ["status"] = message.Status,
                ["message"] = text,
                ["permissionState"] = permissionState,
                ["relatedObject"] = relatedObject == null ? null : new JObject
                {
                    ["id"] = relatedObject.FQID?.ObjectId.ToString(),
                    ["name"] = relatedObject.Name,
                    ["kind"] = relatedObject.FQID?.Kind.ToString()
                },
                ["parameters"] = JObject.FromObject(parameters ?? new Dictionary<string, string>())
            };
            var path = Path.Combine(Path.GetDirectoryName(SiteFile.Current.FilePath), "audit.log");
            lock (fileLock)
            {
                File.AppendAllText(path, entry.ToString(Formatting.None) + "\n");
            }
        }
    }
}
