// Stand-in for the VMS SDK (VideoOS.*): a single appointment of a time profile (site file). See the README.
using System;
using Newtonsoft.Json.Linq;

namespace VideoOS.Platform.ConfigurationItems
{
    public class TimeProfileAppointmentRootChildItem : IConfigurationChildItem
    {
        internal TimeProfileAppointmentRootChildItem(JObject json)
        {
            DisplayName = (string)json["name"];
            StartDateTime = (DateTime)json["start"];
            EndDateTime = (DateTime)json["end"];
            AllDayEvent = (bool?)json["allDay"] ?? false;
        }

        public string DisplayName { get; }
        public DateTime StartDateTime { get; }
        public DateTime EndDateTime { get; }
        public bool AllDayEvent { get; }
    }
}
