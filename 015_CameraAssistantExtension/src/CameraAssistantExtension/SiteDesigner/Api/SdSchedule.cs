/*
 * Immutable named schedule read from JSON, pairing an Id and Name with the weekly time periods in
 * TimeData.
 */
using Newtonsoft.Json;

namespace CameraAssistantExtension.SiteDesigner.Api
{
    public class SdSchedule
    {
        [JsonConstructor]
        public SdSchedule(string id, string name, SdTimeData timeData)
        {
            Id = id;
            Name = name;
            TimeData = timeData;
        }

        public string Id { get; }
        public string Name { get; }
        public SdTimeData TimeData { get; }
    }
}
