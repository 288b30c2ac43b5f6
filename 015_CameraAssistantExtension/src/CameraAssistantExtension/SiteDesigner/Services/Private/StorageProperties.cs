/*
 * Supplies the key strings used to read storage items and fill the add-storage parameters;
 * MaxSizeInMb maps to "MaxSize" and IsSigning maps to "Signing".
 */
using System.ComponentModel;

namespace CameraAssistantExtension.SiteDesigner.Services.Private
{
    [Localizable(false)]
    internal class StorageProperties
    {
        public static string Name => "Name";
        public static string Description => "Description";
        public static string DiskPath => "DiskPath";
        public static string IsSigning => "Signing";
        public static string RetainMinutes => "RetainMinutes";
        public static string MaxSizeInMb => "MaxSize";

        public static string IsDefault => "IsDefault";
    }
}
