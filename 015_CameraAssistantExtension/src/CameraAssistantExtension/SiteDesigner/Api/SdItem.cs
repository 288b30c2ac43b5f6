/*
 * Base record for each device entry in a site design export, holding identity, revision, naming,
 * quantity, model and PiaId fields set once by the JSON constructor. Camera, speaker, door station
 * and multi-channel types extend it, and SdItems flattens all of them into one Devices sequence.
 */
namespace CameraAssistantExtension.SiteDesigner.Api
{
    using Newtonsoft.Json;

    public class SdItem
    {
        [JsonConstructor]
        public SdItem(string id, string revision, string description, string name, int quantity, string modelName, string productVariantName, string modelShortName, int piaId)
        {
            this.Id = id;
            this.Revision = revision;
            this.Description = description;
            this.Name = name;
            this.Quantity = quantity;
            this.ModelName = modelName;
            this.ProductVariantName = productVariantName;
            // The constructor parameter modelShortName is stored as ShortName, so the property
            // name differs from the serialized key.
            this.ShortName = modelShortName;
            this.PiaId = piaId;
        }

        public string Id { get; }
        public string Revision { get; }
        public string Description { get; }
        public string Name { get; }
        public int Quantity { get; }
        public string ModelName { get; }
        public string ProductVariantName { get; }
        public string ShortName { get; }
        public int PiaId { get; }
    }
}
