/*
 * Speaker entry with no fields beyond SdItem. Its constructor passes the nine JSON values straight
 * to the base, and the distinct type lets SdItems keep speakers in a list of their own.
 */
using Newtonsoft.Json;

namespace CameraAssistantExtension.SiteDesigner.Api
{
    public class SdSpeaker : SdItem
    {
        [JsonConstructor]
        public SdSpeaker(
            string id,
            string revision,
            string description,
            string name,
            int quantity,
            string modelName,
            string productVariantName,
            string modelShortName,
            int piaId) : base(id, revision, description, name, quantity, modelName, productVariantName, modelShortName, piaId)
        {
        }
    }
}
