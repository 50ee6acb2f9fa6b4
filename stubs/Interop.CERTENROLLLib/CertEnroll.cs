// Stand-in for the Windows CertEnroll COM library (interop assembly Interop.CERTENROLLLib), which does
// not exist off Windows. Only the members the callers use: it makes a self-signed certificate with
// BouncyCastle, installs it in the machine's personal store and exports it as PFX.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using BcCertificate = Org.BouncyCastle.X509.X509Certificate;

namespace CERTENROLLLib
{
    public enum X500NameFlags { XCN_CERT_NAME_STR_NONE = 0 }
    public enum X509KeySpec { XCN_AT_NONE = 0, XCN_AT_KEYEXCHANGE = 1, XCN_AT_SIGNATURE = 2 }
    public enum X509PrivateKeyUsageFlags { XCN_NCRYPT_ALLOW_USAGES_NONE = 0, XCN_NCRYPT_ALLOW_ALL_USAGES = 0xffffff }
    [Flags] public enum X509PrivateKeyExportFlags { XCN_NCRYPT_ALLOW_EXPORT_NONE = 0, XCN_NCRYPT_ALLOW_EXPORT_FLAG = 1, XCN_NCRYPT_ALLOW_PLAINTEXT_EXPORT_FLAG = 2 }
    public enum ObjectIdGroupId { XCN_CRYPT_HASH_ALG_OID_GROUP_ID = 1 }
    public enum ObjectIdPublicKeyFlags { XCN_CRYPT_OID_INFO_PUBKEY_ANY = 0 }
    public enum AlgorithmFlags { AlgorithmFlagsNone = 0 }
    [Flags] public enum X509KeyUsageFlags
    {
        XCN_CERT_NO_KEY_USAGE = 0,
        XCN_CERT_DIGITAL_SIGNATURE_KEY_USAGE = 0x80,
        XCN_CERT_NON_REPUDIATION_KEY_USAGE = 0x40,
        XCN_CERT_KEY_ENCIPHERMENT_KEY_USAGE = 0x20,
        XCN_CERT_DATA_ENCIPHERMENT_KEY_USAGE = 0x10,
        XCN_CERT_KEY_AGREEMENT_KEY_USAGE = 0x8,
        XCN_CERT_KEY_CERT_SIGN_KEY_USAGE = 0x4,
        XCN_CERT_CRL_SIGN_KEY_USAGE = 0x2
    }
    public enum X509CertificateEnrollmentContext { ContextUser = 1, ContextMachine = 2 }
    public enum EncodingType { XCN_CRYPT_STRING_BASE64 = 1 }
    public enum InstallResponseRestrictionFlags { AllowNone = 0, AllowNoOutstandingRequest = 1, AllowUntrustedCertificate = 2, AllowUntrustedRoot = 4 }
    public enum PFXExportOptions { PFXExportEEOnly = 0, PFXExportChainNoRoot = 1, PFXExportChainWithRoot = 2 }
    public enum AlternativeNameType { XCN_CERT_ALT_NAME_DNS_NAME = 3 }

    public class CX500DistinguishedName
    {
        public string Name { get; private set; }

        /// <summary>
        /// This only stores the text, with no parsing. CertEnroll parses the X.500 string here and
        /// fails on a malformed one. In this stub such a name fails only later, when Encode builds
        /// an X509Name from it.
        /// </summary>
        public void Encode(string name, X500NameFlags flags) { Name = name; }
    }

    public class CX509PrivateKey
    {
        public string ContainerName { get; set; }
        public bool MachineContext { get; set; }
        public string ProviderName { get; set; }
        public int Length { get; set; }
        public X509KeySpec KeySpec { get; set; }
        public X509PrivateKeyUsageFlags KeyUsage { get; set; }
        public X509PrivateKeyExportFlags ExportPolicy { get; set; }
        internal AsymmetricCipherKeyPair KeyPair { get; private set; }

