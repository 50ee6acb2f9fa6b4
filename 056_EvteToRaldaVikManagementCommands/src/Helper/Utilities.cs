/*
 * Supplies version strings for backup names and collects file paths for backup. CurrentVersion
 * reads this assembly's file version once; GetFullAssemblyFileVersion formats any file's version
 * with a chosen delimiter, and GetAssemblyVersion gives the major and minor parts of the current
 * one. EnumerateFilesToBackup runs GetFileNames over every installed component's directory with
 * the same set of wildcard patterns.
 */
namespace EvteTo.RaldaVik.Management.Commands.HotfixInstall.Helper
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using EvteTo.RaldaVik.ComponentHelper;

    public static class Utilities
    {
        private static Version currentVersion;

        public static Version CurrentVersion
        {
            get
            {
                // The value is computed on first access and cached. An unparseable file version
                // caches 0.0, so the file is not read again.
                if (currentVersion == null && !Version.TryParse(FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion, out currentVersion))
                {
                    currentVersion = new Version();
                }

                return currentVersion;
            }
        }

        public static string GetFullAssemblyFileVersion(string fileName, char delimiter)
        {
            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(fileName);
            Version version;
            if (Version.TryParse(fileVersionInfo.FileVersion, out version))
            {
                // Example with '-' and version 7.2.0.1234: 7-2-0-1234. A FileVersion with extra
                // text that Version.TryParse rejects gives an empty string.
                return string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}{3}{4}{5}{6}", version.Major, delimiter, version.Minor, delimiter, version.Build, delimiter, version.Revision);
            }
            else
            {
                return string.Empty;
            }
        }

        public static string GetAssemblyVersion(char delimiter)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}", CurrentVersion.Major, delimiter, CurrentVersion.Minor);
        }

        public static ICollection<string> GetFileNames(string installDirectory, ICollection<string> fileNameToCollect)
        {
            HashSet<string> files = new HashSet<string>();
            ICollection<string> errorMessages = new HashSet<string>();
            
            if (Directory.Exists(installDirectory))
            {
                foreach (string fileNameToSearch in fileNameToCollect)
                {
                    try
                    {
                        // Each pattern is a wildcard searched in all subdirectories, and the
                        // HashSet keeps a path once even if several patterns match it. A missing
                        // directory gives an empty result. A security or access error skips the
                        // rest of that pattern but keeps the paths already found.
                        files.UnionWith(Directory.EnumerateFiles(installDirectory, fileNameToSearch, SearchOption.AllDirectories));
                    }
                    catch (System.Security.SecurityException ex)
                    {
                        errorMessages.Add(ex.ToString());
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        errorMessages.Add(ex.ToString());
                    }
                }
            }

            return files;
        }

        public static ICollection<string> EnumerateFilesToBackup(ICollection<string> fileNames)
        {
            ICollection<string> fullPaths = new HashSet<string>();

            // Get list of components
            ICollection<ComponentInfo> installedComponents = Utility.GetInstalledComponents();
            // Enumerate all the files to backup
            foreach (ComponentInfo info in installedComponents)
            {
                ICollection<string> filePaths = GetFileNames(info.InstallDirectory, fileNames);
                // After the first pass the set becomes a List, so a path reached from two
                // components with overlapping install directories appears twice.
                fullPaths = fullPaths.Concat(filePaths).ToList();
            }

            return fullPaths;
        }
    }
}
