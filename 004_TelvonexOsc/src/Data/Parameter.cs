using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Telvonex.Osc.Data
{
    /// <summary>
    /// Feature parameter that needs to be set when executing the feature.
    /// </summary>
    public class Parameter
    {
        /// <summary>
        /// Parameterless constructor used when the parameter is built from JSON; Type stays null
        /// until set.
        /// </summary>
        public Parameter() { }

        /// <summary>
        /// Stores the enum's description text rather than the enum name, so Type holds the same
        /// string the device sends.
        /// </summary>
        public Parameter(ParameterType type)
        {
            Type = EnumHelper.GetDescription(type);
        }

        /// <summary>
        /// The name/ID that can be referenced in the requesttype.
        /// </summary>
        [JsonIgnore]
        public string Name { get; set; }

        /// <summary>
        /// The parameter metadata that the device-side expects. Not always a valid property.
        /// </summary>
        [JsonProperty("key", NullValueHandling = NullValueHandling.Ignore)]
        public string Key { get; set; }

        /// <summary>
        /// The type of the parameter,  
        /// restricting what the <see cref="Telvonex.Osc.Data.ParameterType.String"/> and <see cref="Telvonex.Osc.Data.ParameterType.Range"/> can be.
        /// Determes which forms of additional metadata to look for, e.g.
        /// <para>For <see cref="Telvonex.Osc.Data.ParameterType.MultiOptions"/>, look for <see cref="Telvonex.Osc.Data.Parameter.MultiOptionValues"/>.
        /// </para> 
        /// <para>For <see cref="Telvonex.Osc.Data.ParameterType.Range"/>, look for <see cref="Telvonex.Osc.Data.Parameter.Min" />,
        /// <see cref="Telvonex.Osc.Data.Parameter.Max" />, and optionally <see cref="Telvonex.Osc.Data.Parameter.Step" />.
        /// </para> 
        /// <para>For <see cref="Telvonex.Osc.Data.ParameterType.ToggleState"/>, look for <see cref="Telvonex.Osc.Data.Parameter.CurrentState"/>.
        /// </para> 
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// If this parameter is <see cref="Telvonex.Osc.Data.ParameterType.Fixed"/>, contains the hard-coded value for this parameter.
        /// </summary>
        [JsonProperty("value", NullValueHandling = NullValueHandling.Ignore)]
        public string Value { get; set; }

        /// <summary>
        /// For <see cref="Telvonex.Osc.Data.ParameterType.MultiOptions"/>, contains the options available for the user to choose from.
        /// </summary>
        [JsonProperty("values", NullValueHandling = NullValueHandling.Ignore)]
        public List<MultiOptionValue> MultiOptionValues { get; set; }

        /// <summary>
        /// The human-presentable name of the <see cref="Telvonex.Osc.Data.Parameter"/>. Optional.
        /// </summary>
        [JsonProperty("niceName", NullValueHandling = NullValueHandling.Ignore)]
        public string NiceName { get; set; }

        /// <summary>
        /// The default value for the parameter. Used for all parameter types except ToggleState.
        /// </summary>
        [JsonProperty("defaultValue", NullValueHandling = NullValueHandling.Ignore)]
        public string DefaultValue { get; set; }

        /// <summary>
        /// For <see cref="Telvonex.Osc.Data.ParameterType.ToggleState"/>, contains the information on how to poll the current value and the possible states.
        /// </summary>
        [JsonProperty("currentState", NullValueHandling = NullValueHandling.Ignore)]
        public CurrentStateInfo CurrentState { get; set; }

        /// <summary>
        /// For <see cref="Telvonex.Osc.Data.ParameterType.Range"/>, contains the minimum allowed value,
        /// </summary>
        [JsonProperty("min", NullValueHandling = NullValueHandling.Ignore)]
        public string Min { get; set; }

        /// <summary>
        /// For <see cref="Telvonex.Osc.Data.ParameterType.Range"/>, contains the maximum allowed value,
        /// </summary>
        [JsonProperty("max", NullValueHandling = NullValueHandling.Ignore)]
        public string Max { get; set; }

        /// <summary>
        /// For <see cref="Telvonex.Osc.Data.ParameterType.Range"/>, contains the step between allowed values,
        /// </summary>
        [JsonProperty("step", NullValueHandling = NullValueHandling.Ignore)]
        public string Step { get; set; }

        /// <summary>
        /// Specifies the json format that must be adhered to, when this parameter is inserted in the <see cref="Feature.JsonTemplate"/>
        /// </summary>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        [JsonProperty("jsonVariableFormat", NullValueHandling = NullValueHandling.Ignore)]
        public JsonVariableFormat? JsonVariableFormat { get; set; }
    }

    /// <summary>
    /// Parameters travel as one JSON object keyed by parameter name, not as an array, and this
    /// converter maps between the two shapes.
    /// </summary>
    internal class ParametersConverter : JsonConverter<List<Telvonex.Osc.Data.Parameter>>
    {
        public override void WriteJson(JsonWriter writer, List<Telvonex.Osc.Data.Parameter> value, JsonSerializer serializer)
        {
            // Name is ignored by the default serializer, so here it becomes the property name that
            // wraps each parameter object.
            writer.WriteStartObject();
            foreach (Telvonex.Osc.Data.Parameter param in value)
            {
                // A null or duplicate Name gives an invalid or ambiguous JSON object, so every
                // parameter needs a unique Name before writing.
                writer.WritePropertyName(param.Name);
                serializer.Serialize(writer, param);
            }
            writer.WriteEndObject();
        }

        public override List<Telvonex.Osc.Data.Parameter> ReadJson(
          JsonReader reader,
          Type objectType,
          List<Telvonex.Osc.Data.Parameter> existingValue,
          bool hasExistingValue,
          JsonSerializer serializer)
        {
            List<Telvonex.Osc.Data.Parameter> list = new List<Telvonex.Osc.Data.Parameter>();
            string key = string.Empty;
            // Reading starts on the outer StartObject; each inner StartObject is one parameter,
            // and it takes the name of the key seen just before it.
            while (reader.Read())
            {
                switch (reader.TokenType)
                {
                    case JsonToken.StartObject:
                        // Deserialize reads the whole nested object, so the loop goes on after
                        // that parameter's EndObject.
                        Telvonex.Osc.Data.Parameter parameter = serializer.Deserialize<Telvonex.Osc.Data.Parameter>(reader);
                        parameter.Name = key;
                        list.Add(parameter);
                        continue;
                    case JsonToken.PropertyName:
                        key = reader.Value.ToString();
                        continue;
                    // The first other token, usually the outer EndObject, ends the list. An empty
                    // object gives an empty list.
                    default:
                        return list;
                }
            }
            return list;
        }
    }
}
