/*
 * Defines two enumerations: the request commands and the status values of a plate list.
 */
namespace CameraAssistantExtension.ListManagement.LicensePlate.Services
{
    internal enum AlpvRequestCommand
    {
        New,
        Upload,
        Save
    }

    internal enum ApiStatus
    {
        Unsupported,
        ListEmpty,
        HasPlates
    }
}
