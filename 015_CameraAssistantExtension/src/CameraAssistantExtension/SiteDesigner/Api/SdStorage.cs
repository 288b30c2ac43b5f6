/*
 * Converts the JSON retentionTime, a whole number of days, into a TimeSpan. For example, 30
 * becomes 30.00:00:00.
 */
using System;
using Newtonsoft.Json;

namespace CameraAssistantExtension.SiteDesigner.Api
{
    public class SdStorage
    {
        [JsonConstructor]
        public SdStorage(int retentionTime)
        {
            RetentionTimeDays = TimeSpan.FromDays(retentionTime);
        }

        public TimeSpan RetentionTimeDays { get; }
    }
}
