/*
 * Describes a stream's audio format with the same four JSON fields in requests and replies.
 * Callers build it through the single constructor, and Newtonsoft, finding no parameterless one,
 * deserializes through it too by matching parameter names to JSON keys.
 */
using Newtonsoft.Json;

namespace Telvonex.OptimizerCommon.Services.SpeakerManager.Pro.AampApiService.Json
{
    /// <summary>
    /// The audio format of a streamed session, e.g. "PCM", "S16", "MONO", 8000.
    /// </summary>
    public class CodecDto
    {
        public CodecDto(string type, string sampleFormat, string channelLayout, int sampleRate)
        {
            Type = type;
            SampleFormat = sampleFormat;
            ChannelLayout = channelLayout;
            SampleRate = sampleRate;
        }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("sampleFormat")]
        public string SampleFormat { get; set; }

        [JsonProperty("channelLayout")]
        public string ChannelLayout { get; set; }

        [JsonProperty("sampleRate")]
        public int SampleRate { get; set; }
    }
}
