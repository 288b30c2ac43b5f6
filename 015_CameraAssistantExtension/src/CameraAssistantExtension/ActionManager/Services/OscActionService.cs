/*
 * Collects the features a device reports as one flat list. It wraps the device identifier in a
 * driver, requests the feature tree in the fixed default locale with disabled features left out,
 * and flattens nested groups depth first. Request errors other than a failed connection yield an
 * empty list.
 */
using Telvonex.Osc.Api;
using Telvonex.Osc.Data;
using CameraAssistantExtension.OperatorControls.Services;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using VideoOS.Platform;

namespace CameraAssistantExtension.ActionManager.Services
{
    internal interface IOscActionService
    {
        Task<List<Feature>> GetInstalledFeaturesAsync(FQID deviceFqid);
    }

    internal class OscActionService : IOscActionService
    {
        [Localizable(false)]
        private static string defaultLocale = "en-us";
        private IApiService apiService = new ApiService();

        public async Task<List<Feature>> GetInstalledFeaturesAsync(FQID fqid)
        {
            OscDeviceDriver driver = new OscDeviceDriver(new Telvonex.OptimizerCommon.DriverCommands.DriverCommandSender(fqid));

            var includeDisabledFeatures = false;

            try
            {
                // The group may be null; GetFeaturesFromGroup then returns an empty list.
                FeatureGroup featureGroup = await apiService.RequestFeaturesAsync(driver, defaultLocale, includeDisabledFeatures);
                return GetFeaturesFromGroup(featureGroup);
            }
            catch (RequestFeaturesException rfex) when (rfex.ErrorCode != RequestErrorCodes.CONNECTION_FAILED)
            {
            }

            // Reached only when a RequestFeaturesException with a code other than
            // CONNECTION_FAILED was caught; CONNECTION_FAILED and every other exception type
            // propagate to the caller.
            return new List<Feature>();
        }

        /// <summary>
        /// Recursive flatten: a group's own features come first, then each child group's features
        /// in order, e.g. features A, B plus a child holding C give [A, B, C]. Null groups or lists
        /// add nothing, so the result is never null.
        /// </summary>
        private List<Feature> GetFeaturesFromGroup(FeatureGroup featureGroup)
        {
            List<Feature> features = new List<Feature>();
            List<Feature> immediateFeatures = featureGroup?.Features;
            List<FeatureGroup> childFeatureGroups = featureGroup?.FeatureGroups;

            if (immediateFeatures != null && immediateFeatures.Any())
            {
                features.AddRange(immediateFeatures);
            }

            if (childFeatureGroups != null && childFeatureGroups.Any())
            {
                foreach (FeatureGroup child in childFeatureGroups)
                {
                    features.AddRange(GetFeaturesFromGroup(child));
                }
            }
            return features;
        }
    }
}
