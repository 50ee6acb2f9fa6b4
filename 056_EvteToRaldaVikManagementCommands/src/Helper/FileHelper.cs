using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.IO.Compression;
using System.Diagnostics;

namespace EvteTo.RaldaVik.Management.Commands.HotfixInstall.Helper
{
    /// <summary>
    /// Utility class to handle all File Operations
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// Downloads the file specified by the URL to destination directory
        /// </summary>
        /// <param name="url">URL representing the file location</param>
        /// <param name="destinationFolder">Directory on the machine to where the file will be downloaded</param>
        /// <returns>Downloaded file path</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static string DownloadFile(Uri url, string destinationFolder)
        {
            // create the destination folder if it does not exist
            if (!Directory.Exists(destinationFolder))
            {
                Directory.CreateDirectory(destinationFolder);
            }

            // The file name is the last segment of the URL, so two URLs ending in the same name
            // land on the same file.
            string destinationFile = Path.Combine(destinationFolder, Path.GetFileName(url.AbsoluteUri));

            FileInfo destinationFileInfo = new FileInfo(destinationFile);

            // if we have an existing file by same then delete it.
            if (destinationFileInfo.Exists)
            {
                // Any earlier copy is removed so the download never appends to or mixes with stale
                // content.
                destinationFileInfo.Delete();
            }

            Stopwatch downloadStopWatch = Stopwatch.StartNew();

            HttpWebRequest httpWebRequest = WebRequest.Create(url) as HttpWebRequest;
            // A failed request throws here, outside the try below, so it reaches the caller
            // instead of yielding an empty path.
            using (WebResponse webResponse = httpWebRequest.GetResponse())
            {
                try
                {
                    // FileInfo caches its state, so this check reflects the earlier snapshot, not
                    // a fresh look at the disk.
                    if (destinationFileInfo.Exists)
                    {
                        destinationFileInfo.Delete();
                    }

                    Stream responseStream = webResponse.GetResponseStream();
                    // OpenWrite does not truncate; the delete above keeps a shorter download from
                    // leaving old bytes at the end.
                    using (FileStream fileStream = destinationFileInfo.OpenWrite())
                    {
                        responseStream.CopyTo(fileStream);
                    }
                }
                 catch (Exception exception)
                {
                    // A partial file is removed and an empty path is returned, so callers must
                    // check for an empty result rather than catch an exception.
                    TryDeleteFile(destinationFileInfo);
                    destinationFile = String.Empty;
                }
                finally
                {
                    downloadStopWatch.Stop();
                }
            }

            return destinationFile;
        }

        /// <summary>
        /// Deletes the directory and sub directories recursively
        /// </summary>
        /// <param name="target">target folder to be deleted</param>
        public static void DeleteFilesAndFoldersRecursively(string target)
        {
            // Throws if the folder does not exist; the true flag removes all contents as well.
            Directory.Delete(target, true);
        }

        /// <summary>
        /// Creates the folder specified in the path
        /// </summary>
        /// <param name="path">string containing the folder path to be created</param>
        public static void CreateDirectory(string path)
        {
            // IO errors while creating the folder are swallowed, so a later write into it is where
            // a failure shows up.
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
            }
            catch (IOException exception)
            {
            }
        }

        /// <summary>
        /// Extracts the files to a specified folder
        /// </summary>
        /// <param name="pathToZip">path to the archive file</param>
        /// <param name="destination">path to the destination folder</param>
        [SuppressMessage("Microsoft.Globalization", "CA1307:SpecifyStringComparison", MessageId = "System.String.IndexOf(System.String)")]
        public static void ExtractToFolder(string pathToZip, string destination)
        {
            // An empty or null destination falls back to the current working directory.
            string destinationRoot = Path.GetFullPath(string.IsNullOrEmpty(destination) ? Directory.GetCurrentDirectory() : destination);
            if (!destinationRoot.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                // The trailing separator keeps the prefix check below from accepting a sibling
                // folder such as "C:\out2" for the root "C:\out".
                destinationRoot += Path.DirectorySeparatorChar;
            }

            using (System.IO.Compression.ZipArchive archive = ZipFile.OpenRead(pathToZip))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    // Entry names with ".." segments are resolved here, so the check sees the real
                    // target path.
                    string entryPath = Path.GetFullPath(Path.Combine(destinationRoot, entry.FullName));
                    // Any entry resolving outside the destination stops extraction; entries
                    // already written stay on disk.
                    if (!entryPath.StartsWith(destinationRoot, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new InvalidDataException("Archive entry '" + entry.FullName + "' lies outside the destination folder.");
                    }

                    // Directory entries have an empty name; only the folder is created for them.
                    if (string.IsNullOrEmpty(entry.Name))
                    {
                        CreateDirectory(entryPath);
                        continue;
                    }

                    //create folder if does not exists
                    int index = entry.FullName.IndexOf(entry.Name);
                    // For "bin/a.dll" the name starts at 4, so "bin/" is created first; root
                    // entries give 0 and need no folder.
                    if (index > 0)
                    {
                        string folderStructure = entry.FullName.Substring(0, index);
                        CreateDirectory(destinationRoot + folderStructure);
                    }

                    // Existing files are overwritten.
                    entry.ExtractToFile(entryPath, true);
                }

            }
        }


        /// <summary>
        /// Method to safely convert from DB to native type
        /// Useful when expecting both null or DBNull as a value of an outColumn.
        /// </summary>
        /// <typeparam name="T">Expected type to convert</typeparam>
        /// <param name="value">DB returned out column value</param>
        /// <returns>Converted native type value</returns>
        public static T ConvertFromDBValue<T>(object value)
        {
            // Both null and DBNull map to default(T), for example 0 for int or null for string.
            if (value == null || value == DBNull.Value)
            {
                return default(T);
            }

            // A value of another type throws InvalidCastException; no conversion is attempted.
            return (T)value;
        }

        /// <summary>
        /// Remove invalid characters from file name
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <returns>Clean file name</returns>
        public static string CleanFileName(string fileName)
        {
            // Each invalid character is removed rather than replaced, so "a:b" becomes "ab".
            return Path.GetInvalidFileNameChars().Aggregate(fileName, (current, c) => current.Replace(c.ToString(), string.Empty));
        }

        /// <summary>
        /// Write to a file 
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <param name="content">content to write</param>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public static void WriteInFile(string fileName, string content)
        {
            // Creates or overwrites the file; WriteLine adds a trailing newline after the content.
            System.IO.StreamWriter file = new System.IO.StreamWriter(fileName); 
            file.WriteLine(content);
            file.Close();
            }

        /// <summary>
        /// tries to delete the file
        /// </summary>
        /// <param name="file">file to be deleted</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static void TryDeleteFile(FileInfo file)
        {
            // Any failure to delete is ignored, so the caller's own error handling stays in
            // charge.
            try
            {
                if (file.Exists)
                {
                    file.Delete();
                }
            }
            catch
            {
            }
        }
    }
}
