/*
 * Builds the JSON body for the one-shot play request. The constructor sets all seven properties,
 * and Newtonsoft writes audioFiles, targets, priority and repetitions every time, while customText
 * and the two visual profile fields are left out when null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Telvonex.OptimizerCommon.Services.SpeakerManager.Pro.AampApiService.Json
{
    /// <summary>
    /// Body of "POST api/v{version}/audioSessions/oneshotPlayAudioFiles": plays the files
    /// Repetitions times on the targets.
    /// </summary>
    public class OneShotPlayAudioFilesDto
    {
        public OneShotPlayAudioFilesDto(List<string> audioFiles, List<string> targets, string priority, int repetitions,
            string customText, VisualProfileEnabledMode? visualProfileEnabled, long? visualProfileId)
        {
            // AudioFiles and Targets keep the caller's list references rather than copies.
            AudioFiles = audioFiles;
            Targets = targets;
            Priority = priority;
            Repetitions = repetitions;
            CustomText = customText;
            VisualProfileEnabled = visualProfileEnabled;
            VisualProfileId = visualProfileId;
        }

        [JsonProperty("audioFiles")]
        public List<string> AudioFiles { get; set; }

        [JsonProperty("targets")]
        public List<string> Targets { get; set; }

        [JsonProperty("priority")]
        public string Priority { get; set; }

        /// <summary>
        /// An int without null handling, so the count is always sent, 0 included.
        /// </summary>
        [JsonProperty("repetitions")]
        public int Repetitions { get; set; }

        [JsonProperty("customText", NullValueHandling = NullValueHandling.Ignore)]
        public string CustomText { get; set; }

        [JsonProperty("visualProfileEnabled", NullValueHandling = NullValueHandling.Ignore)]
        public VisualProfileEnabledMode? VisualProfileEnabled { get; set; }

        [JsonProperty("visualProfileId", NullValueHandling = NullValueHandling.Ignore)]
        public long? VisualProfileId { get; set; }
    }
}
