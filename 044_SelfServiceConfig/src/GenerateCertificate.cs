/*
 * Produces a self-signed RSA server certificate through the certificate enrollment COM API and
 * returns it as an X509Certificate2. SelfSigned first creates a machine key. It then builds a
 * request whose subject and issuer are the same CN name, with key usage, enhanced key usage and
 * DNS alternative name extensions. CX509Enrollment turns the request into a certificate and
 * installs it with the key, and a PFX export of that installed pair is loaded back as the managed
 * object. Failures of four exception kinds end in a null return, with the exception text in
 * message.
 */
namespace SelfServiceConfig
{
    using System;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using CERTENROLLLib;
    using X509KeyUsageFlags = CERTENROLLLib.X509KeyUsageFlags;

    /// <summary>
    /// Makes the self-signed server certificate offered for the portal's HTTPS binding and installs
    /// it, with its private key, in the local machine's personal store.
    /// </summary>
    public static class GenerateCertificate
    {
        /// <summary>
        /// The only entry of the enhanced key usage extension built below.
        /// </summary>
        private const string ServerAuthenticationOid = "1.3.6.1.5.5.7.3.1";

        /// <summary>
        /// Creates a certificate for CN=hostNameFqdn, named friendlyName in the store, with a key of
        /// bitLength bits, valid from yesterday for validYears years.
        /// </summary>
        /// <param name="friendlyName">The certificate's friendly name.</param>
        /// <param name="hostNameFqdn">The host name the certificate is issued to.</param>
        /// <param name="bitLength">The RSA key length.</param>
        /// <param name="validYears">The validity in years.</param>
        /// <param name="message">The friendly name on success, else the reason of the failure.</param>
        /// <returns>The installed certificate, or null.</returns>
        public static X509Certificate2 SelfSigned(string friendlyName, string hostNameFqdn, int bitLength, int validYears, out string message)
        {
            try
            {
                var subject = new CX500DistinguishedName();
                subject.Encode(string.Format(CultureInfo.InvariantCulture, "CN={0}", hostNameFqdn), X500NameFlags.XCN_CERT_NAME_STR_NONE);

                var privateKey = new CX509PrivateKey();
                // A new GUID as container name gives every call its own key container, so repeated
                // calls do not share keys.
                privateKey.ContainerName = Guid.NewGuid().ToString();
                privateKey.MachineContext = true;
                privateKey.ProviderName = "Microsoft Enhanced RSA and AES Cryptographic Provider";
                privateKey.Length = bitLength;
                privateKey.KeySpec = X509KeySpec.XCN_AT_KEYEXCHANGE;
                privateKey.KeyUsage = X509PrivateKeyUsageFlags.XCN_NCRYPT_ALLOW_ALL_USAGES;
                // Export must be allowed here, because CreatePFX further down exports this key
                // together with the certificate.
                privateKey.ExportPolicy = X509PrivateKeyExportFlags.XCN_NCRYPT_ALLOW_EXPORT_FLAG | X509PrivateKeyExportFlags.XCN_NCRYPT_ALLOW_PLAINTEXT_EXPORT_FLAG;
                // Create generates the key pair now; the request below is built from this key.
                privateKey.Create();

                var hashAlgorithm = new CObjectId();
                hashAlgorithm.InitializeFromAlgorithmName(ObjectIdGroupId.XCN_CRYPT_HASH_ALG_OID_GROUP_ID, ObjectIdPublicKeyFlags.XCN_CRYPT_OID_INFO_PUBKEY_ANY, AlgorithmFlags.AlgorithmFlagsNone, "SHA256");

                var keyUsage = new CX509ExtensionKeyUsage();
                keyUsage.InitializeEncode(X509KeyUsageFlags.XCN_CERT_DIGITAL_SIGNATURE_KEY_USAGE | X509KeyUsageFlags.XCN_CERT_KEY_ENCIPHERMENT_KEY_USAGE);

                var serverAuthentication = new CObjectId();
                serverAuthentication.InitializeFromValue(ServerAuthenticationOid);
                var usages = new CObjectIds();
                usages.Add(serverAuthentication);
                var enhancedKeyUsage = new CX509ExtensionEnhancedKeyUsage();
                enhancedKeyUsage.InitializeEncode(usages);

                var names = new CAlternativeNames();
                var dnsName = new CAlternativeName();
                dnsName.InitializeFromString(AlternativeNameType.XCN_CERT_ALT_NAME_DNS_NAME, hostNameFqdn);
                names.Add(dnsName);
                var alternativeNames = new CX509ExtensionAlternativeNames();
                alternativeNames.InitializeEncode(names);

                var request = new CX509CertificateRequestCertificate();
                request.InitializeFromPrivateKey(X509CertificateEnrollmentContext.ContextMachine, privateKey, string.Empty);
                request.Subject = subject;
                // An issuer equal to the subject is what makes the certificate self-signed.
                request.Issuer = subject;
                // NotBefore a day back lets clients whose clocks run behind accept the certificate
                // at once. NotAfter counts from the same local time, e.g. validYears 3 gives three
                // years from the call.
                request.NotBefore = DateTime.Now.AddDays(-1);
                request.NotAfter = DateTime.Now.AddYears(validYears);
                request.X509Extensions.Add(keyUsage);
                request.X509Extensions.Add(enhancedKeyUsage);
                request.X509Extensions.Add(alternativeNames);
                request.HashAlgorithm = hashAlgorithm;
                // Encode runs only after every property and extension above is set, so it encodes
                // the finished request.
                request.Encode();

                var enrollment = new CX509Enrollment();
                enrollment.InitializeFromRequest(request);
                enrollment.CertificateFriendlyName = friendlyName;
                string certificateText = enrollment.CreateRequest(EncodingType.XCN_CRYPT_STRING_BASE64);
                // For a self-signed request the created text is already the certificate, so
                // InstallResponse installs it as its own response; AllowUntrustedCertificate is
                // needed because no trusted authority issued it.
                enrollment.InstallResponse(InstallResponseRestrictionFlags.AllowUntrustedCertificate, certificateText, EncodingType.XCN_CRYPT_STRING_BASE64, string.Empty);

                // Only the end-entity certificate and its key go into the PFX, under an empty
                // password that the next line passes back when opening it.
                string pfx = enrollment.CreatePFX(string.Empty, PFXExportOptions.PFXExportEEOnly, EncodingType.XCN_CRYPT_STRING_BASE64);
                // MachineKeySet keeps the loaded key in the machine context like the installed
                // one, and Exportable lets callers export it again.
                var certificate = new X509Certificate2(Convert.FromBase64String(pfx), string.Empty, X509KeyStorageFlags.Exportable | X509KeyStorageFlags.MachineKeySet);
                try
                {
                    certificate.FriendlyName = friendlyName;
                }
                catch (PlatformNotSupportedException)
                {
                    // Mono cannot name a certificate object; the enrollment named the stored copy.
                }

                message = friendlyName;
                return certificate;
            }
            catch (CryptographicException ex)
            {
                message = ex.Message;
            }
            catch (COMException ex)
            {
                message = ex.Message;
            }
            catch (ArgumentException ex)
            {
                message = ex.Message;
            }
            catch (InvalidOperationException ex)
            {
                message = ex.Message;
            }

            // Reached only after one of the four caught exception types; an exception of any other
            // type leaves the method uncaught.
            return null;
        }
    }
}
