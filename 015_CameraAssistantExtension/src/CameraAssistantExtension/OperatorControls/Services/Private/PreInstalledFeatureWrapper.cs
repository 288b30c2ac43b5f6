/*
 * Wraps a built-in FeatureGroup. The name comes from the group, the display name gets a localized
 * pre-installed suffix, and the description lists one item per feature in the group. Id is the
 * base hash of the group name.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using CameraAssistantExtension.Properties;
using Telvonex.Osc.Data;

namespace CameraAssistantExtension.OperatorControls.Services.Private
{
    internal class PreinstalledFeatureWrapper : FeatureWrapper
    {
        public PreinstalledFeatureWrapper(FeatureGroup featureGroup)
        {
            FeatureGroup = featureGroup;
        }

        public FeatureGroup FeatureGroup { get; }

        public override string Name => FeatureGroup.Name;

        public override string DisplayName => FeatureGroup.NiceName + " (" + Resources.OscFeaturePreinstalled + ")";

        public override List<FeatureDescriptionItem> Description => 
            FeatureGroup.Features.Select(f => new FeatureDescriptionItem(f.Info, f.NiceName)).ToList();

        /// <summary>
        /// Only FeatureStatus.Enabled maps to Enabled; every other group status becomes Disabled.
        /// </summary>
        public override OscFeatureStatus Status => FeatureGroup.Status == FeatureStatus.Enabled
            ? OscFeatureStatus.Enabled
            : OscFeatureStatus.Disabled;

        public override Image Icon => Resources.Feature_32x32;
    }
}
