/*
 * Body of a site design export: project Id, Revision and Name, the device Items, and the Schedules
 * and Maps lists. ExportDate is kept as the raw string from JSON, without parsing into a date.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CameraAssistantExtension.SiteDesigner.Api
{
    public class SdSettings
    {
        [JsonConstructor]
        public SdSettings(string id, string revision, string name, SdItems items, List<SdSchedule> schedules, string exportDate, List<SdMap> maps)
        {
            Id = id;
            Revision = revision;
            Name = name;
            Items = items;
            Schedules = schedules;
            ExportDate = exportDate;
            Maps = maps;
        }

        public string Id { get; }
        public string Revision { get; }
        public string Name { get; }
        public SdItems Items { get; }
        public List<SdSchedule> Schedules { get; }
        public string ExportDate { get; }
        public List<SdMap> Maps { get; }
    }
}
