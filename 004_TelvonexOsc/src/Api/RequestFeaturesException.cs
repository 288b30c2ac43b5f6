/*
 * Carries a device-reported error's message and code. It keeps the code across runtime
 * serialization by writing and reading it alongside the base exception data.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Security.Permissions;

using Telvonex.Osc.Data;

namespace Telvonex.Osc.Api
{
    [Serializable]
    [Localizable(false)]
    public class RequestFeaturesException : Exception
    {
        /// <summary>
        /// The parameterless constructor leaves ErrorCode at its default; the others copy the code
        /// from the error, whose Message becomes the exception message.
        /// </summary>
        public RequestFeaturesException()
        {
        }
        public RequestFeaturesException(Error error)
            : base(error.Message)
        {
            ErrorCode = error.Code;
        }
        public RequestFeaturesException(Error error, Exception inner)
            : base(error.Message, inner)
        {
            ErrorCode = error.Code;
        }
        /// <summary>
        /// Restores ErrorCode from the entry GetObjectData writes under the same name, so both must
        /// keep using nameof(ErrorCode).
        /// </summary>
        protected RequestFeaturesException(
          SerializationInfo info, StreamingContext context) : base(info, context) => ErrorCode = (ErrorCode)info.GetValue(nameof(ErrorCode), typeof(ErrorCode));

        public ErrorCode ErrorCode { get; set; }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException(nameof(info));
            info.AddValue(nameof(ErrorCode), this.ErrorCode);
            base.GetObjectData(info, context);
        }
    }
}
