/*
 * Door station entry that adds nothing to SdCamera. Its constructor forwards every JSON field
 * unchanged, and the separate type lets SdItems keep door stations in their own list.
 */
using Newtonsoft.Json;

namespace CameraAssistantExtension.SiteDesigner.Api
{
    public class SdDoorStation : SdCamera
    {
        [JsonConstructor]
        public SdDoorStation(
            string id,
            string revision,
            string description,
            string name,
            int quantity,
            string modelName,
            string productVariantName,
            string modelShortName,
            int piaId,
            SdRecording recording) : base(id, revision, description, name, quantity, modelName, productVariantName, modelShortName, piaId, recording)
        {
        }
    }
}
