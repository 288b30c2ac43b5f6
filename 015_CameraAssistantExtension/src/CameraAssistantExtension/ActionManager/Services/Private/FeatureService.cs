/*
 * Asks a device, through a driver built for it, for its installed features and flattens the
 * returned tree of groups into one list. Only enabled features are requested, in a fixed locale. A
 * request failure with any error code other than invalid locale gives an empty list, while an
 * invalid-locale error reaches the caller.
 */
using Telvonex.Osc.Api;
using Telvonex.Osc.Data;

using CameraAssistantExtension.OperatorControls.Services;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using VideoOS.Platform;

namespace CameraAssistantExtension.ActionManager.Services.Private
{
    internal class FeatureService : IFeatureService
    {
        private static string defaultLocale = "en-us";
        private readonly IApiService apiService = new ApiService();

        public async Task<List<Feature>> GetInstalledFeaturesAsync(FQID fqid)
        {
            var driver = new OscDeviceDriver(new Telvonex.OptimizerCommon.DriverCommands.DriverCommandSender(fqid));
            bool includeDisabledFeatures = false;

            try
            {
                var featureGroup = await apiService.RequestFeaturesAsync(driver, defaultLocale, includeDisabledFeatures);
                return GetFeaturesFromGroup(featureGroup);
            }
            catch (RequestFeaturesException rfex) when (rfex.ErrorCode != ErrorCode.InvalidLocale)
            {
                // Devices whose request fails this way count as having no features, so in a
                // multi-device intersection they leave nothing in common.
                return new List<Feature>();
            }
        }

        /// <summary>
        /// Depth first: a group's own features come before those of its subgroups, in order. A null
        /// group gives an empty list.
        /// </summary>
        private List<Feature> GetFeaturesFromGroup(FeatureGroup featureGroup)
        {
            var features = new List<Feature>();

            var featuresFromGroup = featureGroup?.Features;
            var groups = featureGroup?.FeatureGroups;

            if (featuresFromGroup != null && featuresFromGroup.Any())
            {
                features.AddRange(featuresFromGroup);
            }

            if (groups != null && groups.Any())
            {
                foreach (var group in groups)
                {
                    features.AddRange(GetFeaturesFromGroup(group));
                }
            }

            return features;
        }
    }
}