        /// <summary>Generates the RSA key pair of <see cref="Length"/> bits.</summary>
        public void Create()
        {
            var generator = new RsaKeyPairGenerator();
            // The key pair stays only in memory, and a Length of 0 becomes 2048 bits.
            // ProviderName, ContainerName, KeySpec, KeyUsage and ExportPolicy are ignored here,
            // unlike CertEnroll, which creates and persists the key in the named provider's
            // container.
            generator.Init(new KeyGenerationParameters(new SecureRandom(), Length == 0 ? 2048 : Length));
            KeyPair = generator.GenerateKeyPair();
        }
    }

    public class CObjectId
    {
        private static readonly Dictionary<string, string> HashNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "SHA1", "1.3.14.3.2.26" }, { "SHA256", "2.16.840.1.101.3.4.2.1" }, { "SHA384", "2.16.840.1.101.3.4.2.2" }, { "SHA512", "2.16.840.1.101.3.4.2.3" }
        };

        public string Value { get; private set; }
        internal string AlgorithmName { get; private set; }

        public void InitializeFromValue(string value) { Value = value; }

        public void InitializeFromAlgorithmName(ObjectIdGroupId groupId, ObjectIdPublicKeyFlags keyFlags, AlgorithmFlags algFlags, string algorithmName)
        {
            string oid;
            if (!HashNames.TryGetValue(algorithmName, out oid))
            {
                throw new ArgumentException("Unknown hash algorithm " + algorithmName, "algorithmName");
            }

            Value = oid;
            AlgorithmName = algorithmName.ToUpperInvariant();
        }
    }

    /// <summary>The COM collections: Add, Remove by index, Count and the indexer.</summary>
    public abstract class CertEnrollCollection<T> : IEnumerable<T>
    {
        private readonly List<T> items = new List<T>();

        public int Count { get { return items.Count; } }
        public T this[int index] { get { return items[index]; } }
        public void Add(T item) { items.Add(item); }
        public void Remove(int index) { items.RemoveAt(index); }
        public IEnumerator<T> GetEnumerator() { return items.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class CObjectIds : CertEnrollCollection<CObjectId>
    {
    }

    public class CX509Extension
    {
        public bool Critical { get; set; }
        internal string Oid { get; set; }
        internal Asn1Encodable Value { get; set; }
    }

    public class CX509Extensions : CertEnrollCollection<CX509Extension>
    {
    }

    public class CX509ExtensionKeyUsage : CX509Extension
    {
        public void InitializeEncode(X509KeyUsageFlags usageFlags)
        {
            Oid = X509Extensions.KeyUsage.Id;
            Value = new KeyUsage((int)usageFlags);
        }
    }

    public class CX509ExtensionEnhancedKeyUsage : CX509Extension
    {
        public void InitializeEncode(CObjectIds usages)
        {
            Oid = X509Extensions.ExtendedKeyUsage.Id;
            Value = new ExtendedKeyUsage(usages.Select(u => new DerObjectIdentifier(u.Value)).ToArray());
        }
    }

    public class CAlternativeName
    {
        internal GeneralName Name { get; private set; }

        public void InitializeFromString(AlternativeNameType type, string value)
        {
            // CertEnroll numbers the name kinds from 1, GeneralName tags from 0.
            Name = new GeneralName((int)type - 1, value);
        }
    }

    public class CAlternativeNames : CertEnrollCollection<CAlternativeName>
    {
    }

    public class CX509ExtensionAlternativeNames : CX509Extension
    {
        public void InitializeEncode(CAlternativeNames names)
        {
            Oid = X509Extensions.SubjectAlternativeName.Id;
            Value = new GeneralNames(names.Select(n => n.Name).ToArray());
        }
    }

    /// <summary>A self-signed certificate request: Encode() signs the certificate with the private key.</summary>
    public class CX509CertificateRequestCertificate
    {
        public CX509CertificateRequestCertificate()
        {
            X509Extensions = new CX509Extensions();
            // Key usage is marked critical unless the caller removes it from this list.
            CriticalExtensions = new CObjectIds();
            var keyUsage = new CObjectId();
            keyUsage.InitializeFromValue(Org.BouncyCastle.Asn1.X509.X509Extensions.KeyUsage.Id);
            CriticalExtensions.Add(keyUsage);
        }

        public CX500DistinguishedName Subject { get; set; }
        public CX500DistinguishedName Issuer { get; set; }
        public DateTime NotBefore { get; set; }
        public DateTime NotAfter { get; set; }
        public CX509Extensions X509Extensions { get; private set; }
        public CObjectIds CriticalExtensions { get; private set; }
        public CObjectId HashAlgorithm { get; set; }
        internal CX509PrivateKey PrivateKey { get; private set; }
        internal BcCertificate Certificate { get; private set; }

        public void InitializeFromPrivateKey(X509CertificateEnrollmentContext context, CX509PrivateKey privateKey, string templateName)
        {
            // The context and template name are ignored in this stub. CertEnroll applies the given
            // context, and a non-empty template name brings in that template's settings.
            PrivateKey = privateKey;
        }

        public void Encode()
        {
            var generator = new X509V3CertificateGenerator();
            generator.SetSerialNumber(BigInteger.ProbablePrime(120, new Random()));
            generator.SetSubjectDN(new X509Name(Subject.Name));
            generator.SetIssuerDN(new X509Name((Issuer ?? Subject).Name));
            generator.SetNotBefore(NotBefore);
            generator.SetNotAfter(NotAfter);
            generator.SetPublicKey(PrivateKey.KeyPair.Public);
            var critical = new HashSet<string>(CriticalExtensions.Select(o => o.Value));
            foreach (var extension in X509Extensions)
            {
                generator.AddExtension(extension.Oid, extension.Critical || critical.Contains(extension.Oid), extension.Value);
            }

            var hash = HashAlgorithm == null ? "SHA256" : HashAlgorithm.AlgorithmName;
            Certificate = generator.Generate(new Asn1SignatureFactory(hash + "WITHRSA", PrivateKey.KeyPair.Private));
        }
    }

    /// <summary>Installs the signed certificate with its key and exports both as PFX.</summary>
    public class CX509Enrollment
    {
        private CX509CertificateRequestCertificate request;

        public string CertificateFriendlyName { get; set; }

        public void InitializeFromRequest(CX509CertificateRequestCertificate request)
        {
            this.request = request;
        }

        /// <summary>For a self-signed request the "request" is the certificate itself.</summary>
        public string CreateRequest(EncodingType encoding)
        {
            return Convert.ToBase64String(request.Certificate.GetEncoded());
        }

        /// <summary>Adds the certificate, with its private key, to the personal store of the machine (or user).</summary>
        public void InstallResponse(InstallResponseRestrictionFlags restrictions, string response, EncodingType encoding, string password)
        {
            // The restriction flags and the password are ignored here. So the certificate is added
            // to the store without the trust checks that CertEnroll makes on a response, which the
            // Allow flags exist to relax.
            var certificate = new X509Certificate2(Convert.FromBase64String(ExportPfx(response, string.Empty)), string.Empty,
                X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet |
                (request.PrivateKey.MachineContext ? X509KeyStorageFlags.MachineKeySet : X509KeyStorageFlags.UserKeySet));
            var store = new X509Store(StoreName.My, request.PrivateKey.MachineContext ? StoreLocation.LocalMachine : StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            try
            {
                store.Add(certificate);
            }
            finally
            {
                store.Close();
            }
        }

        public string CreatePFX(string password, PFXExportOptions options, EncodingType encoding)
        {
            // The export options and the encoding are ignored in this stub. Whatever chain option
            // is passed, the PFX holds only this certificate and its private key under the
            // friendly name, or under "certificate" when none is set.
            return ExportPfx(CreateRequest(encoding), password);
        }

        private string ExportPfx(string base64Certificate, string password)
        {
            var certificate = new X509CertificateParser().ReadCertificate(Convert.FromBase64String(base64Certificate));
            var store = new Pkcs12StoreBuilder().Build();
            var alias = string.IsNullOrEmpty(CertificateFriendlyName) ? "certificate" : CertificateFriendlyName;
            var entry = new X509CertificateEntry(certificate);
            store.SetKeyEntry(alias, new AsymmetricKeyEntry(request.PrivateKey.KeyPair.Private), new[] { entry });
            using (var stream = new MemoryStream())
            {
                store.Save(stream, (password ?? string.Empty).ToCharArray(), new SecureRandom());
                return Convert.ToBase64String(stream.ToArray());
            }
        }
    }
}
