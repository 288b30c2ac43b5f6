/*
 * Wraps an audio clip for the clip list, showing the clip's name and using that name as the stored
 * value, so a saved clip name is matched by exact string equality.
 */
using Telvonex.OptimizerCommon.Services.SpeakerManager;

namespace CameraAssistantExtension.ActionManager.UI.Parameters.AudioClips
{
    internal class AudioClipsParameterListItem : ParameterListItem
    {
        public AudioClipsParameterListItem(IAudioTargetClip parameterValue)
            : base(parameterValue)
        {
        }

        public override string DisplayName => ((IAudioTargetClip)ParameterObject).Name;

        public override object ParameterValue => ((IAudioTargetClip)ParameterObject).Name;

        public override bool IsMatch(object clipName)
        {
            return clipName is string s && ParameterValue.Equals(s);
        }

    }
}
