/*
 * Wraps an audio-visual profile, or no profile at all, as a selectable list entry. The entry's
 * stored value is the profile's Id. Its label is the profile name, or the fallback text given when
 * there is no profile. IsMatch compares that Id with a stored value.
 */
using Telvonex.OptimizerCommon.Services.SpeakerManager;

namespace CameraAssistantExtension.ActionManager.UI.Parameters.AudioClips
{
    internal class VisualProfilesParameterListItem : ParameterListItem
    {
        private readonly string defaultDisplayName;

        public VisualProfilesParameterListItem(
            AudioVisualProfile visualProfile)
            : base(visualProfile)
        {
        }

        /// <summary>
        /// Builds a "no profile" entry: ParameterValue is null, the label is the given fallback
        /// text, and only a null value matches it.
        /// </summary>
        public VisualProfilesParameterListItem(string defaultDisplayName)
            : base(null)
        {
            this.defaultDisplayName = defaultDisplayName;
        }

        public override string DisplayName => (this.ParameterObject as AudioVisualProfile)?.Name ?? this.defaultDisplayName;

        public override object ParameterValue => (this.ParameterObject as AudioVisualProfile)?.Id;

        public override bool IsMatch(object visualProfileId)
        {
            var actualVisualProfileId = (this.ParameterObject as AudioVisualProfile)?.Id;

            if (!actualVisualProfileId.HasValue)
            {
                return visualProfileId == null;
            }

            // Only a boxed int with the same number matches, so Id 7 matches 7 but not 7L or "7".
            return visualProfileId is int actualIntVisualProfileId && actualIntVisualProfileId == actualVisualProfileId.Value;
        }
    }
}
