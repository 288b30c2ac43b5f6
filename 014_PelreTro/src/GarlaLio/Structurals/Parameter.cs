/*
 * Describes one request parameter that fills a template slot. All values are kept as strings.
 * BuildParam in FeatureService inserts Value verbatim and uses Type and JsonVariableFormat to
 * choose the form and quoting. Name has no JsonProperty attribute, so Json.NET maps it by its
 * property name.
 */
using Newtonsoft.Json;

namespace GarlaLio.Structurals
{

    public class Parameter
    {
        public string Name { get; set; }

        /// <summary>
        /// The identifier required to access the parameter on a REST API device.
        /// </summary>
        [JsonProperty("key")]
        public string Key { get; set; }

        /// <summary>
        /// FeatureService handles "context", "fixed" and "keyOnly"; any other value throws when the
        /// request is built.
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }

        [JsonProperty("niceName")]
        public string NiceName { get; set; }

        [JsonProperty("defaultValue")]
        public string DefaultValue { get; set; }

        [JsonProperty("min")]
        public string Min { get; set; }

        [JsonProperty("max")]
        public string Max { get; set; }

        [JsonProperty("step")]
        public string Step { get; set; }

        /// <summary>
        /// Decides quoting for fixed parameters: integer, fraction, exponent, boolean and null are
        /// left unquoted, and anything else is quoted.
        /// </summary>
        [JsonProperty("jsonVariableFormat")]
        public string JsonVariableFormat { get; set; }
    }
}
