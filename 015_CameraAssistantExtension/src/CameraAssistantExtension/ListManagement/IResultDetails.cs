/*
 * Defines the detail text that a sync result can carry.
 */
namespace CameraAssistantExtension.ListManagement
{
    internal interface IResultDetails
    {
        string DetailsText { get; }
    }
}
