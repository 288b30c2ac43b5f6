/*
 * Enumerates two API versions: WhiteBlack (value 0) and AllowBlock (value 1).
 */
namespace CameraAssistantExtension.ListManagement.LicensePlate.Services
{
    internal enum ApiVersion
    {
        WhiteBlack,
        AllowBlock
    }
}
