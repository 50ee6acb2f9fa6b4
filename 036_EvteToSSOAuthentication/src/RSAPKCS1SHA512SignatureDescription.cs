/*
 * Describes RSA signatures with PKCS#1 v1.5 padding over a SHA-512 digest, so code that looks up a
 * SignatureDescription can get the digest, signer and verifier for JWT signing. The base class
 * works from the four type names set in the constructor, while the two overrides build the
 * formatter and deformatter directly and bind them to SHA-512.
 */
#define CODE_ANALYSIS

using System;
using System.Security.Cryptography;

namespace EvteTo.SSOAuthentication
{
    /// <summary>
    /// This class is a placeholder in the System.IdentityModel.Tokens.Jwt.dll. Provide a concrete type here to support signing JWTs.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "SHA", Justification = "This casing is to match the use of SHA throughout the framework")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "RSAPKCS", Justification = "This casing is to match the existing RSAPKCS1SHA1SignatureDescription type")]
    public sealed class RSAPKCS1SHA512SignatureDescription : SignatureDescription
    {
        public RSAPKCS1SHA512SignatureDescription()
        {
            // These are full type names, which the base class resolves by name when it is asked to
            // create the digest.
            this.KeyAlgorithm = typeof(RSACryptoServiceProvider).FullName;
            this.DigestAlgorithm = typeof(SHA512Managed).FullName;
            this.FormatterAlgorithm = typeof(RSAPKCS1SignatureFormatter).FullName;
            this.DeformatterAlgorithm = typeof(RSAPKCS1SignatureDeformatter).FullName;
        }

        public override AsymmetricSignatureDeformatter CreateDeformatter(AsymmetricAlgorithm key)
        {
            // A null key fails here with ArgumentNullException, before any PKCS#1 object is built.
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            var item = new RSAPKCS1SignatureDeformatter(key);
            // The padding embeds the identifier of this hash, so it must match the SHA-512 digest
            // being checked, or verification fails.
            item.SetHashAlgorithm("SHA512");

            return item;
        }

        public override AsymmetricSignatureFormatter CreateFormatter(AsymmetricAlgorithm key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            var item = new RSAPKCS1SignatureFormatter(key);
            // Using the same hash name as the deformatter keeps signatures made here verifiable by
            // it.
            item.SetHashAlgorithm("SHA512");

            return item;
        }
    }
}
