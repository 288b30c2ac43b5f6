using System.Security.Cryptography;
using System.Text;

namespace Telvonex.OptimizerCommon.Util
{
    /// <summary>
    /// Encrypts text with the system's data protection so only this machine (or, without
    /// machineScope, this user) can decrypt it. Each Protect call gives a different result for the
    /// same text.
    /// </summary>
    public class StringProtector
    {
        private static readonly byte[] Entropy = Encoding.UTF8.GetBytes("Telvonex.OptimizerCommon.StringProtector");

        private readonly DataProtectionScope scope;

        public StringProtector(bool machineScope)
        {
            scope = machineScope ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser;
        }

        public byte[] Protect(string text)
        {
            return ProtectedData.Protect(Encoding.UTF8.GetBytes(text), Entropy, scope);
        }

        /// <summary>
        /// Throws CryptographicException when the text was not protected here or was changed.
        /// </summary>
        public string Unprotect(byte[] protectedData)
        {
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(protectedData, Entropy, scope));
        }
    }
}
