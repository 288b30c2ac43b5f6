using System.Collections.Generic;
using System.Linq;
using Telvonex.OptimizerCommon.Metadata.EventSearch;
using Telvonex.OptimizerCommon.Util.Data;

namespace Telvonex.OptimizerCommon.Metadata
{
    /// <summary>
    /// What a searched event must be: its topic (null for any), conditions on its source items and
    /// on its data items (each must hold; null or empty for none), and the devices it may come
    /// from (null for any).
    /// </summary>
    public class EventRule
    {
        public EventRule(string name, string topic, List<ICondition> sourceConditions, List<ICondition> dataConditions, List<DeviceId> devices = null)
        {
            Name = name;
            Topic = topic;
            SourceConditions = sourceConditions ?? new List<ICondition>();
            DataConditions = dataConditions ?? new List<ICondition>();
            Devices = devices;
        }

        public string Name { get; }

        public string Topic { get; }

        public List<ICondition> SourceConditions { get; }

        public List<ICondition> DataConditions { get; }

        public List<DeviceId> Devices { get; }

        public bool Match(SimpleEvent simpleEvent, DeviceId deviceId)
        {
            if (Devices != null && !Devices.Contains(deviceId))
            {
                return false;
            }

            return (Topic == null || Topic == simpleEvent.Topic) &&
                   SourceConditions.All(c => c.MatchAny(simpleEvent.Source)) &&
                   DataConditions.All(c => c.MatchAny(simpleEvent.Data));
        }

        public override string ToString() => Name;
    }
}
