using System;
using Telvonex.OptimizerCommon.Util;

namespace Telvonex.MipSdkExtensions.Definitions
{
    /// <summary>
    /// Encrypts a text (the user's token) so that only processes of the same user on this machine
    /// can read it: the one that starts the helper encrypts, the helper decrypts.
    /// </summary>
    public class StringEncryptor
    {
        private readonly StringProtector protector = new StringProtector(false);

        public string Encrypt(string text)
        {
            return Convert.ToBase64String(protector.Protect(text));
        }

        /// <summary>
        /// Throws CryptographicException when the text was not encrypted by this user here.
        /// </summary>
        public string Decrypt(string encryptedText)
        {
            return protector.Unprotect(Convert.FromBase64String(encryptedText));
        }
    }
}
