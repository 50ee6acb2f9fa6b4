/*
 * IIS settings for the install. They default to the Default Web Site on port 443, with no
 * certificate name and certificate mismatch not suppressed.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    public class IisInstallSettings
    {
        private const string IisDefaultWebSite = "Default Web Site";
        private const int SSLDefaultPort = 443;
 
        public IisInstallSettings()
        {
            Website = IisDefaultWebSite;
            HttpsPort = SSLDefaultPort;
            SuppressCertificateMismatch = false;
        }

        public string Website { get; set; }

        public int HttpsPort { get; set; }
        
        public string CertificateName { get; set; }

        public bool SuppressCertificateMismatch { get; set; }
    }
}
