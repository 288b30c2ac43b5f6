/*
 * Outgoing body for a token request, listing permission names, the user's sid and an expiry time,
 * which Json.NET writes with its default DateTime formatting.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Telvonex.EventServer.SecureEntry.Protocol.Data
{
    /// <summary>
    /// Localizable(false) marks the strings in this class as not meant for translation.
    /// </summary>
    [Localizable(false)]
    internal class CreateAcApiAuthTokenRequestData
    {
        public CreateAcApiAuthTokenRequestData(List<string> permissions, string userSid, DateTime validUntil)
        {
            Permissions = permissions;
            UserSid = userSid;
            ValidUntil = validUntil;
        }

        [JsonProperty("permissions")]
        public List<string> Permissions { get; }
        [JsonProperty("userSid")]
        public string UserSid { get; }
        [JsonProperty("validUntil")]
        public DateTime ValidUntil { get; }
    }
}
