/*
 * Multi-channel unit, used by SdItems for both encoders and main units. It holds the sensor units
 * and analog cameras attached to it and exposes both as one sequence through Cameras.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;

namespace CameraAssistantExtension.SiteDesigner.Api
{
    public class SdMultiChannelCamera : SdItem
    {
        public SdMultiChannelCamera(
            string id,
            string revision,
            string description,
            string name,
            int quantity,
            string modelName,
            string productVariantName,
            string modelShortName,
            int piaId,
            List<SdCamera> sensorUnits,
            List<SdCamera> analogCameras) : base(id, revision, description, name, quantity, modelName, productVariantName, modelShortName, piaId)
        {
            this.sensorUnits = sensorUnits;
            this.analogCameras = analogCameras;
        }

        private readonly List<SdCamera> sensorUnits;
        private readonly List<SdCamera> analogCameras;

        /// <summary>
        /// Sensor units come before analog cameras, and a null list counts as empty. For example, a
        /// unit with two sensor units and no analog list yields two cameras.
        /// </summary>
        public IEnumerable<SdCamera> Cameras => (sensorUnits ?? new List<SdCamera>()).Concat(analogCameras ?? new List<SdCamera>());
    }
}
