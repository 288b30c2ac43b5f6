/*
 * Carries a failure from the AAMP API as an exception, optionally tagged with an error category,
 * an HTTP status code and certificate details. ProAudioTargetClient raises it when a clip trigger
 * returns a non-OK AAMP code, and later turns its StatusCode into a user message.
 */
using System;
using System.Net;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Telvonex.OptimizerCommon.Util.Data;

namespace Telvonex.OptimizerCommon.Services.SpeakerManager.Pro.AampApiService
{
    [Serializable]
    public class AampApiException : Exception
    {
        public AampApiException()
        {
        }

        public AampApiException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// StatusCode defaults to default(HttpStatusCode), numeric 0, and CertificateInfo to null,
        /// so callers that omit them leave those properties unset.
        /// </summary>
        public AampApiException(
            string message,
            AampApiErrorType errorType,
            HttpStatusCode statusCode = default(HttpStatusCode),
            CertificateInfo certificateInfo = null) 
            : base(message)
        {
            ErrorType = errorType;
            StatusCode = statusCode;
            CertificateInfo = certificateInfo;
        }

        protected AampApiException(SerializationInfo info, StreamingContext context) :
            base(info, context)
        {
        }

        public AampApiErrorType ErrorType { get; }

        public HttpStatusCode StatusCode { get; }

        public CertificateInfo CertificateInfo { get; }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException(nameof(info));

            // The three extra properties are written under these keys before the base exception
            // data is added.
            info.AddValue("errorType", ErrorType);
            info.AddValue("statusCode", StatusCode);
            info.AddValue("certificateInfo", CertificateInfo);

            base.GetObjectData(info, context);
        }
    }
}
