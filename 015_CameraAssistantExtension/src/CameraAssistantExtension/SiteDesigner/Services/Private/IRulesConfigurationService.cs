/*
 * Removes the rule with a given id from a rules folder.
 */
using VideoOS.ConfigurationAPI;

namespace CameraAssistantExtension.SiteDesigner.Services.Private
{
    internal interface IRulesConfigurationService
    {
        void RemoveRule(ConfigurationItem rulesFolder, string ruleId);
    }
}
