/*
 * Builds the JSON request text for a device feature from its template. GetJsonRequestData scans
 * JsonTemplate and treats each digit 1 to 9 as a 1-based parameter index. GetParameter fetches the
 * parameter at that index minus one, and BuildParam renders it as a "key": value member that
 * replaces the digit.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.UI;

namespace GarlaLio.Structurals
{
    [Localizable(false)]
    public partial class FeatureService : IFeatureService
    {
        private Feature feature;

        public FeatureService(Feature feature, Theme theme)
        {
            this.feature = feature;
        }

        public FeatureService(Feature feature)
        {
            this.feature = feature;
        }

        public string GetJsonRequestData(Feature feature)
        {
            // Every digit 1 to 9 anywhere in the template is replaced, including digits inside
            // literal text; 0 is never matched. Example: template { 1 } whose first parameter has
            // type context and key "context" becomes { "context": "TelvonexXProtectPlugins" }.
            return Regex.Replace(feature.JsonTemplate, "([1-9])", m => BuildParam(GetParameter(feature, int.Parse(m.Value) - 1)));
        }

        private string BuildParam(Parameter parameter)
        {
            // The key is always quoted; the type decides what, if anything, follows it.
            string param = $"\"{parameter.Key}\"";

            if (parameter.Type == "context")
            {
                // Context parameters ignore their own value and always get this fixed string.
                param += ": \"TelvonexXProtectPlugins\"";
            }
            else if (parameter.Type == "fixed")
            {
                switch (parameter.JsonVariableFormat)
                {
                    case "integer":
                    case "fraction":
                    case "exponent":
                    case "boolean":
                    case "null":
                        // These formats are written unquoted, so Value text goes in as a JSON
                        // literal; Value "42" gives "key": 42.
                        param += $": {parameter.Value}";
                        break;
                    case "string":
                    default:
                        // String and any unrecognised format are quoted, so a missing format
                        // yields a JSON string.
                        param += $": \"{parameter.Value}\"";
                        break;
                }
            }
            else if (parameter.Type == "keyOnly")
            {
                //Do nothing
            }
            else
            {
                // An unknown type throws out of the Replace callback and aborts building the whole
                // request; keyOnly leaves just the quoted key.
                throw new NotImplementedException($"Parameter type: \"{parameter.Type}\" is not supported.");
            }

            return param;
        }
    }
}
