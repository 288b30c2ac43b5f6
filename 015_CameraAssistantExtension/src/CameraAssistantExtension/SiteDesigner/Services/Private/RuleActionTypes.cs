/*
 * Lists the two rule action kinds: start and stop.
 */
namespace CameraAssistantExtension.SiteDesigner.Services.Private
{
    internal enum RuleActionTypes
    {
        Start,
        Stop
    }
}
