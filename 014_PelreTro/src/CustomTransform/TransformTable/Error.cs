/*
 * Error object a device can put in a reply; ThrowOnError copies Code and Message into the
 * exception text.
 */
using Newtonsoft.Json;

namespace CustomTransform.TransformTable
{
    public class Error
    {
        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
