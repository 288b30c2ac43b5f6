/*
 * Kinds of store API requests, each with a readable Description attribute.
 */
using System.ComponentModel;

namespace CameraAssistantExtension.DeviceBrowser.AcapStore.Private
{
    internal enum ApiKind
    {
        [Description("Binary")]
        Binary,
        [Description("Release Notes")]
        RelNotes,
        [Description("Latest Releases Api")]
        LatestReleases
    }
}
