/*
 * Wraps each string of the library's Resources class in a public static property. Every getter
 * reads Resources afresh, so nothing is cached here.
 */
using Telvonex.OptimizerCommon.Properties;

namespace Telvonex.OptimizerCommon.UI.Wpf
{
    /// <summary>
    /// The library's strings for XAML ({x:Static wpf:ResourceStrings.Name}), read from its
    /// resources.
    /// </summary>
    public static class ResourceStrings
    {
        /// <summary>
        /// Each property forwards to the Resources member of the same name, so a new string needs a
        /// matching entry there.
        /// </summary>
        public static string SpeakerPlugin_HidePagingOptions => Resources.SpeakerPlugin_HidePagingOptions;
        public static string SpeakerPlugin_HidePlayAudioClipControls => Resources.SpeakerPlugin_HidePlayAudioClipControls;
        public static string SpeakerPlugin_HidePushToTalkControls => Resources.SpeakerPlugin_HidePushToTalkControls;
        public static string SpeakerPlugin_PlayAudioClipFile_Browse => Resources.SpeakerPlugin_PlayAudioClipFile_Browse;
        public static string SpeakerPlugin_PlayAudioClipFile_DefaultText => Resources.SpeakerPlugin_PlayAudioClipFile_DefaultText;
        public static string SpeakerPlugin_Priority => Resources.SpeakerPlugin_Priority;
        public static string SpeakerPlugin_ShowPagingOptions => Resources.SpeakerPlugin_ShowPagingOptions;
        public static string SpeakerPlugin_ShowPlayAudioClipControls => Resources.SpeakerPlugin_ShowPlayAudioClipControls;
        public static string SpeakerPlugin_ShowPushToTalkControls => Resources.SpeakerPlugin_ShowPushToTalkControls;
        public static string SpeakerPlugin_TalkText => Resources.SpeakerPlugin_TalkText;
    }
}
