using System;

namespace Telvonex.OptimizerCommon.Metadata
{
    /// <summary>
    /// One event of a metadata stream: its topic (the text an AcapDefinition's EventTopic names),
    /// the device's UTC time of the event and its source and data items.
    /// </summary>
    public class SimpleEvent
    {
        public SimpleEvent(string topic, DateTime deviceUtcTime, SimpleItemList source, SimpleItemList data)
        {
            Topic = topic;
            DeviceUtcTime = deviceUtcTime;
            Source = source ?? new SimpleItemList();
            Data = data ?? new SimpleItemList();
        }

        public string Topic { get; }

        public DateTime DeviceUtcTime { get; set; }

        public SimpleItemList Source { get; }

        public SimpleItemList Data { get; }
    }
}
