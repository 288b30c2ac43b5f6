/*
 * Weekly schedule body with one list of time periods per weekday, Monday to Sunday. Each list is
 * stored as read from JSON, so a day absent from the input is null rather than empty, and a day
 * may hold several periods.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CameraAssistantExtension.SiteDesigner.Api
{
    public class SdTimeData
    {
        [JsonConstructor]
        public SdTimeData(List<SdTimePeriod> monday, List<SdTimePeriod> tuesday, List<SdTimePeriod> wednesday, List<SdTimePeriod> thursday, List<SdTimePeriod> friday, List<SdTimePeriod> saturday, List<SdTimePeriod> sunday)
        {
            Monday = monday;
            Tuesday = tuesday;
            Wednesday = wednesday;
            Thursday = thursday;
            Friday = friday;
            Saturday = saturday;
            Sunday = sunday;
        }

        public List<SdTimePeriod> Monday { get; }
        public List<SdTimePeriod> Tuesday { get; }
        public List<SdTimePeriod> Wednesday { get; }
        public List<SdTimePeriod> Thursday { get; }
        public List<SdTimePeriod> Friday { get; }
        public List<SdTimePeriod> Saturday { get; }
        public List<SdTimePeriod> Sunday { get; }
    }
}
