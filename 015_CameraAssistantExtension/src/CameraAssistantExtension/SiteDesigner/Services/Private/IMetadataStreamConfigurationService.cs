/*
 * Turns analytics and events on or off for a metadata stream item, with a separate method for each
 * direction.
 */
using VideoOS.ConfigurationAPI;

namespace CameraAssistantExtension.SiteDesigner.Services.Private
{
    internal interface IMetadataStreamConfigurationService
    {
        void EnableAnalytics(ConfigurationItem metadataStream);
        void DisableAnalytics(ConfigurationItem metadataStream);
        void EnableEvents(ConfigurationItem metadataStream);
        void DisableEvents(ConfigurationItem metadataStream);
    }
}
