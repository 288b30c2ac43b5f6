/*
 * Describes how one source is selected, with priority, mute, gain and port settings, and embeds
 * the full AudioSource it points to.
 */
using Newtonsoft.Json;

namespace CameraAssistantExtension.AudioEdge.Admin.AudioSiteApi.JsonDeserialization
{
    public class AudioSourceSelection
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("niceName")]
        public string Name { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// prio has no null handling, so a JSON null cannot convert to int, while a missing key
        /// leaves 0.
        /// </summary>
        [JsonProperty("prio")]
        public int Prio { get; set; }

        /// <summary>
        /// A null mute is skipped, and Muted stays false.
        /// </summary>
        [JsonProperty("mute", NullValueHandling = NullValueHandling.Ignore)]
        public bool Muted { get; set; }

        [JsonProperty("enabled", NullValueHandling = NullValueHandling.Ignore)]
        public bool Enabled { get; set; }

        /// <summary>
        /// A null gainOffset is skipped, and GainOffset stays 0.0.
        /// </summary>
        [JsonProperty("gainOffset", NullValueHandling = NullValueHandling.Ignore)]
        public double GainOffset { get; set; }

        [JsonProperty("soundProfile")]
        public string SoundProfile { get; set; }

        [JsonProperty("port")]
        public int Port { get; set; }

        [JsonProperty("source")]
        public AudioSource Source { get; set; }
    }
}
