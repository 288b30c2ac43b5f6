using System;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace Telvonex.MipSdkExtensions.Definitions.Security
{
    /// <summary>
    /// The challenge is a random value; the response is that value protected with the user's data
    /// protection key, which only a process of the same user can make and which the verifier
    /// unprotects and compares.
    /// </summary>
    public class ChallengeResponseService : IChallengeResponseService
    {
        private static readonly byte[] Entropy = Encoding.UTF8.GetBytes("Telvonex.MipSdkExtensions.Definitions.Security");

        public SecurityChallenge CreateChallenge()
        {
            var nonce = new byte[32];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(nonce);
            }
            return new SecurityChallenge(nonce);
        }

        public SecurityResponse CreateResponse(SecurityChallenge challenge)
        {
            return new SecurityResponse(ProtectedData.Protect(challenge.Nonce, Entropy, DataProtectionScope.CurrentUser));
        }

        public void VerifyResponse(SecurityChallenge challenge, SecurityResponse response)
        {
            byte[] answered;
            try
            {
                answered = ProtectedData.Unprotect(response.Proof, Entropy, DataProtectionScope.CurrentUser);
            }
            catch (CryptographicException ex)
            {
                throw new SecurityException("The response to the security challenge is not valid", ex);
            }

            if (!answered.SequenceEqual(challenge.Nonce))
            {
                throw new SecurityException("The response does not answer the security challenge");
            }
        }
    }
}
