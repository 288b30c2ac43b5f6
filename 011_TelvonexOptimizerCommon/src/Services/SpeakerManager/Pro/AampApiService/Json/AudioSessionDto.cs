/*
 * Receives an audio session from server JSON. Newtonsoft maps each property by its JsonProperty
 * name and leaves missing keys null, and Codec is filled through CodecDto's constructor.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Telvonex.OptimizerCommon.Services.SpeakerManager.Pro.AampApiService.Json
{
    /// <summary>
    /// An audio session as the server reports it.
    /// </summary>
    public class AudioSessionDto
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("priority")]
        public string Priority { get; set; }

        [JsonProperty("targets")]
        public List<string> Targets { get; set; }

        [JsonProperty("codec")]
        public CodecDto Codec { get; set; }
    }
}
