/*
 * Fetches a hotfix archive over HTTPS from a management endpoint into a temporary file, checks it
 * against an MD5 value read from an XML checksum file, and unpacks it.
 * HotfixInstallDownloadParameters picks the first endpoint whose connection verifies as trusted
 * and carries its address and thumbprint. DownloadFiles builds the URL from those, and
 * DownloadFile pins the server certificate to that thumbprint while streaming to disk.
 * HotfixScriptFiles passes paths between the steps; DownloadFiles fills only HotfixZipFile, so
 * ChecksumFile must be set before VerifyChecksum is called.
 */
namespace EvteTo.RaldaVik.Management.Commands.HotfixInstall.Helper
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Net;
    using System.Net.Security;
    using System.Security.Cryptography;
    using System.Xml;
    using EvteTo.RaldaVik.Installation.Common;
    using EvteTo.RaldaVik.Management.Commands.AddInViews;
    using EvteTo.RaldaVik.Utilities;

    public static class DownloadHelper
    {
        private const string MD5TAG = "MD5";
        /// <summary>
        /// Extension given to the temporary file that receives the downloaded archive.
        /// </summary>
        private const string HOTFIXFILEEXT = "patch";

        public static HotfixScriptFiles DownloadFiles(HotfixInstallDownloadParameters parameters)
        {
            HotfixScriptFiles hotfixFiles = new HotfixScriptFiles();
            
            // Download the Hotfix Files
            Uri vamiAddress = SyntaxHelper.GetValidUri(parameters.VamiAddress);
            // The relative resource path is the format string with the file name inserted.
            // Combining it with the endpoint address follows Uri resolution, so any path segment
            // after the address's last slash is replaced.
            Uri relativeLocation = new Uri(CommandConstants.VirtualAppResourceDownloadLocation.FormatString(parameters.HotfixFileName), UriKind.Relative);
            Uri url = new Uri(vamiAddress, relativeLocation);
            // The validator gets the same thumbprint that the endpoint was checked with in the
            // parameters constructor.
            CertificateValidationHelper validator = new CertificateValidationHelper(parameters.VamiThumbprint);
            hotfixFiles.HotfixZipFile = DownloadFile(url, validator, HOTFIXFILEEXT);

            return hotfixFiles;
        }

        public static void ExtractFiles(string zipFilePath, string extractPath)
        {
            // ZipFile throws IOException when an entry would overwrite an existing file, so
            // extractPath should be empty or new.
            ZipFile.ExtractToDirectory(zipFilePath, extractPath);
        }

        public static bool VerifyChecksum(HotfixScriptFiles files)
        {
            // Both sides are normalised to upper-case hex without dashes, so an expected value
            // written as ab-cd-... still matches ABCD.... Surrounding whitespace in the XML text
            // is not trimmed. If the checksum file has no MD5 element, the expected value is null
            // and Replace throws NullReferenceException.
            string expectedChecksum = GetExpectedChecksum(files).Replace("-", string.Empty).ToUpperInvariant();
            string actualChecksum = CalculateChecksum(files).ToUpperInvariant();
            return expectedChecksum.Equals(actualChecksum);
        }

        public static string CalculateChecksum(HotfixScriptFiles files)
        {
            string result = null;
            using (MD5 md5 = MD5.Create())
            {
                using (FileStream fileStream = File.OpenRead(files.HotfixZipFile))
                {
                    // BitConverter gives pairs like AB-CD-..., so removing the dashes yields the
                    // 32-character hex form of the 16-byte hash.
                    result = BitConverter.ToString(md5.ComputeHash(fileStream)).Replace("-", string.Empty).ToUpperInvariant();
                }
            }

            return result;
        }

        public static string GetTempFileName(string extension)
        {
            string fileName = Path.GetRandomFileName();
            // GetRandomFileName returns a name with a random extension, which is replaced here,
            // e.g. abcd1234.xyz becomes abcd1234.patch. Unlike Path.GetTempFileName, nothing is
            // created on disk.
            fileName = Path.ChangeExtension(fileName, extension);
            return Path.Combine(Path.GetTempPath(), fileName);
        }

        static private string GetExpectedChecksum(HotfixScriptFiles files)
        {
            string checksum = null;
            XmlDocument doc = new XmlDocument();
            // A null resolver stops the loader from fetching external DTDs or entities referenced
            // by the checksum file.
            doc.XmlResolver = null;
            doc.Load(files.ChecksumFile);
            XmlNodeList nodelist = doc.GetElementsByTagName(MD5TAG);
            // Every MD5 element overwrites the previous value, so with several the last one in
            // document order is used; with none the method returns null.
            foreach (XmlNode childNode in nodelist)
            {
                checksum = childNode.InnerText;
            }

            return checksum;
        }

        /// <summary>
        /// The temporary file belongs to the caller, who must delete it after use; it is kept after
        /// a successful download.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "extension")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static string DownloadFile(Uri url, CertificateValidationHelper certificateValidator, string extension)
        {
            string temporarytFilePath = GetTempFileName(extension);
            FileInfo tempFile = new FileInfo(temporarytFilePath);
            // The as-cast yields null for a non-HTTP URL. The callback replaces default
            // certificate validation for this request only.
            var webRequest = WebRequest.Create(url) as HttpWebRequest;
            webRequest.ServerCertificateValidationCallback =
                new System.Net.Security.RemoteCertificateValidationCallback(certificateValidator.SslValidateCertThumbprintMatch);
            // GetResponse throws WebException for failed connections and non-success HTTP
            // statuses, before any file is written.
            using (WebResponse webResponse = webRequest.GetResponse())
            {
                try
                {
                    // The name is random, so an existing file is unlikely, but OpenWrite would not
                    // truncate one and would leave old trailing bytes.
                    if (tempFile.Exists)
                    {
                        tempFile.Delete();
                    }

                    Stream responseStream = webResponse.GetResponseStream();
                    using (FileStream fileStream = tempFile.OpenWrite())
                    {
                        responseStream.CopyTo(fileStream);
                    }
                }
                catch
                {
                    // On any failure a partly written file is removed. Errors from that cleanup
                    // are swallowed, so throw re-raises the original exception with its stack.
                    try
                    {
                        if (tempFile.Exists)
                        {
                            tempFile.Delete();
                        }
                    }
                    catch
                    {
                    }

                    throw;
                }
            }

            return temporarytFilePath;
        }
    }

    /// <summary>
    /// Resolves the download inputs from command parameters and the execution context. Construction
    /// throws InvalidOperationException when no endpoint is trusted.
    /// </summary>
    public class HotfixInstallDownloadParameters
    {
        private const string HOTFIXNAME = "HotfixName";
        private const string HOTFIXFILENAME = "HotfixFileName";
        private const string HOTFIXDOWNLOADLOCATION = "HotfixDownloadLocation";

        public HotfixInstallDownloadParameters(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            string hotfixFileName = parameters.GetValue(HOTFIXFILENAME);
            ManagementEndpoint firstAvailableEndpoint = GetFirstAvailableEndpointFromContext(context);

            // HotfixFileName stays null when the parameter is absent.
            if (hotfixFileName != null)
            {
                this.HotfixFileName = hotfixFileName;
            }
            
            this.HotfixDownloadLocation = parameters.GetValue(HOTFIXDOWNLOADLOCATION);
            this.VamiAddress = firstAvailableEndpoint.Address;
            this.VamiThumbprint = firstAvailableEndpoint.Thumbprint;
        }

        public string HotfixFileName { get; set; }
        
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Vami")]
        public string VamiAddress { get; set; }
        
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Vami")]
        public string VamiThumbprint { get; set; }

        public string HotfixDownloadLocation { get; set; }

        private static ManagementEndpoint GetFirstAvailableEndpointFromContext(IExecutionContext context)
        {
            ManagementEndpoint alternativeEndpoint = context.AlternativeEndpoint;
            // The alternative endpoint is always tried first; context.Endpoints are then checked
            // in order, and the first that verifies wins.
            if (ConnectivityValidationHelper.VerifyConnectionIsTrusted(alternativeEndpoint.Address, context.AlternativeEndpoint.Thumbprint).IsSuccessful)
            {
                return context.AlternativeEndpoint;
            }

            foreach (ManagementEndpoint ep in context.Endpoints)
            {
                if (ConnectivityValidationHelper.VerifyConnectionIsTrusted(ep.Address, ep.Thumbprint).IsSuccessful)
                {
                    return ep;
                }
            }

            throw new InvalidOperationException(HotixInstallStrings.NoValidEndpointsFoundMessage);
        }
    }

    public class HotfixScriptFiles
    {
        public string HotfixZipFile { get; set; }

        public string ChecksumFile { get; set; }
    }
}
