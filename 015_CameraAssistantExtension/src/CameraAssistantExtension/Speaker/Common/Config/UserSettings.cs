using System.Runtime.Serialization;

namespace CameraAssistantExtension.Speaker.Common.Config
{
    /// <summary>
    /// One VMS user's speaker manager settings: whether the introduction wizard opens on its own
    /// and whether the user has paged through all of it.
    /// </summary>
    [DataContract]
    internal class UserSettings
    {
        [DataMember]
        public bool ShowIntroduction { get; set; } = true;

        [DataMember]
        public bool ShownAllIntroPages { get; set; }
    }
}
