// Stand-in for the VMS SDK (VideoOS.*): not an SDK type; the alarm client of the stand-in Event Server. The events it
// recorded are the site's: <site folder>/events.json, [ { "time": "2024-05-01T10:00:00Z", "source": "<device id>",
// "sourceName": "...", "message": "<event type name>" } ], read on each call. See the README.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using VideoOS.Platform.Proxy.Alarm;

namespace VideoOS.Platform.Proxy.AlarmClient
{
    internal class EventServerAlarmClient : IAlarmClient
    {
        private readonly ServerId serverId;

        public EventServerAlarmClient(ServerId serverId)
        {
            this.serverId = serverId;
        }

        public EventLine[] GetEventLines(int start, int count, EventFilter filter)
        {
            var file = Path.Combine(Path.GetDirectoryName(SiteFile.Current.FilePath), "events.json");
            if (!File.Exists(file))
            {
                return new EventLine[0];
            }
            var events = JArray.Parse(File.ReadAllText(file)).OfType<JObject>()
                .Where(e => (filter?.Conditions ?? new Condition[0]).All(c => Meets(e, c)))
                .Select(e => new EventLine
                {
                    Id = Guid.TryParse((string)e["id"], out var id) ? id : Guid.NewGuid(),
                    Timestamp = e.Value<DateTime>("time").ToUniversalTime(),
                    Message = (string)e["message"],
                    SourceName = (string)e["sourceName"]
                })
                .OrderByDescending(l => l.Timestamp);
            return events.Skip(start).Take(count).ToArray();
        }

        private static bool Meets(JObject recorded, Condition condition)
        {
            var text = condition.Target == Target.EventSource ? (string)recorded["source"] : (string)recorded["message"];
            var value = condition.Value?.ToString() ?? string.Empty;
            switch (condition.Operator)
            {
                case Operator.Equals:
                    return string.Equals(text, value, StringComparison.OrdinalIgnoreCase);
                case Operator.NotEquals:
                    return !string.Equals(text, value, StringComparison.OrdinalIgnoreCase);
                case Operator.Contains:
                    return text != null && text.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
                default:
                    return false;
            }
        }
    }
}
