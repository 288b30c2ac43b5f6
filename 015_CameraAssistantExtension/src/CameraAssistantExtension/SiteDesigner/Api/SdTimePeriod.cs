/*
 * Parses start and end times given as hours:minutes text into TimeSpans.
 */
using System;
using Newtonsoft.Json;

namespace CameraAssistantExtension.SiteDesigner.Api
{
    public class SdTimePeriod
    {
        [JsonConstructor]
        public SdTimePeriod(string start, string end)
        {
            string[] startElements = start.Split(':');
            string[] endElements = end.Split(':');

            // For example, "08:30" splits into "08" and "30" and gives 08:30:00. Seconds are
            // always zero and any third part is ignored. Text without a colon, or with non-numeric
            // parts, throws during construction.
            Start = new TimeSpan(int.Parse(startElements[0]), int.Parse(startElements[1]), 0);
            End= new TimeSpan(int.Parse(endElements[0]), int.Parse(endElements[1]), 0);
        }

        public TimeSpan Start { get; }
        public TimeSpan End { get; }
    }
}
