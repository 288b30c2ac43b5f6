/*
 * Serializable license plate reading holding plate text and country code; the constructor
 * parameter names match the properties, which lets Json.NET bind them when deserializing.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    [DataContract]
    [Localizable(false)]
    public class LicensePlateInfo
    {
        [JsonConstructor]
        public LicensePlateInfo(string text, string countryCode)
        {
            Text = text;
            CountryCode = countryCode;
        }

        [DataMember(Name = "Text")]
        public string Text { get; }

        [DataMember(Name = "CountryCode")]
        public string CountryCode { get; }
    }
}
