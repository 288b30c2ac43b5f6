namespace CameraAssistantExtension.EventHelper
{
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// Names of the device events: a stateful topic comes as two device events whose names are the
    /// topic followed by a rising or a falling suffix; a stateless topic is one event named as the
    /// topic. Event lines carry the device event's name as their message.
    /// </summary>
    [Localizable(false)]
    internal static class EventHelperDefinitions
    {
        public static readonly string[] RisingStateSuffixes = { " Rising", " Activated" };

        public static readonly string[] FallingStateSuffixes = { " Falling", " Deactivated" };

        /// <summary>
        /// The topic of a device event's name: the name without its rising or falling suffix.
        /// </summary>
        public static string TopicOf(string eventName)
        {
            var suffix = RisingStateSuffixes.Concat(FallingStateSuffixes).FirstOrDefault(s => eventName.EndsWith(s));
            return suffix == null ? eventName : eventName.Substring(0, eventName.Length - suffix.Length);
        }

        public static bool IsFalling(string eventName) => FallingStateSuffixes.Any(s => eventName.EndsWith(s));
    }
}
