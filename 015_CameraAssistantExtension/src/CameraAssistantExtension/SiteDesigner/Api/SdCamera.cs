/*
 * Camera entry of a site design: the shared SdItem fields plus a Recording block, all set once by
 * the JSON constructor. SdDoorStation derives from it, and SdMultiChannelCamera exposes lists of
 * it.
 */
using Newtonsoft.Json;
namespace CameraAssistantExtension.SiteDesigner.Api
{
    public class SdCamera : SdItem
    {
        [JsonConstructor]
        public SdCamera(
            string id, 
            string revision, 
            string description, 
            string name, 
            int quantity, 
            string modelName, 
            string productVariantName, 
            string modelShortName, 
            int piaId,
            SdRecording recording) : base(id, revision, description, name, quantity, modelName, productVariantName, modelShortName, piaId)
        {
            // Recording is stored as given, so callers check it for null and use
            // SdRecording.HasVideoStreamSettings before reading stream modes.
            Recording = recording;
        }

        public SdRecording Recording { get; }
    }
}
