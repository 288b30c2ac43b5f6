using System;

namespace Telvonex.OptimizerCommon.SystemControl.Communication.SimpleMessage
{
    /// <summary>
    /// What travels on a simple message id: a request, its cancellation, a response part or an
    /// error, tied together by the request's cookie.
    /// </summary>
    [Serializable]
    internal class SimpleMessageEnvelope
    {
        public enum EnvelopeType
        {
            Request,
            Cancel,
            Response,
            Error
        }

        public SimpleMessageEnvelope(EnvelopeType type, string cookie, object data = null, int partIndex = 0, SimpleMessageError error = null)
        {
            Type = type;
            Cookie = cookie;
            Data = data;
            PartIndex = partIndex;
            Error = error;
        }

        public EnvelopeType Type { get; }
        public string Cookie { get; }
        public object Data { get; }
        public int PartIndex { get; }
        public SimpleMessageError Error { get; }
    }
}
