/*
 * File helpers for an installer. They move, copy and back up files, reporting failure through a
 * boolean return and an out message instead of exceptions. They also strip characters that are
 * invalid in file names, compare a local file with a remote copy by size and ETag, and copy a text
 * file while swapping one version string for another. The CreateFileBackup overloads only build
 * the backup name and delegate to CopyFile.
 */
#define CODE_ANALYSIS

using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using EvteTo.RaldaVik.Utilities;

namespace EvteTo.RaldaVik.Installation.Common
{
    public static class FileOperationsHelper
    {
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "3#")]
        public static bool MoveFile(string sourceFileName, string targetFileName, bool overwrite, out string errorMessage)
        {
            bool rtn = false;
            errorMessage = string.Empty;
            // A missing source gives false plus a formatted "does not exist" message, without
            // trying the move.
            if (File.Exists(sourceFileName))
            {
                try
                {
                    if (File.Exists(targetFileName))
                    {
                        // With overwrite false and an existing target, File.Move throws
                        // IOException, which is caught and returned as the message.
                        if (overwrite)
                        {
                            File.Delete(targetFileName);
                        }
                    }

                    File.Move(sourceFileName, targetFileName);
                    rtn = true;
                }
                catch (Exception ex)
                {
                    errorMessage = ex.Message;
                }
            }
            else
            {
                errorMessage = string.Format(CultureInfo.CurrentUICulture, CommonStrings.FileDoesNotExist, sourceFileName);
            }

            return rtn;
        }

        public static string CleanFileName(string fileName)
        {
            // Removes every occurrence of each character the platform rejects in file names; on
            // Windows "a:b?.txt" becomes "ab.txt".
            return Path.GetInvalidFileNameChars()
                         .Aggregate(fileName, (current, c) => current.Replace(c.ToString(), string.Empty));
        }

        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "3#")]
        public static bool CreateFileBackup(string fileName, string version, bool overwrite, out string errorMessage)
        {
            string backupFileName;
            // "app.config" becomes "app.config.bak" with no version, or "app.config.bak-6.2" with
            // version "6.2".
            if (string.IsNullOrEmpty(version))
            {
                backupFileName = string.Format(CultureInfo.InvariantCulture, "{0}.bak", fileName);
            }
            else
            {
                backupFileName = string.Format(CultureInfo.InvariantCulture, "{0}.bak-{1}", fileName, version.ToString());
            }

            return CopyFile(fileName, backupFileName, overwrite, out errorMessage);
        }

        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "1#")]
        public static bool CreateFileBackup(string fileName, out string errorMessage)
        {
            // This overload overwrites an existing backup.
            return CreateFileBackup(fileName, string.Empty, true, out errorMessage);
        }

        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "2#")]
        public static bool CreateFileBackup(string fileName, bool overwrite, out string errorMessage)
        {
            return CreateFileBackup(fileName, string.Empty, overwrite, out errorMessage);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "3#")]
        public static bool CopyFile(string sourceFileName, string targetFileName, bool overwrite, out string errorMessage)
        {
            bool rtn = false;
            errorMessage = string.Empty;
            // Unlike MoveFile, a missing source returns false with errorMessage left empty.
            if (File.Exists(sourceFileName))
            {
                try
                {
                    File.Copy(sourceFileName, targetFileName, overwrite);
                    rtn = true;
                }
                catch (Exception ex)
                {
                    errorMessage = ex.Message;
                }
            }
            return rtn;
        }

        public static bool CheckRemoteFileForConsistency(Uri remoteFileUrl, FileInfo localFile, RemoteCertificateValidationCallback certificateValidator)
        {
            // Any null argument returns false without sending a request.
            if (remoteFileUrl != null && localFile != null && certificateValidator != null)
            {
                HttpWebRequest request = WebRequest.Create(remoteFileUrl) as HttpWebRequest;
                // HEAD fetches only the headers; the validator applies to this request alone.
                request.Method = "HEAD";
                request.ServerCertificateValidationCallback = certificateValidator;

                // GetResponse throws WebException for error status codes, and it is not caught
                // here.
                using (WebResponse response = request.GetResponse())
                {
                    // The MD5 hash is computed only when the sizes match. A response without a
                    // Content-Length reports -1, which never equals a file length, so it yields
                    // false.
                    if (response.ContentLength == localFile.Length)
                    {
                        // Etag header sends MD5 hash
                        string localMd5 = CommonUtilityHelper.CalculateMD5Checksum(localFile.FullName);
                        string remoteMd5 = response.Headers.Get("ETag");

                        return localMd5.EqualsIgnoringCase(remoteMd5);
                    }
                }
            }

            return false;
        }

        public static void CopyFileReplaceVersion(string sourceFileName, string targetFileName, string sourceVersion, string targetVersion, bool overwrite)
        {
            // If the file doesn't exist, exit silently
            if (File.Exists(sourceFileName))
            {
                string sourceFileText = File.ReadAllText(sourceFileName);
                // Replaces every occurrence; a null or empty sourceVersion makes String.Replace
                // throw before anything is written.
                sourceFileText = sourceFileText.Replace(sourceVersion, targetVersion);
                // Only write out to the target file is the overwrite flag has been set
                // or the target file doesn't exist
                if (!File.Exists(targetFileName) || overwrite)
                {
                    File.WriteAllText(targetFileName, sourceFileText);
                }
            }
        }
    }
}
