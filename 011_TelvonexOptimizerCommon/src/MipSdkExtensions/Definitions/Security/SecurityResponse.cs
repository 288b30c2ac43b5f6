using System;

namespace Telvonex.MipSdkExtensions.Definitions.Security
{
    /// <summary>
    /// The helper's answer to a SecurityChallenge: the challenge's value protected with the
    /// user's data protection key.
    /// </summary>
    [Serializable]
    public class SecurityResponse
    {
        public SecurityResponse(byte[] proof)
        {
            Proof = proof;
        }

        public byte[] Proof { get; }
    }
}
