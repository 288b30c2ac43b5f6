using System;

namespace Telvonex.OptimizerCommon.Actions.Siren
{
    /// <summary>
    /// The device answered a siren and light request with an error or with no JSON.
    /// </summary>
    [Serializable]
    public class SirenApiException : Exception
    {
        public SirenApiException(string message)
            : base(message)
        {
        }
    }
}
