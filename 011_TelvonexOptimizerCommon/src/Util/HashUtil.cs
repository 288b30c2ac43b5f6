using System;
using System.Security.Cryptography;
using System.Text;

namespace Telvonex.OptimizerCommon.Util
{
    /// <summary>
    /// Stable ids made from text: the same text always gives the same id, and the text cannot be
    /// read back from it.
    /// </summary>
    public static class HashUtil
    {
        /// <summary>
        /// The SHA-256 hash of the UTF-8 text as lower-case hex.
        /// </summary>
        public static string GetHashedId(string value)
        {
            using (var sha256 = SHA256.Create())
            {
                byte[] hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(value ?? string.Empty));
                return BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
            }
        }

        /// <summary>
        /// A Guid made from the first 16 bytes of the SHA-256 hash of the UTF-8 text.
        /// </summary>
        /// <summary>
        /// The first four bytes of the value's SHA-256 as a number, the same for the same text in
        /// every process (unlike string.GetHashCode).
        /// </summary>
        public static int GetHashedInt(string value)
        {
            using (var sha256 = SHA256.Create())
            {
                byte[] hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(value ?? string.Empty));
                return BitConverter.ToInt32(hash, 0);
            }
        }

        public static Guid GetGuid(string value)
        {
            using (var sha256 = SHA256.Create())
            {
                byte[] hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(value ?? string.Empty));
                byte[] guidBytes = new byte[16];
                Array.Copy(hash, guidBytes, guidBytes.Length);
                return new Guid(guidBytes);
            }
        }
    }
}
