/*
 * Declares in-place encryption and decryption of an object through caller-supplied string
 * transforms; implementers are also cloneable.
 */
using System;

namespace WellaNor.Common
{
    public interface IEncryptable : ICloneable
    {
        //Will encrypt the object
        void Encrypt(Func<string, string>encryptFunc);

        //Will decrypt the object
        void Decrypt(Func<string, string> decryptFunc);
    }
}
