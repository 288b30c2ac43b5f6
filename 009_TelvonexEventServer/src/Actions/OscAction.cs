/*
 * Runs one feature of a device's OSC API by name. It fetches the device's feature tree in one
 * locale, searches it depth first for the configured feature name, and sends the match back
 * through the same driver. A missing feature is logged and yields false.
 */
namespace Telvonex.EventServer.Actions
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Telvonex.Osc.Api;
    using Telvonex.Osc.Data;
    using Telvonex.OptimizerCommon.Actions;
    using VideoOS.Platform;

    using Log = Telvonex.LoggerRegistryConfig.Log;

    internal class OscAction : DriverCommandBaseAction
    {
        /// <summary>
        /// Locale sent with every feature request, so the tree comes back in this language.
        /// </summary>
        private static string defaultLocale = "en-us";

        private OscParameter parameter;
        private ApiService apiService = new ApiService();
        
        public OscAction(FQID actionItem, IParameter parameter) : base(actionItem)
        {
            // A parameter of another type becomes null here and is rejected when the action runs.
            this.parameter = parameter as OscParameter;
        }

        public override async Task<bool> ExecuteAsync()
        {
            // Thrown outside the try, so a missing parameter always reaches the caller.
            if (this.parameter == null)
            {
                throw new Exception("Parameter not set");
            }

            try
            {
                string featureName = this.parameter.FeatureName;
                var driver = this.CreateOscDeviceDriver(ActionItemFqid);
                // The same wrapped driver is used for the lookup and the execution.
                FeatureGroup rootFeatureGroup = await this.apiService.RequestFeaturesAsync(driver, defaultLocale, false, false);
                Feature feature = this.GetFeature(rootFeatureGroup, featureName);
                if (feature == null)
                {
                    Log.Error("Feature \"" + featureName + "\" is not available on " + this.GetDeviceName());
                    return false;
                }

                await this.apiService.ExecuteFeatureAsync(driver, feature);
                return true;
            }
            catch (Exception e)
            {
                // Only expected driver failures become false; anything else, including failures
                // during the tree search, propagates.
                if (!IsExpectedDriverCommandException(e))
                {
                    throw;
                }

                return false;
            }
        }

        /// <summary>
        /// Depth-first search: a group's own features are checked before its subgroups, and the
        /// first match in that order wins.
        /// </summary>
        private Feature GetFeature(FeatureGroup featureGroup, string featureName)
        {
            // Name comparison is exact and case sensitive; null feature or subgroup lists are
            // skipped.
            Feature feature = featureGroup.Features?.FirstOrDefault((Feature f) => f.Name.Equals(featureName));
            if (feature != null)
            {
                return feature;
            }

            if (featureGroup.FeatureGroups != null)
            {
                foreach (FeatureGroup subFeatureGroup in featureGroup.FeatureGroups)
                {
                    Feature subFeature = this.GetFeature(subFeatureGroup, featureName);
                    if (subFeature != null)
                    {
                        return subFeature;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Wraps the base device driver so requests go through the OSC driver.
        /// </summary>
        private IDeviceDriver CreateOscDeviceDriver(FQID fqid)
        {
            return new OscDeviceDriver(this.GetDeviceDriver(fqid));
        }
    }
}
