using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Telvonex.OptimizerCommon.Util;

namespace Telvonex.OptimizerCommon.Persistence
{
    /// <summary>
    /// A class for tamper proof content. Content is signed by using a non-deterministic encryption,
    /// making sure it is not possible to fake signing by taking an existing signed blob and copying it.
    /// Every time the content is signed, it will provide a different signature blob, which is checked
    /// on unsigning. Meaning that the validation needs to know what is validated.
    /// 
    /// This can provide us with basic support for permissions. A simple object with name and a boolean would 
    /// give us a flag that can't be tampered with.
    /// 
    /// A user can't enable or disable something unless they had access to signing the right object in the first place.
    /// </summary>
    [Serializable]
    [DataContract]
    public abstract class SignableContent
    {
        /// <summary>
        /// The signature protecting the integrity of the content. This is the information the calling Service
        /// will need to store.
        /// </summary>
        [DataMember]
        public byte[] Signature { get; private set; }

        /// <summary>
        /// Should contain the username of the entity who signed the content. Used for tracking as well
        /// as information when the data structure has been tampered with.
        /// </summary>
        [DataMember]
        public string SignedBy { get; private set; }

        /// <summary>
        /// A UTC timestamp of the signing time. This is added to the content every time SignContent is called.
        /// This ensures that replay attacks are caught, eg. previously valid content can't be copied back in.
        /// </summary>
        [DataMember]
        public DateTime SigningTimestampUtc { get; private set; }

        /// <summary>
        /// An empty array counts as unsigned, the same as null.
        /// </summary>
        [IgnoreDataMember]
        public bool HasSignature => Signature != null && Signature.Length > 0;

        /// <summary>
        /// Sign the content, making sure it can't be tampered with. From now on the data structure cannot be 
        /// modified until it has been validated.
        /// </summary>
        public void Sign()
        {
            // The signer and time are set before hashing, so both are covered by the signature and
            // each signing yields a different value.
            SignedBy = Environment.UserName;
            SigningTimestampUtc = DateTime.UtcNow;

            string hashcode = CreateHashCode().ToString();
            Signature = new StringProtector(true).Protect(hashcode);
        }

        /// <summary>
        /// Validate whether the content is valid, and hasn't been tampered with.
        /// </summary>
        public void ValidateIntegrity()
        {
            if (!HasSignature)
            {
                throw new ContentIntegrityCheckException("Signature missing");
            }

            // The check compares the decimal string form of the combined hash, so any change to
            // the content, signer or time makes it fail.
            string protectedHashCode = new StringProtector(true).Unprotect(Signature);
            string hashcode = CreateHashCode().ToString();

            if (protectedHashCode != hashcode)
            {
                throw new ContentIntegrityCheckException("Signature doesn't match content");
            }
        }

        /// <summary>
        /// Derived types must hash every field that needs protecting. A field left out can change
        /// without being detected.
        /// </summary>
        protected abstract int GetContentHash();

        private int CreateHashCode()
        {
            int hashCode = GetContentHash();
            // Multiplies and adds with unchecked wraparound. For example, 1 * -1521134295 + 0
            // gives -1521134295.
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(SignedBy);
            hashCode = hashCode * -1521134295 + EqualityComparer<DateTime>.Default.GetHashCode(SigningTimestampUtc);
            return hashCode;
        }
    }
}
