/*
 * Contract for an object that encrypts or decrypts its string Value with a caller-supplied
 * transform.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.Common.Entity
{
    public interface IEncryptable
    {
        /// <summary>
        /// Excluded from data contract serialization.
        /// </summary>
        [IgnoreDataMember]
        bool IsEncrypted { get; }

        [IgnoreDataMember]
        string Value { get; set; }

        void Encrypt(Func<string, string> encryptFunc);

        void Decrypt(Func<string, string> decryptFunc);
    }
}
