using System.Linq;
using Newtonsoft.Json.Linq;

namespace GarlaLio.Structurals
{
    public partial class FeatureService
    {
        /// <summary>
        /// The feature's parameter at the zero-based index. The parameters are a JSON object keyed by
        /// name, so the key becomes the parameter's Name.
        /// </summary>
        public Parameter GetParameter(Feature feature, int index)
        {
            var property = ((JObject)feature.Parameters).Properties().ElementAt(index);
            var parameter = property.Value.ToObject<Parameter>();
            parameter.Name = property.Name;
            return parameter;
        }
    }
}
