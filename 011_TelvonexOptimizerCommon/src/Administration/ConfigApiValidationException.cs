/*
 * Turns a failed ValidateResult into an exception whose message has one line per validation error.
 * It also records whether any error carries the "ErrorOutOfRange" text id, so callers can treat
 * range errors differently. Both the message and that flag go through serialization under the keys
 * "message" and "HasOutOfRangeError".
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Text;
using VideoOS.ConfigurationAPI;

namespace Telvonex.OptimizerCommon.Administration
{
    [Serializable]
    [Localizable(false)]
    public class ConfigApiValidationException : ConfigApiException
    {
        private const string ValidationErrorIdOutOfRange = "ErrorOutOfRange";

        private readonly string message;
        private readonly bool hasOutOfRangeError;

        public ConfigApiValidationException()
        {
        }

        public ConfigApiValidationException(ValidateResult validateResult)
        {
            // The flag is true if at least one error has the out-of-range text id, whatever the
            // other errors are.
            hasOutOfRangeError = validateResult.ErrorResults.Any(e => e.ErrorTextId == ValidationErrorIdOutOfRange);

            StringBuilder message = new StringBuilder();
            foreach (var error in validateResult.ErrorResults)
            {
                // The error's property key is mapped to its display name; if no property matches,
                // the line starts with an empty name.
                var property = validateResult.ResultItem.Properties.FirstOrDefault(p => p.Key == error.ErrorProperty)?.DisplayName;
                message.AppendLine(property + " could not be validated: " + error.ErrorText);
            }

            // Trim removes the trailing line break left by the last AppendLine.
            this.message = message.ToString().Trim();
        }

        protected ConfigApiValidationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            // These keys must match the names written in GetObjectData, or deserialization fails.
            this.hasOutOfRangeError = info.GetBoolean("HasOutOfRangeError");
            this.message = info.GetString("message");
        }

        /// <summary>
        /// The parameterless constructor leaves this null, so Message is null for such instances.
        /// </summary>
        public override string Message
        {
            get
            {
                return this.message;
            }
        }

        public bool HasOutOfRangeError
        {
            get
            {
                return this.hasOutOfRangeError;
            }
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            // Writes the two extra fields before the base data so a deserialized copy keeps both
            // the message and the flag.
            info.AddValue("HasOutOfRangeError", this.HasOutOfRangeError);
            info.AddValue("message", this.message);
            base.GetObjectData(info, context);
        }
    }
}
