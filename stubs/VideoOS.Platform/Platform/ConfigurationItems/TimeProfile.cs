// Stand-in for the VMS SDK (VideoOS.*): a time profile of the site file ("timeProfiles") with its single and
// recurring appointments, read by its configuration path "TimeProfile[<id>]". See the README.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace VideoOS.Platform.ConfigurationItems
{
    public class TimeProfile : IConfigurationChildItem
    {
        /// <summary>Throws PathNotFoundMIPException when the site has no such time profile.</summary>
        public TimeProfile(ServerId serverId, string path)
        {
            var json = (SiteFile.Current.Json["timeProfiles"] ?? new JArray())
                .FirstOrDefault(t => "TimeProfile[" + (string)t["id"] + "]" == path)
                ?? throw new PathNotFoundMIPException("No time profile " + path);
            Id = (string)json["id"];
            DisplayName = (string)json["name"];
            TimeProfileType = (string)json["type"] ?? "Calendar";
            TimeProfileAppointmentRootChildItems = (json["appointments"] ?? new JArray())
                .Select(a => new TimeProfileAppointmentRootChildItem((JObject)a)).ToList();
            TimeProfileAppointmentRecurChildItems = (json["recurringAppointments"] ?? new JArray())
                .Select(a => new TimeProfileAppointmentRecurChildItem((JObject)a)).ToList();
        }

        public string Id { get; }
        public string DisplayName { get; }
        /// <summary>"Calendar" for a profile of appointments.</summary>
        public string TimeProfileType { get; }
        public ICollection<TimeProfileAppointmentRootChildItem> TimeProfileAppointmentRootChildItems { get; }
        public ICollection<TimeProfileAppointmentRecurChildItem> TimeProfileAppointmentRecurChildItems { get; }
    }
}
