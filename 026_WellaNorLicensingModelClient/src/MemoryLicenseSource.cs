using System.IO;
using WellaNor.LicensingModel;

namespace WellaNor.Licensing.Model.Client
{
    /// <summary>
    /// Defines a class for in-memory xml license source.
    /// </summary>
    internal class MemoryLicenseSource : LicenseSource
    {
        #region Private Members

        /// <summary>
        /// License stream.
        /// </summary>
        private Stream licenseStream;

        #endregion

        #region Constructors
        
        /// <summary>
        /// Initializes a new instance of the <see cref="MemoryLicenseSource"/> class.
        /// </summary>
        /// <param name="productName">Product name.</param>
        /// <param name="productVersion">Product version.</param>
        /// <param name="stream">License stream.</param>
        public MemoryLicenseSource(string productName, string productVersion, Stream stream)
        {
            licenseStream = stream;
            ProductName = productName;
            ProductVersion = productVersion;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether this instance is the latest.
        /// </summary>
        /// <value><c>true</c> if this instance is the latest; otherwise, <c>false</c>.</value>
        public override bool IsLatest { get; protected set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Called when the license source is about to be disposed.
        /// </summary>
        public override void Dispose()
        {            
        }

        /// <summary>
        /// Loads the license.
        /// </summary>
        public override void LoadLicense()
        {
            try
            {
                // These flags are set before loading, so they stay set even when loading fails;
                // callers read LicenseInitializationException to tell a failed load from a good
                // one.
                LicenseInitializationException = null;
                Initialized = true;
                IsLatest = true;

                // Only InvalidLicenseException is caught above; LoadLicenseFromStream converts
                // every XmlLicenseException into one.
                XmlLicenseWrapper lic = LoadLicenseFromStream(licenseStream, ProductName, ProductVersion);

                // LicenseWrapper is assigned only after a successful load; on failure it keeps
                // whatever value it had before.
                LicenseWrapper = lic;
            }
            catch (InvalidLicenseException e)
            {
                // The exception is recorded for later callers and then rethrown unchanged, so the
                // immediate caller still sees the failure.
                LicenseInitializationException = e;
                throw;
            }
        }

        /// <summary>
        /// Loads the license from stream.
        /// </summary>
        private static XmlLicenseWrapper LoadLicenseFromStream(Stream stream, string productName, string productVersion)
        {
            XmlLicenseWrapper lic = null;

            try
            {
                // The wrapper is created outside Initialize so the ProductMismatch branch can read
                // the license's own product name and version from lic.
                lic = new XmlLicenseWrapper(productName, productVersion);
                lic.Initialize(stream);
            }
            catch (XmlLicenseException ex)
            {
                switch (ex.FailureReason)
                {
                    case XmlLicenseFailureReason.InvalidLicenseXml:
                        {                            
                            // Reset error message to something more human readable.
                            throw new InvalidLicenseException(LicenseFailureReason.InvalidLicenseFile, string.Empty, ex.Message);
                        }

                    case XmlLicenseFailureReason.InvalidSignature:
                        {
                            // Reset error message to something more human readable.
                            throw new InvalidLicenseException(LicenseFailureReason.InvalidSignature);
                        }

                    case XmlLicenseFailureReason.ProductMismatch:
                        {
                            // Reset error message to something more human readable.
                            throw new InvalidLicenseException(LicenseFailureReason.ProductMismatch, lic.XmlLicense.product.name, lic.XmlLicense.product.version, productName, productVersion);
                        }
                    
                    // Any other XML failure reason is reported as an invalid license file with the
                    // original message.
                    default:
                        throw new InvalidLicenseException(LicenseFailureReason.InvalidLicenseFile, string.Empty, ex.Message);
                }                             
            }

            return lic;
        }

        #endregion
    }
}
