using System;

namespace Telvonex.MipSdkExtensions.Definitions.Security
{
    /// <summary>
    /// A fresh random value the caller sends with Connect; only a helper running as the same user
    /// can answer it (ChallengeResponseService).
    /// </summary>
    [Serializable]
    public class SecurityChallenge
    {
        public SecurityChallenge(byte[] nonce)
        {
            Nonce = nonce;
        }

        public byte[] Nonce { get; }
    }
}
