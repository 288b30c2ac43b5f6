/*
 * Builds the JSON body for creating an audio session. The constructor fills every property and
 * Newtonsoft writes each under its JsonProperty name, while the three optional visual and text
 * fields drop out of the body when null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Telvonex.OptimizerCommon.Services.SpeakerManager.Pro.AampApiService.Json
{
    /// <summary>
    /// Body of "POST api/v{version}/audioSessions". A session of type "WS" receives its audio over
    /// a WebSocket; HoldTimeMs is how long the targets stay held after the last frame.
    /// </summary>
    public class CreateAudioSessionDto
    {
        /// <summary>
        /// Targets and Codec keep the references passed in, so changes the caller makes to them
        /// later still show up when the body is serialized.
        /// </summary>
        public CreateAudioSessionDto(string type, string priority, List<string> targets, CodecDto codec, int holdTimeMs,
            VisualProfileEnabledMode? visualProfileEnabled, long? visualProfileId, string customText)
        {
            Type = type;
            Priority = priority;
            Targets = targets;
            Codec = codec;
            HoldTimeMs = holdTimeMs;
            VisualProfileEnabled = visualProfileEnabled;
            VisualProfileId = visualProfileId;
            CustomText = customText;
        }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("priority")]
        public string Priority { get; set; }

        [JsonProperty("targets")]
        public List<string> Targets { get; set; }

        [JsonProperty("codec")]
        public CodecDto Codec { get; set; }

        /// <summary>
        /// Not nullable and without NullValueHandling, so holdTimeMs is always written, 0 included.
        /// </summary>
        [JsonProperty("holdTimeMs")]
        public int HoldTimeMs { get; set; }

        /// <summary>
        /// A null value omits the key entirely instead of writing null; e.g. a null VisualProfileId
        /// with set CustomText sends customText alone.
        /// </summary>
        [JsonProperty("visualProfileEnabled", NullValueHandling = NullValueHandling.Ignore)]
        public VisualProfileEnabledMode? VisualProfileEnabled { get; set; }

        [JsonProperty("visualProfileId", NullValueHandling = NullValueHandling.Ignore)]
        public long? VisualProfileId { get; set; }

        [JsonProperty("customText", NullValueHandling = NullValueHandling.Ignore)]
        public string CustomText { get; set; }
    }
}
