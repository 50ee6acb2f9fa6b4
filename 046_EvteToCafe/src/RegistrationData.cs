/*
 * Keeps a component's registration settings as a string-to-string dictionary under fixed keys, and
 * its typed getters parse the stored strings again on every read. ReadRegistrationDataFromFile
 * deserializes a file and swaps the stored certificate name for a base64 PFX string. It gets that
 * certificate from the WellaNor Certificates helper. StoreRegistrationDataInFile does the reverse:
 * it writes only the certificate's subject name and puts the certificate into the store. The
 * mutators write straight into the dictionary, and the trusted thumbprints are kept as one
 * comma-separated string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Security.Cryptography.X509Certificates;
using WellaNor.Common;
using WellaNor.Common.Utils;

namespace EvteTo.Cafe
{
    public class RegistrationData
    {
        /// <summary>
        /// These strings are the dictionary keys and so also the keys in the registration file;
        /// renaming one stops existing files from being read back by the getters.
        /// </summary>
        private const string SolutionUserUuidPropertyName = "SolutionUserGUID";
        private const string ComponentRegistryUrlPropertyName = "Installation.Cafe.ComponentRegistryUrl";
        private const string TenantIdPropertyName = "Installation.Cafe.TenantId";
        private const string SolutionUserCertPropertyName = "Installation.Cafe.SolutionUserCert";
        private const string ComponentRegistryIdPropertyName = "Installation.Cafe.ComponentRegistryId";
        private const string TrustedRemoteCertificatesPropertyName = "Installation.Cafe.TrustedRemoteCertificates";

        //--------------------------------------------------
        // constructors

        public RegistrationData()
        {
            this.cafeData = new Dictionary<String, String>();
        }

        public RegistrationData(RegistrationData regData)
        {
            // Copies the entries, so later writes to either object do not show in the other.
            this.cafeData = new Dictionary<String, String>(regData.cafeData);
        }

        protected RegistrationData(Dictionary<String, String> rawData)
        {
            // Keeps the given dictionary itself without copying it; ReadRegistrationDataFromFile
            // hands over one it no longer uses.
            this.cafeData = rawData;
        }

        //--------------------------------------------------
        // accessors

        public Uri ComponentRegistryUrl
        {
            get
            {
                // Throws KeyNotFoundException until SetComponentRegistryInfo has stored a value,
                // and UriFormatException if the stored text is not a valid URI.
                return new Uri(this.cafeData[ComponentRegistryUrlPropertyName]);
            }
        }

        public string TenantId
        {
            get
            {
                return this.cafeData[TenantIdPropertyName];
            }
        }

        public X509Certificate2 SolutionUserCertificate
        {
            get
            {
                // Each read decodes the base64 again and builds a new X509Certificate2, so two
                // reads give two separate objects.
                if (this.cafeData.ContainsKey(SolutionUserCertPropertyName))
                    return ConvertCertStringToCertificate(this.cafeData[SolutionUserCertPropertyName]);

                return null;
            }
        }

        public string SolutionUserCertificateAsString
        {
            get
            {
                if (this.cafeData.ContainsKey(SolutionUserCertPropertyName))
                    return this.cafeData[SolutionUserCertPropertyName];

                return null;
            }
        }


        public Guid ComponentRegistryId
        {
            get
            {
                // Throws KeyNotFoundException until AddSolutionInfo has run, and FormatException
                // if the text is not a GUID.
                return new Guid(this.cafeData[ComponentRegistryIdPropertyName]);
            }
        }

        public Guid SolutionUserId
        {
            get
            {
                return new Guid(this.cafeData[SolutionUserUuidPropertyName]);
            }
        }

        public ISet<byte[]> TrustedRemoteCertificateHashes
        {
            get
            {
                string trustedRemoteCertificates;
                IEnumerable<byte[]> trustedCertThumbprintEnumerable;

                if (this.cafeData.TryGetValue(TrustedRemoteCertificatesPropertyName, out trustedRemoteCertificates))
                {
                    // One entry per comma: "0A1B,FF" yields two arrays, {0x0A,0x1B} and {0xFF}.
                    var thumbprints = trustedRemoteCertificates.Split(',');
                    // Select is lazy; the hex is parsed only when the HashSet constructor
                    // enumerates it.
                    trustedCertThumbprintEnumerable = thumbprints.Select(s => SoapHexBinary.Parse(s).Value);
                    return new HashSet<byte[]>(trustedCertThumbprintEnumerable);
                }

                return new HashSet<byte[]>();
            }
        }

        public string TrustedRemoteCertificateHashesAsString
        {
            get
            {
                string trustedRemoteCertificates;
                if (this.cafeData.TryGetValue(TrustedRemoteCertificatesPropertyName, out trustedRemoteCertificates))
                {
                    return trustedRemoteCertificates;
                }

                // Returns an empty string rather than null when no thumbprints are stored.
                return string.Empty;
            }
        }

        public static X509Certificate2 ConvertCertStringToCertificate(string certRawData)
        {
            byte[] rawData = System.Convert.FromBase64String(certRawData);
            // The empty password matches the one ConvertCertificateToCertString exports with.
            // Exportable is needed so that AddSolutionInfo or the store step can export the key
            // again.
            return new X509Certificate2(rawData, string.Empty, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
        }

        //--------------------------------------------------
        // static methods

        public static RegistrationData ReadRegistrationDataFromFile(string fileName)
        {

            using (StreamReader reader = new StreamReader(fileName))
            {
                string content = reader.ReadToEnd();
                // In the file the certificate key holds the subject name written by
                // StoreRegistrationDataInFile, not the certificate itself.
                Dictionary<String, String> cafeData = SerializeUtils.DeserializeEntity<Dictionary<String, String>>(content);
                if (cafeData.ContainsKey(SolutionUserCertPropertyName))
                {
                    // The stored name is passed to Certificates.GetCertificates and the first
                    // element is taken.
                    X509Certificate2 priorSolutionUserCert = WellaNor.Common.Certificates.GetCertificates(cafeData[SolutionUserCertPropertyName])[0];
                    if (priorSolutionUserCert != null)
                    {
                        // After this swap, the in-memory dictionary always holds base64 PFX text
                        // under the certificate key, which is what the getters decode.
                        cafeData[SolutionUserCertPropertyName] = ConvertCertificateToCertString(priorSolutionUserCert);
                    }
                    else
                    {
                        throw new InvalidOperationException("Certificate problem");
                    }
                }
                return new RegistrationData(cafeData);
            }
        }

        public void SetComponentRegistryInfo(Uri componentRegistryURL, string tenantId)
        {
            // Stored as text and turned back into a Uri by ComponentRegistryUrl.
            cafeData[ComponentRegistryUrlPropertyName] = componentRegistryURL.ToString();
            cafeData[TenantIdPropertyName] = tenantId;
        }

        public void AddSolutionInfo(X509Certificate solutionUserCertificate, Guid componentServiceId, Guid solutionUserId)
        {
            // The certificate is exported with its key as PFX, so the key must be exportable for
            // this call to work.
            cafeData[SolutionUserCertPropertyName] = ConvertCertificateToCertString(solutionUserCertificate);
            cafeData[ComponentRegistryIdPropertyName] = componentServiceId.ToString();
            cafeData[SolutionUserUuidPropertyName] = solutionUserId.ToString();
        }

        public void AddTrustedThumbprint(string certificateHash)
        {
            string trustedThumbprint = null;

            if (this.cafeData.ContainsKey(TrustedRemoteCertificatesPropertyName))
            {
                trustedThumbprint = this.cafeData[TrustedRemoteCertificatesPropertyName];
            }

            // An absent key starts the list; otherwise the hash is appended after a comma, so "AA"
            // plus "BB" gives "AA,BB". No check for duplicates is made.
            if (trustedThumbprint == null)
            {
                trustedThumbprint = certificateHash;
            }
            else
            {
                trustedThumbprint = trustedThumbprint + ',' + certificateHash;
            }

            this.cafeData[TrustedRemoteCertificatesPropertyName] = trustedThumbprint;
        }

        public void SetTrustedThumbprints(string[] certificateHashes)
        {
            // Replaces the whole list; an empty array stores an empty string.
            this.cafeData[TrustedRemoteCertificatesPropertyName] = string.Join(",", certificateHashes);
        }

        public void StoreRegistrationDataInFile(string fileName)
        {
            // The copy lets the file get the subject name while this object keeps the base64
            // certificate.
            Dictionary<String, String> items = new Dictionary<String, String>(this.cafeData);

            // Before writing out the current registration data, store and replace the solution user cert with just the name
            if (SolutionUserCertificate != null)
            {
                // "CN=solution" becomes "solution"; Replace removes every "CN=" in the subject,
                // not just the leading one.
                items[SolutionUserCertPropertyName] = SolutionUserCertificate.Subject.Replace("CN=", string.Empty);

                // Store entries with this name are removed before the current certificate is
                // added, so the name in the file refers to this certificate.
                Certificates.RemoveCertificates(SolutionUserCertificate.Subject.Replace("CN=", string.Empty));
                Certificates.StoreCertificate(SolutionUserCertificate);
            }

            // Serializes the copy, with the certificate name in place of the base64 text.
            string content = SerializeUtils.SerializeEntity(items);

            // The file is truncated when opened, so it is opened only after the store work and
            // serialization have completed.
            using (StreamWriter writer = new StreamWriter(fileName))
            {
                writer.Write(content);
            }
        }

        private static string ConvertCertificateToCertString(X509Certificate cert)
        {
            // Line breaks are inserted into the base64; Convert.FromBase64String ignores
            // whitespace, so it still round-trips. The empty password (which ConvertCertStringToCertificate
            // gives) makes a PFX that Mono reads back too; without one, Mono writes one it cannot read.
            return System.Convert.ToBase64String(cert.Export(X509ContentType.Pfx, string.Empty), System.Base64FormattingOptions.InsertLineBreaks);
        }

        private readonly Dictionary<String, String> cafeData;
    }
}
