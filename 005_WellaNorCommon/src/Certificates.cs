/*
 * Static helpers around the Windows certificate stores and self-signed certificate enrollment.
 * Every store operation builds a fresh X509Store through OpenCertStore, opens it, does one Find,
 * Add or Remove, and closes it in a finally block. Overloads without a store argument use
 * LocalMachine TrustedPeople. CreateSelfSignedCertificate builds a request with the CERTENROLL COM
 * objects, installs it into the machine store and returns a PFX-loaded copy that carries its
 * private key. The other methods match thumbprints, sign text with a certificate's RSA key through
 * BouncyCastle, and derive client id and secret strings from a certificate's subject and hash.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

using CERTENROLLLib;

namespace WellaNor.Common
{
    using Org.BouncyCastle.Crypto;
    using Org.BouncyCastle.Security;
    using X509KeyUsageFlags = CERTENROLLLib.X509KeyUsageFlags;

    /// <summary>
    /// Class that holds helper static methods for working with certificates.
    /// </summary>
    public static class Certificates
    {
        #region Public Fields
        /// <summary>
        /// The default store name for certificates.
        /// </summary>
        public const StoreName DefaultStoreName = StoreName.TrustedPeople;

        /// <summary>
        /// The default store location for certificates.
        /// </summary>
        public const StoreLocation DefaultStoreLocation = StoreLocation.LocalMachine;

        /// <summary>
        /// Common name prefix for certificates.
        /// </summary>
        public const string CommonNameEquals = "CN=";
        #endregion

        /// <summary>
        /// Creates a self signed certificate.
        /// </summary>
        /// <param name="subjectName">The subject name.</param>
        /// <param name="requestedDuration">The requested duration.</param>
        /// <returns>The X509 certificate.</returns>
        public static X509Certificate2 CreateSelfSignedCertificate(string subjectName, TimeSpan requestedDuration)
        {
            // Passing null means no subject-alternative-name extension is added.
            return CreateSelfSignedCertificate(subjectName, requestedDuration, null);
        }

        /// <summary>
        /// Creates a self signed certificate.
        /// </summary>
        /// <param name="subjectName">The subject name.</param>
        /// <param name="requestedDuration">The requested duration.</param>
        /// <param name="alternativeSubjects">List of alternative subject names</param>
        /// <returns>The X509 certificate.</returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        public static X509Certificate2 CreateSelfSignedCertificate(string subjectName, TimeSpan requestedDuration, string[] alternativeSubjects)
        {
            // create DN for subject and issuer
            var subject = new CX500DistinguishedName();
            // subjectName is appended after "CN=" and the combined string is parsed as a
            // distinguished name, so subjectName should not carry its own "CN=" prefix.
            subject.Encode(CommonNameEquals + subjectName, X500NameFlags.XCN_CERT_NAME_STR_NONE);

            // create a new private key for the certificate
            CX509PrivateKey privateKey = new CX509PrivateKey();
            // A new GUID gives every generated key its own container, so repeated calls never
            // reuse or overwrite an earlier key.
            privateKey.ContainerName = System.Guid.NewGuid().ToString();
            privateKey.MachineContext = true;
            privateKey.ProviderName = "Microsoft Enhanced Cryptographic Provider v1.0";
            privateKey.Length = 2048;
            privateKey.KeySpec = X509KeySpec.XCN_AT_KEYEXCHANGE;
            privateKey.KeyUsage = X509PrivateKeyUsageFlags.XCN_NCRYPT_ALLOW_ALL_USAGES;
            // Both export flags are needed so that CreatePFX at the end can write the private key
            // into the PFX.
            privateKey.ExportPolicy = X509PrivateKeyExportFlags.XCN_NCRYPT_ALLOW_EXPORT_FLAG | X509PrivateKeyExportFlags.XCN_NCRYPT_ALLOW_PLAINTEXT_EXPORT_FLAG;
            // Create generates the key at this point, so every key property above must already be
            // set.
            privateKey.Create();

            // Use the stronger SHA512 hashing algorithm
            CObjectId hashobj = new CObjectId();
            // This hash object takes effect only when it is assigned to the request just before
            // Encode.
            hashobj.InitializeFromAlgorithmName(ObjectIdGroupId.XCN_CRYPT_HASH_ALG_OID_GROUP_ID,
                ObjectIdPublicKeyFlags.XCN_CRYPT_OID_INFO_PUBKEY_ANY,
                AlgorithmFlags.AlgorithmFlagsNone, "SHA512");

            // add key usage
            CX509ExtensionKeyUsage extKeyUsage = new CX509ExtensionKeyUsage();
            const bool Critical = false;
            extKeyUsage.Critical = Critical;
            // Key usage is limited to key encipherment and data encipherment; no signature bit is
            // set.
            extKeyUsage.InitializeEncode(X509KeyUsageFlags.XCN_CERT_KEY_ENCIPHERMENT_KEY_USAGE |
                X509KeyUsageFlags.XCN_CERT_DATA_ENCIPHERMENT_KEY_USAGE);

            CObjectId serverauthoid = new CObjectId();
            // This single object id becomes the only entry of the enhanced-key-usage extension
            // built just below.
            serverauthoid.InitializeFromValue("1.3.6.1.5.5.7.3.1");
            CObjectIds oidlistClientServer = new CObjectIds();
            oidlistClientServer.Add(serverauthoid);

            var eku = new CX509ExtensionEnhancedKeyUsage();
            eku.InitializeEncode(oidlistClientServer);

            // create the self signing request
            var cert = new CX509CertificateRequestCertificate();
            // Binds the request to the key created above. The null template argument means no
            // enrollment template is applied.
            cert.InitializeFromPrivateKey(X509CertificateEnrollmentContext.ContextMachine, privateKey, null);
            cert.Subject = subject;
            cert.Issuer = subject; // the issuer and the subject are the same
            // NotBefore is set one day back, so the certificate is already valid for a clock
            // slightly behind this machine's. NotAfter counts from now: a 365-day duration gives
            // validity from yesterday until one year ahead.
            cert.NotBefore = DateTime.UtcNow.AddDays(-1);
            cert.NotAfter = DateTime.UtcNow + requestedDuration; // valid for this much from this date forward

            // add the extensions to the certificate
            cert.X509Extensions.Add((CX509Extension)extKeyUsage);
            cert.CriticalExtensions.Remove(0);
            cert.X509Extensions.Add((CX509Extension)eku);
            // Only a non-null array adds the extension, which AddAlternativeSubjects builds from
            // DNS names.
            if (alternativeSubjects != null)
            {
                cert.X509Extensions.Add(AddAlternativeSubjects(alternativeSubjects));
            }

            cert.HashAlgorithm = hashobj;
            // Encode must come after every property and extension assignment, because it produces
            // the signed request that the enrollment object reads.
            cert.Encode(); // encode the certificate

            // enroll the certificate making it trusted - this inserts it into the store
            var enroll = new CX509Enrollment();
            enroll.InitializeFromRequest(cert);
            enroll.CertificateFriendlyName = subjectName;
            // For a self-signed request, CreateRequest returns the signed certificate itself.
            // InstallResponse then places it, with its key, into the machine store.
            // AllowUntrustedCertificate lets that install succeed even though no trusted root
            // issued the certificate.
            string csr = enroll.CreateRequest(EncodingType.XCN_CRYPT_STRING_BASE64);
            enroll.InstallResponse(InstallResponseRestrictionFlags.AllowUntrustedCertificate, csr, EncodingType.XCN_CRYPT_STRING_BASE64, string.Empty);

            // export the certificate and convert it to bytes so we can dynamically load it.
            string pfx = enroll.CreatePFX(string.Empty, PFXExportOptions.PFXExportChainWithRoot, EncodingType.XCN_CRYPT_STRING_BASE64); // create and export the certificate with the public and private keys, we need this to authenticate using 2-way SSL

            // The password given here must equal the one given to CreatePFX. Exportable and
            // PersistKeySet keep the private key exportable, and keep it in place after the
            // returned object is disposed.
            return new X509Certificate2(Convert.FromBase64String(pfx), string.Empty, X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
        }

        /// <summary>
        /// Gets certificates by thumbprint from the default store and location.
        /// </summary>
        /// <param name="thumbprint">The thumbprint of the certificate.</param>
        /// <returns>X509CertificateCollection with the requested certificates.</returns>
        public static X509Certificate2Collection GetCertificatesByThumbprint(string thumbprint)
        {
            // Every default overload in this class targets LocalMachine TrustedPeople through the
            // two constants above.
            return GetCertificatesByThumbprint(thumbprint, DefaultStoreName, DefaultStoreLocation);
        }

        /// <summary>
        /// Gets certificates by thumbprint from a specified store name and location.
        /// </summary>
        /// <param name="thumbprint">The thumbprint of the certificate.</param>
        /// <param name="storeName">Name of the store to look at. I.E. WebHosting, My, etc.</param>
        /// <param name="storeLocation">The location of the store</param>
        /// <returns>X509CertificateCollection containing the requested certificates.</returns>
        public static X509Certificate2Collection
        GetCertificatesByThumbprint(string thumbprint, StoreName storeName, StoreLocation storeLocation)
        {
            X509Certificate2Collection list = null;

            // OpenCertStore only constructs the store, so Open must run before Certificates is
            // read. The finally block closes the store even when Find throws.
            var store = OpenCertStore(storeName, storeLocation);
            store.Open(OpenFlags.ReadOnly);
            try
            {
                // validOnly is false, so expired or untrusted certificates are returned as well. A
                // thumbprint that matches nothing yields an empty collection, not null.
                list = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);
            }
            finally
            {
                store.Close();
            }

            return list;
        }

        /// <summary>
        /// Gets certificates matching the provided subject from the LocalMachine and TrustedPeople certificate store.
        /// </summary>
        /// <param name="subjectName">The subject name of the certificate(s) to be returned.</param>
        /// <returns>An X509CertificateCollection containing the certificate(s)</returns>
        public static X509Certificate2Collection GetCertificates(string subjectName)
        {
            return GetCertificates(subjectName, DefaultStoreName, DefaultStoreLocation);
        }

        /// <summary>
        /// Gets certificates matching the provided subject from the specified certificate store and store location.
        /// </summary>
        /// <param name="subjectName">The subject name of the certificate(s) to be returned.</param>
        /// <param name="storeName">The name of the store to retrieve certificate(s) from.</param>
        /// <param name="storeLocation">The location of the store to retrieve certificate(s) from.</param>
        /// <returns>An X509CertificateCollection containing the certificate(s)</returns>
        public static X509Certificate2Collection GetCertificates
            (string subjectName, StoreName storeName, StoreLocation storeLocation)
        {
            X509Certificate2Collection list = null;
            var store = OpenCertStore(storeName, storeLocation);
            store.Open(OpenFlags.ReadOnly);
            try
            {
                // The search string is "CN=" plus subjectName; for example, subjectName "host1"
                // searches for "CN=host1".
                list = store.Certificates.Find(X509FindType.FindBySubjectDistinguishedName, CommonNameEquals + subjectName, false);
            }
            finally
            {
                store.Close();
            }

            return list;
        }

        /// <summary>
        /// Gets certificates matching the provided subject name from the specified certificate store and store location.
        /// </summary>
        /// <param name="subjectName">The full subject name of the certificate(s) to be returned.</param>
        /// <param name="storeName">The name of the store to retrieve certificate(s) from.</param>
        /// <param name="storeLocation">The location of the store to retrieve certificate(s) from.</param>
        /// <returns>An X509CertificateCollection containing the certificate(s)</returns>
        public static X509Certificate2Collection GetCertificatesBySubjectName(string subjectName, StoreName storeName, StoreLocation storeLocation)
        {
            X509Certificate2Collection certificates = null;
            var store = OpenCertStore(storeName, storeLocation);
            store.Open(OpenFlags.ReadOnly);
            try
            {
                // Unlike GetCertificates, no "CN=" is added, so subjectName must already be a full
                // distinguished name.
                certificates = store.Certificates.Find(X509FindType.FindBySubjectDistinguishedName, subjectName, false);
            }
            finally
            {
                store.Close();
            }

            return certificates;
        }

        /// <summary>
        /// Store a certificate at the specified store and store location.
        /// </summary>
        /// <param name="cert">The certificate to store.</param>
        public static void StoreCertificate(X509Certificate2 cert)
        {
            StoreCertificate(cert, DefaultStoreName, DefaultStoreLocation);
        }

        /// <summary>
        /// Follows the same open, act, close pattern as the lookups, but opens ReadWrite because
        /// Add changes the store.
        /// </summary>
        public static void StoreCertificate(X509Certificate2 cert, StoreName storeName, StoreLocation storeLocation)
        {
            var store = OpenCertStore(storeName, storeLocation);
            store.Open(OpenFlags.ReadWrite);

            try
            {
                store.Add(cert);
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// Removes certificates from the default store location matching a subject name.
        /// </summary>
        /// <param name="subjectName">The name of the certificate's subject(s) to match and remove.</param>
        public static void RemoveCertificates(string subjectName)
        {
            RemoveCertificates(subjectName, DefaultStoreName, DefaultStoreLocation);
        }

        /// <summary>
        /// Removes certificates from the specified store and store location matching a subject name.
        /// </summary>
        /// <param name="subjectName">The name of the certificate's subject(s) to match and remove.</param>
        /// <param name="storeName">The name of the store to retrieve certificate(s) from.</param>
        /// <param name="storeLocation">The location of the store to retrieve certificate(s) from.</param>
        public static void RemoveCertificates(string subjectName, StoreName storeName, StoreLocation storeLocation)
        {
            var store = OpenCertStore(storeName, storeLocation);
            store.Open(OpenFlags.ReadWrite);
            try
            {
                // Matching uses "CN=" plus subjectName, as in GetCertificates. Every match is
                // removed, so all certificates sharing that subject are deleted.
                X509Certificate2Collection certificates =
                    store.Certificates.Find(X509FindType.FindBySubjectDistinguishedName, CommonNameEquals + subjectName, false);
                // The loop walks the separate collection that Find returned, not
                // store.Certificates, so removing entries does not disturb the enumeration.
                foreach (var c in certificates)
                {
                    store.Remove(c);
                }
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// Removes certificates in a store by a given issuer name
        /// </summary>
        /// <param name="issuerDistinguishedName">The distinguished name of the issuer to remove.</param>
        public static void RemoveCertificatesByIssuer(string issuerDistinguishedName)
        {
            RemoveCertificatesByIssuer(issuerDistinguishedName, DefaultStoreName, DefaultStoreLocation);
        }

        /// <summary>
        /// Removes certificates in a store by a given issuer name
        /// </summary>
        /// <param name="issuerDistinguishedName">The distinguished name of the issuer to remove.</param>
        /// <param name="storeName">The name of the store to remove from.</param>
        /// <param name="storeLocation">The location of the store to remove from.</param>
        public static void RemoveCertificatesByIssuer(string issuerDistinguishedName, StoreName storeName, StoreLocation storeLocation)
        {
            var store = OpenCertStore(storeName, storeLocation);
            store.Open(OpenFlags.ReadWrite);
            try
            {
                // The issuer name is used exactly as given, with no "CN=" added. Every certificate
                // with that issuer is removed, including self-signed ones whose subject equals
                // that name.
                X509Certificate2Collection certificates =
                    store.Certificates.Find(X509FindType.FindByIssuerDistinguishedName, issuerDistinguishedName, false);
                foreach (var c in certificates)
                {
                    store.Remove(c);
                }
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// Removes a certificate from the default store location.
        /// </summary>
        /// <param name="cert">The certificate to be removed.</param>
        public static void RemoveCertificate(X509Certificate2 cert)
        {
            RemoveCertificate(cert, DefaultStoreName, DefaultStoreLocation);
        }

        /// <summary>
        /// Removes a certificate from the specified store and store location.
        /// </summary>
        /// <param name="cert">The certificate to be removed.</param>
        /// <param name="storeName">The name of the store to remove from.</param>
        /// <param name="storeLocation">The location of the store to remove from.</param>
        public static void RemoveCertificate(X509Certificate2 cert, StoreName storeName, StoreLocation storeLocation)
        {
            var store = OpenCertStore(storeName, storeLocation);
            store.Open(OpenFlags.ReadWrite);
            try
            {
                // Only this one certificate is removed; other certificates with the same subject
                // stay in the store.
                store.Remove(cert);
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// Inspects the thumbprint of the certificate against a collection of thumbprints.
        /// </summary>
        /// <param name="certificate">The certificate or a certificate in its chain to check.</param>
        /// <param name="trustedThumbprints">List of thumbprints (SHA1, SHA256 or SHA512)</param>
        /// <returns>True if the certificate thumbprint matches one in the list.</returns>
        public static bool CertificateMatchesHashList(X509Certificate certificate, ICollection<byte[]> trustedThumbprints)
        {
            // Each hash starts as null and is computed lazily, at most once, and only when a
            // thumbprint of matching length appears in the list.
            byte[] sha1Hash = null;
            byte[] sha256Hash = null;
            byte[] sha512Hash = null;

            foreach (var thumbprint in trustedThumbprints)
            {
                // The algorithm is inferred only from thumbprint length: 20 bytes means SHA-1, 32
                // bytes SHA-256, 64 bytes SHA-512. Entries of any other length are skipped.
                if (thumbprint.Length == 20)
                {
                    if (sha1Hash == null)
                    {
                        // GetCertHash returns the SHA-1 hash, so this length needs no explicit
                        // hashing.
                        sha1Hash = certificate.GetCertHash();
                    }

                    if (thumbprint.SequenceEqual(sha1Hash))
                    {
                        return true;
                    }
                }
                else if (thumbprint.Length == 32)
                {
                    if (sha256Hash == null)
                    {
                        using (SHA256 sha = new SHA256CryptoServiceProvider())
                        {
                            // SHA-256 and SHA-512 are computed over the encoded certificate bytes
                            // from GetRawCertData.
                            sha256Hash = sha.ComputeHash(certificate.GetRawCertData());
                        }
                    }

                    if (thumbprint.SequenceEqual(sha256Hash))
                    {
                        return true;
                    }
                }
                else if (thumbprint.Length == 64)
                {
                    if (sha512Hash == null)
                    {
                        using (SHA512 sha = new SHA512CryptoServiceProvider())
                        {
                            sha512Hash = sha.ComputeHash(certificate.GetRawCertData());
                        }
                    }

                    if (thumbprint.SequenceEqual(sha512Hash))
                    {
                        return true;
                    }
                }
            }

            // Reached when the list is empty or nothing matches. Only the given certificate is
            // hashed, never the other members of its chain.
            return false;
        }

        /// <summary>
        /// Sign a string with a private key.
        /// </summary>
        /// <param name="cert">The certificate containing the private key.</param>
        /// <param name="input">The string to sign.</param>
        /// <returns>A byte array of the signature.</returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "The buffer is disposed with the writer.")]
        public static byte[] SignString(this X509Certificate2 cert, string input)
        {
            // The signer uses SHA-512 with RSA.
            var signer = SignerUtilities.GetSigner("SHA512withRSA");
            // cert must carry an accessible RSA private key. DotNetUtilities converts it into a
            // BouncyCastle key pair, and only the private half is used to sign.
            AsymmetricCipherKeyPair pair = DotNetUtilities.GetKeyPair(cert.PrivateKey);
            signer.Init(true, pair.Private);
            byte[] buffer = null;
            var ms = new MemoryStream();
            using (var bw = new BinaryWriter(ms))
            {
                // Writing a byte array adds no length prefix, so message is exactly the UTF-8
                // bytes of input. For example, "abc" signs the three bytes 61 62 63.
                bw.Write(Encoding.UTF8.GetBytes(input));
                byte[] message = ms.ToArray();
                signer.BlockUpdate(message, 0, message.Length);
                // The signature is generated before the writer is disposed, and disposing the
                // writer also disposes ms.
                buffer = signer.GenerateSignature();
            }

            return buffer;
        }

        /// <summary>
        /// Gets the an entity that's already authorized with SSO either from a localmachine certificate or removes invalid certs
        /// </summary>
        /// <returns>Certificate or null</returns>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public static X509Certificate2 GetValidOrRemoveInvalidSolutionClientCertificate()
        {
            // Opens the same store the default constants name, in ReadWrite mode.
            var store = OpenCertStore(StoreName.TrustedPeople, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadWrite);
            var certificateCollection = store.Certificates;
            foreach (var cert in certificateCollection)
            {
                // Passing true to GetNameInfo reads the issuer's simple name, so the "sso.usr"
                // substring test checks who issued the certificate, not its subject.
                if (cert.GetNameInfo(X509NameType.SimpleName, true).Contains("sso.usr"))
                {
                    // The expiry is read as a local-time string, parsed with the current culture,
                    // and compared with local now. The first matching certificate that is still
                    // valid is returned at once.
                    if (Convert.ToDateTime(cert.GetExpirationDateString(), CultureInfo.CurrentCulture) > DateTime.Now)
                    {
                        return cert;
                    }

                    // An expired match is removed through RemoveCertificate, which opens its own
                    // handle on the default store, and the scan goes on to later certificates.
                    RemoveCertificate(cert);
                }
            }

            // Null when no issuer matches or when every match had expired.
            return null;
        }

        /// <summary>
        /// Get common name from cert.
        /// </summary>
        /// <param name="cert">The certificate.</param>
        /// <returns>Common Name.</returns>        
        public static string GetCertificateCommonName(X509Certificate cert)
        {
            string subject = cert.Subject;
            // Only a subject that begins with "CN=" (in any case) yields a value, and everything
            // after the prefix is returned. "CN=host1" gives "host1", but "CN=host1, O=X" gives
            // "host1, O=X". A subject that starts with another component gives null.
            if (subject.StartsWith(CommonNameEquals, StringComparison.OrdinalIgnoreCase))
            {
                return subject.Substring(CommonNameEquals.Length);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the client secret from the certificate
        /// </summary>
        /// <param name="cert">X509Certificate2</param>
        /// <returns>Client Secret</returns>
        public static string GetSecretFromCertificate(X509Certificate cert)
        {
            // The secret is the certificate's hex hash string, capped at 64 characters. A null
            // certificate yields an empty string.
            if (cert != null && cert.GetCertHashString().Length > 64)
            {
                return cert.GetCertHashString().Substring(0, 64);
            }
            else if (cert != null && cert.GetCertHashString().Length <= 64)
            {
                return cert.GetCertHashString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the base 64 client id and secret from cert.
        /// </summary>
        /// <param name="cert">The cert.</param>
        /// <returns>Base64 client id:secret.</returns>
        public static string GetBase64ClientIdAndSecretFromCertificate(X509Certificate cert)
        {
            if (cert != null)
            {
                // start at 3 to cut off the 'CN=' prefix of the subject name
                string clientid = cert.Subject.Substring(3, cert.Subject.Length - 3);

                string clientsecret = GetSecretFromCertificate(cert);

                // For example, id "client1" and secret "AB12" form "client1:AB12". That string is
                // UTF-8 encoded and returned as Base64, the shape of an HTTP Basic credential.
                string clientidandsecret = string.Format(CultureInfo.InvariantCulture, "{0}:{1}", clientid, clientsecret);

                byte[] bytearray = Encoding.UTF8.GetBytes(clientidandsecret);

                return Convert.ToBase64String(bytearray);
            }

            return string.Empty;
        }

        #region Private Methods
        /// <summary>
        /// Constructs the store without opening it. Each caller opens it with the access it needs
        /// and closes it itself.
        /// </summary>
        private static X509Store OpenCertStore(StoreName name, StoreLocation location)
        {
            return new X509Store(name, location);
        }

        /// <summary>
        /// Each entry is encoded as a DNS-name alternative name. For example, {"host1",
        /// "host1.local"} gives two DNS entries in one subject-alternative-name extension.
        /// </summary>
        private static CX509Extension AddAlternativeSubjects(string[] alternativeSubjects)
        {
            var alternativeSubjectCollection = new CAlternativeNames();
            foreach (var alternativeSubject in alternativeSubjects)
            {
                var subject = new CAlternativeName();
                subject.InitializeFromString(AlternativeNameType.XCN_CERT_ALT_NAME_DNS_NAME, alternativeSubject);
                alternativeSubjectCollection.Add(subject);
            }

            // Typed as the base CX509Extension that the caller adds to the request, so the cast is
            // needed to reach InitializeEncode.
            CX509Extension subjectAlternativeName = new CX509ExtensionAlternativeNames();
            ((CX509ExtensionAlternativeNames)subjectAlternativeName).InitializeEncode(alternativeSubjectCollection);

            return subjectAlternativeName;
        }
        #endregion
    }
}
