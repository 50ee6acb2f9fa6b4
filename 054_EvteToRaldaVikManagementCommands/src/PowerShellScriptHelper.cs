/*
 * Fetches a named PowerShell script and its checksum file from a management endpoint into fresh
 * temp files, then compares the script's MD5 hash with the value held in the checksum file.
 * DownloadFiles fills a PowerShellScriptFiles with both local paths, and VerifyChecksum reads
 * those same paths. DownloadFiles must therefore run first. Both downloads check the server
 * certificate against the endpoint thumbprint from PowerShellScriptParameters.
 */
namespace EvteTo.RaldaVik.Management.Commands.ExecutePowerShellScript.Helper
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Net;
    using System.Net.Security;
    using System.Security.Cryptography;
    using System.Xml;
    using EvteTo.RaldaVik.Installation.Common;
    using EvteTo.RaldaVik.Utilities;

    /// <summary>
    /// PowerShell script helper
    /// </summary>
    public static class PowerShellScriptHelper
    {
        /// <summary>
        /// Serves both as the file extension for the downloaded checksum file and as the XML
        /// element name GetExpectedChecksum searches for.
        /// </summary>
        private const string MD5TAG = "MD5";
        private const string POWERSHELLEXT = "ps1";

        /// <summary>
        /// Downloads the specified script
        /// </summary>
        /// <param name="parameters">The parameters containing things like script name and address</param>
        /// <returns>The downloaded files</returns>
        public static PowerShellScriptFiles DownloadFiles(PowerShellScriptParameters parameters)
        {
            PowerShellScriptFiles files = new PowerShellScriptFiles();

            Uri vamiBaseUri = SyntaxHelper.GetValidUri(parameters.VamiAddress);

            // First download the PowerShell script
            Uri virtualAppResourcePath = new Uri(CommandConstants.VirtualAppResourceDownloadLocation.FormatString(parameters.ScriptName), UriKind.Relative);
            Uri vamiResourcePath = new Uri(vamiBaseUri, virtualAppResourcePath);
            // One validator is shared by both requests, so the script and the checksum file are
            // accepted only from a server that presents the same thumbprint.
            CertificateValidationHelper certificateValidator = new CertificateValidationHelper(parameters.VamiThumbprint);
            // An error while writing the file yields an empty path here rather than an exception,
            // so ScriptFile can be empty when this method returns.
            files.ScriptFile = DownloadFile(vamiResourcePath, certificateValidator, PowerShellScriptHelper.POWERSHELLEXT);

            // Second download the checksum file
            virtualAppResourcePath = new Uri(CommandConstants.VirtualAppResourceDownloadLocation.FormatString(parameters.ChecksumFileName), UriKind.Relative);
            vamiResourcePath = new Uri(vamiBaseUri, virtualAppResourcePath);
            files.ChecksumFile = DownloadFile(vamiResourcePath, certificateValidator, PowerShellScriptHelper.MD5TAG);

            return files;
        }

        /// <summary>
        /// Calculates the checksum of a file
        /// </summary>
        /// <param name="files">The files containing the script and expected checksum</param>
        /// <returns>The actual file checksum</returns>
        public static string CalculateChecksum(PowerShellScriptFiles files)
        {
            string checksum = null;
            using (var md5 = MD5.Create())
            {
                using (var stream = File.OpenRead(files.ScriptFile))
                {
                    // BitConverter produces dash-separated pairs, e.g. bytes 0x0A,0xFF become
                    // "0A-FF", then "0AFF". The result is a 32-character uppercase hex string.
                    checksum = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty).ToUpperInvariant();
                }
            }

            return checksum;
        }

        /// <summary>
        /// Verifies the checksum of a file
        /// </summary>
        /// <param name="files">The files containing the script and expected checksum</param>
        /// <returns>True if the expected and calculated checkums are the same. False otherwise</returns>
        public static bool VerifyChecksum(PowerShellScriptFiles files)
        {
            // The expected value is normalised the same way, so "0a-ff" in the file matches a
            // calculated "0AFF". If the file has no MD5 element, GetExpectedChecksum returns null
            // and this line throws.
            string expectedChecksum = GetExpectedChecksum(files).Replace("-", string.Empty).ToUpperInvariant();
            string actualChecksum = CalculateChecksum(files).ToUpperInvariant();

            // Plain ordinal comparison, which is enough because both sides are already uppercase
            // with no dashes.
            return expectedChecksum.Equals(actualChecksum);
        }

        /// <summary>
        /// Gets a temporary file name with the given extension
        /// </summary>
        /// <returns>The temporary file name</returns>
        internal static string GetTempFileName(string extension)
        {
            // A random name keeps concurrent downloads apart, e.g. "abc.xyz" becomes "abc.ps1"
            // after the extension change.
            string tempFileName = Path.GetRandomFileName();
            tempFileName = Path.ChangeExtension(tempFileName, extension);
            return Path.Combine(Path.GetTempPath(), tempFileName);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static string DownloadFile(Uri url, CertificateValidationHelper certificateValidator, string extension)
        {
            string localFileName = PowerShellScriptHelper.GetTempFileName(extension);
            var tempPowerShellScriptFile = new FileInfo(localFileName);

            var request = WebRequest.Create(url) as HttpWebRequest;
            // The callback is set on this request only, so the thumbprint check does not affect
            // other connections in the process.
            request.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(certificateValidator.SslValidateCertThumbprintMatch);

            // GetResponse sits outside the try, so connection and certificate failures propagate
            // to the caller instead of producing an empty path.
            using (var response = request.GetResponse())
            {
                try
                {
                    // OpenWrite does not truncate, so a leftover file would keep trailing bytes
                    // from older content.
                    if (tempPowerShellScriptFile.Exists)
                    {
                        tempPowerShellScriptFile.Delete();
                    }

                    var fileContents = response.GetResponseStream();
                    using (var localFile = tempPowerShellScriptFile.OpenWrite())
                    {
                        fileContents.CopyTo(localFile);
                    }
                }
                catch
                {
                    // Any failure during the copy removes the partial file. An error from that
                    // removal is ignored, so the caller only sees the empty path.
                    try
                    {
                        if (tempPowerShellScriptFile.Exists)
                        {
                            tempPowerShellScriptFile.Delete();
                        }
                    }
                    catch
                    {
                        // We don't do anything. Just anyway empty the result which we return
                    }

                    localFileName = string.Empty;
                }
            }

            return localFileName;
        }

        private static string GetExpectedChecksum(PowerShellScriptFiles files)
        {
            string expectedChecksum = null;
            XmlDocument checksumFile = new XmlDocument();
            checksumFile.Load(files.ChecksumFile);
            var md5Nodes = checksumFile.GetElementsByTagName(PowerShellScriptHelper.MD5TAG);
            // When several MD5 elements exist the last one wins. When there are none, the result
            // stays null.
            foreach (XmlNode md5Node in md5Nodes)
            {
                expectedChecksum = md5Node.InnerText;
            }

            return expectedChecksum;
        }
    }
}
