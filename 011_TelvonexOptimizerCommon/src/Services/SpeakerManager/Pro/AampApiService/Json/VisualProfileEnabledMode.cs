using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Telvonex.OptimizerCommon.Services.SpeakerManager.Pro.AampApiService.Json
{
    /// <summary>
    /// The StringEnumConverter writes the EnumMember text, so the JSON holds "DEFAULT", "FALSE" or
    /// "TRUE" (or "TRUE_BY_PROFILE" when a chosen profile is shown) rather than numbers.
    /// Localizable(false) keeps this text from being translated.
    /// </summary>
    [Localizable(false)]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum VisualProfileEnabledMode
    {
        [EnumMember(Value = "DEFAULT")] Default,
        [EnumMember(Value = "FALSE")] False,
        [EnumMember(Value = "TRUE")] True,
        [EnumMember(Value = "TRUE_BY_PROFILE")] TrueByProfile
    }
}
