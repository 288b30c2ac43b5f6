/*
 * Wraps a single user-defined Feature for display. It always reports the feature as enabled and
 * shows the custom-feature icon, and its description is one item built from the feature's info
 * text.
 */
using System.Collections.Generic;
using System.Drawing;
using CameraAssistantExtension.Properties;
using Telvonex.OptimizerCommon.Util;
using Telvonex.Osc.Data;
using Newtonsoft.Json;

namespace CameraAssistantExtension.OperatorControls.Services.Private
{
    internal class PostinstalledFeatureWrapper : FeatureWrapper
    {
        public PostinstalledFeatureWrapper(Feature feature)
        {
            Feature = feature;
        }

        public Feature Feature { get; }

        public override string Name => Feature.Name;

        public override string DisplayName => Feature.NiceName;

        public override List<FeatureDescriptionItem> Description => new List<FeatureDescriptionItem>
        {
            new FeatureDescriptionItem(Feature.Info, "")
        };

        public override OscFeatureStatus Status => OscFeatureStatus.Enabled;

        public override Image Icon => Resources.Feature_Custom_Locked_32x32;

        public override int Id
        {
            get
            {
                // Id hashes the feature's content, not just its name, so editing the URL, info or
                // request type yields a different Id and the edited feature no longer equals the
                // old one. For JSON-RPC requests the template and the serialized parameters are
                // included too.
                var hashstring = Name + DisplayName + Feature.Info + Feature.RequestURL + Feature.RequestType.ToString();

                if (Feature.RequestType == RequestType.JSONRPC)
                    hashstring += Feature.JsonTemplate + JsonConvert.SerializeObject(Feature.Parameters);

                return HashUtil.GetHashedInt(hashstring);
            }
        }
    }
}
