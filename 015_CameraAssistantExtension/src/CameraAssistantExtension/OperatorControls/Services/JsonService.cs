/*
 * Converts a JSON request body into a numbered template plus a flat parameter list, and rebuilds
 * formatted JSON from them. BuildJsonTemplate walks the object depth-first, numbers every property
 * from 1 and writes that number in place of the property, so the template keeps only the
 * structure. GetFormattedJson later swaps each digit for the key and value text that
 * BuildJsonParam produces, and lets Json.NET reparse and indent the result. Because placeholders
 * are single digits, at most nine parameters fit.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Telvonex.Osc.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CameraAssistantExtension.OperatorControls.Services
{
    [Localizable(false)]
    internal class JsonService : IJsonService
    {
        public string GetFormattedJson(Feature feature)
        {
            var parameters = feature.Parameters.ToArray();

            // Each digit 1 to 9 indexes the parameter list, so "2" maps to parameters[1]. Matches
            // come from the template only, so digits inside substituted values are never replaced
            // again. Example: "{1,2:{3}}" with a = 5 (Integer), b key-only and c context yields
            // {"a": 5,"b":{"c": "<client-context>"}}.
            var templateWithValues = Regex.Replace(feature.JsonTemplate, "([1-9])", m =>
            {
                return BuildJsonParam(parameters[int.Parse(m.Value) - 1]);
            });

            return JsonConvert.SerializeObject(JsonConvert.DeserializeObject(templateWithValues), Formatting.Indented);
        }

        public List<Parameter> BuildJsonTemplate(string body, out string template)
        {
            var parameters = new List<Parameter>();
            // The cast requires the body's top level to be a JSON object.
            var jObject = (JObject) JsonConvert.DeserializeObject(body);
            GetParameters(jObject, ref parameters, out var templateitems);

            // This is checked after the full walk: more than nine parameters cannot be addressed
            // by single-digit placeholders.
            if (parameters.Count > 9)
                throw new JsonTemplateException("JSON is too complex");

            var templateItemsAsCommaSeparatedString = string.Join(",", templateitems);
            // Example: {"a":1,"b":{"c":"x"}} numbers a, b and c as 1, 2 and 3 and gives the
            // template "{1,2:{3}}".
            template = "{" + templateItemsAsCommaSeparatedString + "}";

            return parameters;
        }

        private string BuildJsonParam(Parameter parameter)
        {
            var result = "\"" + parameter.Key + "\"";

            switch (ParseParameterType(parameter.Type))
            {
                case ParameterType.Context:
                    // Context parameters always emit this placeholder text, whatever value was
                    // stored.
                    result += ": \"<client-context>\"";
                    break;
                case ParameterType.Fixed:
                    // Only Integer values are written bare; the Boolean and String formats both
                    // get quotes.
                    result += (parameter.JsonVariableFormat == JsonVariableFormat.Integer)
                        ? ": " + parameter.Value
                        : ": \"" + parameter.Value + "\"";
                    break;
                case ParameterType.KeyOnly:
                    break;
            }

            return result;
        }

        /// <summary>
        /// Matches the type string against the first named argument of the first attribute on each
        /// enum field, then falls back to parsing it as an enum member name. If neither matches,
        /// the enum's default value is returned.
        /// </summary>
        private ParameterType ParseParameterType(string value)
        {
            foreach (var field in typeof(ParameterType).GetFields())
            {
                var attributes = field.CustomAttributes;
                if (attributes != null &&
                    attributes.Count() > 0 &&
                    (string)attributes.First().NamedArguments.First().TypedValue.Value == value)
                {
                    return (ParameterType)ParameterType.Parse(typeof(ParameterType), field.Name);
                }
            }

            ParameterType.TryParse(value, out ParameterType result);
            return result;
        }

        private void GetParameters(JObject jobject, ref List<Parameter> parameters, out List<string> templateitems)
        {
            templateitems = new List<string>();

            if (jobject == null)
                return;

            foreach (var child in jobject)
            {
                var prop = GetParameter(child);

                // The parent is numbered before its children, so numbering follows depth-first
                // order across the whole document.
                prop.Name = $"{parameters.Count + 1}";
                parameters.Add(prop);

                var templateitem = prop.Name;

                if (child.Value.Type == JTokenType.Object)
                {
                    GetParameters(child.Value as JObject, ref parameters, out var childitems);
                    var childitemsAsCommaSeparatedString = string.Join(",", childitems);

                    templateitem += ":{" + childitemsAsCommaSeparatedString + "}";
                }
                else if (child.Value.Type == JTokenType.Array)
                {
                    // An empty array passes this check and becomes "[]".
                    if (!(child.Value as JArray).All(i => i is JObject))
                        throw new JsonTemplateException("JSON arrays with value types are not supported");

                    templateitem += ":[";

                    foreach (var c in (child.Value as JArray).Cast<JObject>())
                    {
                        GetParameters(c, ref parameters, out var childitems);
                        var childitemsAsCommaSeparatedString = string.Join(",", childitems);

                        // Array elements are separated by commas, giving "[{2},{3}]" for
                        // two elements.
                        if (!templateitem.EndsWith("["))
                            templateitem += ",";
                        templateitem += "{" + childitemsAsCommaSeparatedString + "}";
                    }

                    templateitem += "]";
                }

                templateitems.Add(templateitem);

            }
        }

        private Parameter GetParameter(KeyValuePair<string, JToken> child)
        {
            var parameter = new Parameter { Key = child.Key};

            if (child.Value.Type != JTokenType.Object && child.Value.Type != JTokenType.Array)
            {
                parameter.Value = $"{child.Value}";

                // Only the exact, case-sensitive key "context" becomes a context parameter.
                if (child.Key.Equals("context"))
                    parameter.Type = "context";
                else
                {
                    parameter.Type = "fixed";
                    // Any scalar that is neither an integer nor a boolean, including floats and
                    // nulls, is treated as a string.
                    parameter.JsonVariableFormat = child.Value.Type == JTokenType.Integer
                        ? JsonVariableFormat.Integer
                        : child.Value.Type == JTokenType.Boolean
                            ? JsonVariableFormat.Boolean
                            : JsonVariableFormat.String;
                }

            }
            else
            {
                //Allow JSON with key only
                parameter.Type = "keyOnly";
            }

            return parameter;
        }
    }
}
