/*
 * Reads a license from an XML stream, verifies it, and exposes its product attributes as typed
 * values. Initialize drives the flow: it deserializes the stream, checks the RSA signature against
 * a public key held as an embedded resource, and compares the product name and version with the
 * ones given to the constructor. Each failure throws XmlLicenseException with a reason. The other
 * properties read XmlLicense, so Initialize must run first; numeric getters give -1 and TimeSpan
 * getters null when an attribute is missing or does not parse.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using System.Linq;
using System.Globalization;

namespace WellaNor.LicensingModel
{
   /// <summary>
   /// Reason stored on XmlLicenseException; NoFailure is also the value left on an exception built
   /// without a reason.
   /// </summary>
   public enum XmlLicenseFailureReason
   {
      NoFailure = 0,
      InvalidSignature = 1,
      ProductMismatch = 2,
      InvalidLicenseXml = 3
   }

   public class XmlLicenseWrapper
   {
      private const int KeySize = 2048; // The RSA key size that was used to sign the license //
      private const string KeyResourceName = "WellaNor.LicensingModel.publickey.xml"; // The embedded resource name for the key //

      public XmlLicenseWrapper(string productName, string productVersion)
      {
         this.ProductName = productName;
         this.ProductVersion = productVersion;
      }

      public wellaNorLicense XmlLicense { get; private set; }

      public string ProductName { get; private set; }

      public string ProductVersion { get; private set; }

      public string ProductType
      {
         get { return this.XmlLicense.product.type; }
      }

      public string CompanyName
      {
         get { return this.XmlLicense.product.company; }
      }

      /// <summary>
      /// Parses with the current culture, while LicenseExpired and ExpirationDate parse with the
      /// invariant culture, so a culture-specific date can pass here and still fail to parse there.
      /// </summary>
      public bool HasExpirationDate
      {
         get
         {
            DateTime dt;
            return DateTime.TryParse(this.XmlLicense.product.expires, out dt);
         }
      }

      /// <summary>
      /// Reads the same attribute as CompanyName, but an absent company gives an empty string
      /// instead of null.
      /// </summary>
      public string Company
      {
         get { return this.XmlLicense.product.company ?? String.Empty; }
      }

      /// <summary>
      /// Compares local time with the parsed value; a date without a time part parses to midnight,
      /// so the license reads as expired from the start of that day.
      /// </summary>
      public bool LicenseExpired
      {
         get
         {
            if (!this.HasExpirationDate)
               return false;

            return DateTime.Now > DateTime.Parse(this.XmlLicense.product.expires, CultureInfo.InvariantCulture);
         }
      }

      /// <summary>
      /// A missing attribute or text such as "ten" fails TryParse and yields -1, so callers can
      /// tell an absent count from a stated 0; the socket and average counts below follow the same
      /// rule.
      /// </summary>
      public int UserLicenseCount
      {
         get
         {
            int total;
            if (int.TryParse(this.XmlLicense.product.user, out total))
               return total;

            return -1;
         }
      }

      public int VirtualSocketLicenseCount
      {
         get
         {
            int total;
            if (int.TryParse(this.XmlLicense.product.virtualSocket, out total))
               return total;

            return -1;
         }
      }

      public int PhysicalSocketLicenseCount
      {
         get
         {
            int total;
            if (int.TryParse(this.XmlLicense.product.physicalSocket, out total))
               return total;

            return -1;
         }
      }

      /// <summary>
      /// Returns null only for a null or empty attribute; any other text goes to DateTime.Parse,
      /// which throws FormatException if the invariant culture cannot read it.
      /// </summary>
      public DateTime? ExpirationDate
      {
         get
         {
            if (String.IsNullOrEmpty(XmlLicense.product.expires))
               return null;

            return DateTime.Parse(this.XmlLicense.product.expires, CultureInfo.InvariantCulture);
         }
      }

      public int AverageVirtualDesktopsPerTimeSpan
      {
         get
         {
            int total;
            if (int.TryParse(this.XmlLicense.product.averageVirtualDesktopsPerTimeSpan, out total))
               return total;

            return -1;
         }
      }

      public int AverageVirtualServersPerTimeSpan
      {
         get
         {
            int total;
            if (int.TryParse(this.XmlLicense.product.averageVirtualServersPerTimeSpan, out total))
               return total;

            return -1;
         }
      }

      public int AverageCloudMachinesPerTimeSpan
      {
         get
         {
            int total;
            if (int.TryParse(this.XmlLicense.product.averageCloudMachinesPerTimeSpan, out total))
               return total;

            return -1;
         }
      }

      public int AveragePhysicalMachinesPerTimeSpan
      {
         get
         {
            int total;
            if (int.TryParse(this.XmlLicense.product.averagePhysicalMachinesPerTimeSpan, out total))
               return total;

            return -1;
         }
      }

      public int AverageServerMachinesPerTimeSpan
      {
         get
         {
            int total;
            if (int.TryParse(this.XmlLicense.product.averageServerMachinesPerTimeSpan, out total))
               return total;

            return -1;
         }
      }

      public int AverageWorkstationMachinesPerTimeSpan
      {
         get
         {
            int total;
            if (int.TryParse(this.XmlLicense.product.averageWorkstationMachinesPerTimeSpan, out total))
               return total;

            return -1;
         }
      }

      /// <summary>
      /// TimeSpan.TryParse uses the current culture; "1.02:00:00" gives one day and two hours,
      /// while absent or unreadable text gives null, as in the TimeSpan getters below.
      /// </summary>
      public TimeSpan? VirtualDesktopsTimeSpan
      {
         get
         {
            TimeSpan ts;
            if (TimeSpan.TryParse(this.XmlLicense.product.virtualDesktopsTimeSpan, out ts))
               return ts;

            return null;
         }
      }

      public TimeSpan? VirtualServersTimeSpan
      {
         get
         {
            TimeSpan ts;
            if (TimeSpan.TryParse(this.XmlLicense.product.virtualServersTimeSpan, out ts))
               return ts;

            return null;
         }
      }

      public TimeSpan? CloudMachinesTimeSpan
      {
         get
         {
            TimeSpan ts;
            if (TimeSpan.TryParse(this.XmlLicense.product.cloudMachinesTimeSpan, out ts))
               return ts;

            return null;
         }
      }

      public TimeSpan? PhysicalMachinesTimeSpan
      {
         get
         {
            TimeSpan ts;
            if (TimeSpan.TryParse(this.XmlLicense.product.physicalMachinesTimeSpan, out ts))
               return ts;

            return null;
         }
      }

      public TimeSpan? ServerMachinesTimeSpan
      {
         get
         {
            TimeSpan ts;
            if (TimeSpan.TryParse(this.XmlLicense.product.serverMachinesTimeSpan, out ts))
               return ts;

            return null;
         }
      }

      public TimeSpan? WorkstationMachinesTimeSpan
      {
         get
         {
            TimeSpan ts;
            if (TimeSpan.TryParse(this.XmlLicense.product.workstationMachinesTimeSpan, out ts))
               return ts;

            return null;
         }
      }

      /// <summary>
      /// XmlLicense is assigned before the checks, so after a failed check it still holds the
      /// parsed data, and CheckSignature leaves its signature field empty. The product check runs
      /// last, so an edited product name surfaces as InvalidSignature rather than ProductMismatch.
      /// </summary>
      public void Initialize(Stream xmlStream)
      {
         this.XmlLicense = LoadFromXML(xmlStream);

         CheckSignature(this.XmlLicense);

         CheckProduct(this.XmlLicense, this.ProductName, this.ProductVersion);
      }

      /// <summary>
      /// A null productName or productVersion skips that comparison; matching is ordinal and
      /// ignores case, so "Suite" matches "SUITE". A license with no product element counts as a
      /// mismatch.
      /// </summary>
      private static void CheckProduct(wellaNorLicense license, string productName, string productVersion)
      {
         if (license.product == null)
            throw new XmlLicenseException(XmlLicenseFailureReason.ProductMismatch);

         if (productName != null && !String.Equals(license.product.name, productName, StringComparison.OrdinalIgnoreCase))
            throw new XmlLicenseException(XmlLicenseFailureReason.ProductMismatch);

         if (productVersion != null && !String.Equals(license.product.version, productVersion, StringComparison.OrdinalIgnoreCase))
            throw new XmlLicenseException(XmlLicenseFailureReason.ProductMismatch);
      }

      /// <summary>
      /// Returns the first feature whose text equals featureName exactly, case included, or null if
      /// none does. When the XML has no feature elements the array is null and FirstOrDefault
      /// throws ArgumentNullException.
      /// </summary>
      public wellaNorLicenseProductFeature GetFeature(string featureName)
      {
         return this.XmlLicense.product.feature.FirstOrDefault(f => f.Value.Equals(featureName));
      }

      /// <summary>
      /// Any deserialization error, such as malformed XML or a root element in another namespace,
      /// is replaced by InvalidLicenseXml and the original exception is dropped.
      /// </summary>
      private static wellaNorLicense LoadFromXML(Stream xmlStream)
      {
         try
         {
            XmlSerializer s = new XmlSerializer(typeof(wellaNorLicense));

            return (wellaNorLicense)s.Deserialize(xmlStream);
         }
         catch (Exception)
         {
            throw new XmlLicenseException(XmlLicenseFailureReason.InvalidLicenseXml);
         }
      }

      /// <summary>
      /// The signature covers the license as it serializes with an empty signature element, so the
      /// signer must have produced exactly those bytes. Convert.FromBase64String throws
      /// FormatException for text that is not Base64, and that exception is not turned into
      /// XmlLicenseException.
      /// </summary>
      private static void CheckSignature(wellaNorLicense license)
      {
         string keyXml = GetEmbeddedKey();

         string signatureText = license.signature;
         license.signature = string.Empty;
         byte[] payloadBytes = ConvertLicenseToByteArray(license);

         if (!IsSignatureValid(payloadBytes, Convert.FromBase64String(signatureText), keyXml, KeySize))
            throw new XmlLicenseException(XmlLicenseFailureReason.InvalidSignature);
      }

      /// <summary>
      /// Rebuilds the exact text that was signed; element order, indentation and namespace
      /// declarations are all part of the payload, so changing these settings makes every existing
      /// signature fail.
      /// </summary>
      private static byte[] ConvertLicenseToByteArray(wellaNorLicense license)
      {
         XmlSerializer serializer = new XmlSerializer(typeof(wellaNorLicense));
         StringBuilder sb = new StringBuilder();
         XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
         // Mapping the empty prefix to the empty namespace stops the serializer adding xmlns:xsi
         // and xmlns:xsd declarations, which would alter the bytes.
         ns.Add(string.Empty, string.Empty);
         XmlWriterSettings settings = new XmlWriterSettings();
         settings.Encoding = Encoding.Unicode;
         settings.Indent = true;
         using (XmlWriter xwriter = XmlWriter.Create(sb, settings))
         {
            serializer.Serialize(xwriter, license, ns);
         }

         // The writer targets a StringBuilder, so the text is a .NET string; Encoding.Unicode
         // turns it into UTF-16 little-endian bytes with no byte-order mark.
         return Encoding.Unicode.GetBytes(sb.ToString());
      }

      /// <summary>
      /// Checks that the license content is signed with the given key.
      /// </summary>
      /// <param name="payload">Content that is supposedly signed.</param>
      /// <param name="signature">Signature</param>
      /// <param name="xmlKey">XML-formatted key.</param>
      /// <param name="keySize">Size of the key that was used to sign the payload.</param>
      /// <returns>True if the signature matches the payload.</returns>
      private static bool IsSignatureValid(byte[] payload, byte[] signature, string xmlKey, int keySize)
      {
         // FromXmlString replaces the key created for keySize with the embedded public key;
         // VerifyData hashes the payload with SHA-1 and checks a PKCS#1 v1.5 signature, returning
         // false on a mismatch.
         using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(keySize))
         {
            using (SHA1CryptoServiceProvider hasher = new SHA1CryptoServiceProvider())
            {
               rsa.FromXmlString(xmlKey);

               return rsa.VerifyData(payload, hasher, signature);
            }
         }
      }

      /// <summary>
      /// Reads from the assembly that holds this class, not the caller's; the resource text must be
      /// in the XML key format that FromXmlString accepts.
      /// </summary>
      private static string GetEmbeddedKey()
      {
         Assembly asm = Assembly.GetExecutingAssembly();

         using (StreamReader reader = new StreamReader(asm.GetManifestResourceStream(KeyResourceName)))
         {
            return reader.ReadToEnd();
         }
      }
   }
}
