/*
 * Queries the components installed on this machine for hotfix work. It finds a component's install
 * directory, reads the database connection string from the WAPI component's web.config and splits
 * it into key/value pairs, makes versioned backup copies, and runs Repoutil.exe from a repository
 * folder to deploy an assembly or model. Component lookups all go through
 * Utility.GetInstalledComponents and match on ComponentType. Most failures turn into empty
 * strings, null nodes or a false result rather than exceptions, so callers must check returned
 * values.
 */
namespace EvteTo.RaldaVik.Management.Commands.HotfixInstall.Helper
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Text;
    using System.Xml;
    using EvteTo.RaldaVik.ComponentHelper;
    using EvteTo.RaldaVik.Installation.Common;
    using EvteTo.RaldaVik.Utilities;

    public static class HotfixRepositoryCommandsHelper
    {
        /// <summary>
        /// True when at least one installed component has the given type.
        /// </summary>
        public static bool IsComponentInstalled(ComponentTypes componentType)
        {
            ICollection<ComponentInfo> installedComponents = Utility.GetInstalledComponents();
            List<ComponentInfo> managerServices = installedComponents.Where(c => c.ComponentType == componentType).ToList();

            if (managerServices.Count == 0)
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Returns the install directory of the first matching component, or an empty string when
        /// none is installed.
        /// </summary>
        public static string GetComponentDeploymentDirectory(ComponentTypes componentType)
        {
            ICollection<ComponentInfo> installedComponents = Utility.GetInstalledComponents();
            List<ComponentInfo> managerServices = installedComponents.Where(c => c.ComponentType == componentType).ToList();
            string installDirectory = string.Empty;

            if (managerServices.Count != 0)
            {
                installDirectory = managerServices.FirstOrDefault().InstallDirectory;
            }

            return installDirectory;
        }

        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public static string GetInstalledComponentConnectionString()
        {
            // When WAPI is not installed the directory is empty and Path.Combine yields just
            // web.config, which then resolves against the process's current directory.
            string webDirectory = GetComponentDeploymentDirectory(ComponentTypes.WAPI);
            string pathToWebConfig = Path.Combine(webDirectory, "web.config");
            string message = string.Empty;
            string connectionString = string.Empty;

            // Only the first add element under connectionStrings is read. A missing or unreadable
            // file gives a null node and an empty result.
            XmlNode xmlNode = ReadSingleNodeFromXmlFile(pathToWebConfig, "//configuration/connectionStrings/add", out message);
            if (xmlNode != null)
            {
                connectionString = xmlNode.Attributes["connectionString"].Value;
            }

            return connectionString;
        }

        /// <summary>
        /// Example: fileName C:\svc\a.dll with file version 7.2.0.1234 gives the backup
        /// C:\svc\a.dll.bak-version-7-2-0-1234. A file without a parseable version falls back to
        /// this assembly's major and minor, e.g. .bak-version-7-2. The version lookup runs outside
        /// the try, so a missing file throws there.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "message")]
        public static void MakeBackup(string fileName)
        {
            string fileVersion = Utilities.GetFullAssemblyFileVersion(fileName, '-');
            if (string.IsNullOrEmpty(fileVersion))
            {
                fileVersion = Utilities.GetAssemblyVersion('-');
            }

            fileVersion = ".bak-version-" + fileVersion;

            string fileBakFileName = fileName + fileVersion;
            string message = HotixInstallStrings.MakingBackupFile.FormatString(fileBakFileName);

            // An existing backup for the same version is never overwritten, so the first copy
            // taken for that version is kept.
            if (File.Exists(fileBakFileName))
            {
                message = HotixInstallStrings.SkippedMakingBackupFile.FormatString(fileName);
            }
            else
            {
                // Access, missing-file and other IO errors during the copy are swallowed, so the
                // method gives no sign of failure; other exception types propagate.
                try
                {
                    File.Copy(fileName, fileBakFileName, true);
                }
                catch (UnauthorizedAccessException)
                {
                }
                catch (FileNotFoundException)
                {
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>
        /// Returns true when the ModelManagerWeb component is not installed, without starting
        /// anything, and true when Repoutil exits with code 0. Returns false for a non-zero exit
        /// code, a start failure (Win32Exception, e.g. a missing executable) or an
        /// ArgumentException.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "failedMessage")]
        [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "RepoUtil")]
        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "argEx")]
        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "ex")]
        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "startDeploy")]
        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "line")]
        public static bool RunRepoUtilCommand(RepoDeployFileType repoDeployFileType, string fileName, string repositorySourceFolder, string databaseInstance, string databaseName)
        {
            bool startDeploy = false;

            try
            {
                if (!HotfixRepositoryCommandsHelper.IsComponentInstalled(ComponentTypes.ModelManagerWeb))
                {
                    return true;
                }

                using (Process process = new Process())
                {
                    // Repoutil.exe is taken from the repository source folder, but the child runs
                    // in this process's current directory, so relative paths in the arguments
                    // resolve there.
                    process.StartInfo.FileName = Path.Combine(repositorySourceFolder, "Repoutil.exe");
                        process.StartInfo.LoadUserProfile = false;
                        process.StartInfo.UseShellExecute = false;
                        process.StartInfo.CreateNoWindow = true;
                        process.StartInfo.RedirectStandardOutput = true;
                        process.StartInfo.WorkingDirectory = System.Environment.CurrentDirectory;
                        // Any other enum value leaves Arguments empty, and Repoutil starts without
                        // arguments.
                        switch (repoDeployFileType)
                        {
                            case RepoDeployFileType.Assembly:
                                // Example: fileName C:\repo\x.dll gives Assembly-Install -f
                                // "C:\repo\x.dll" -v. EscapeArgument keeps each value a single
                                // argument inside its quotes.
                                process.StartInfo.Arguments = "Assembly-Install -f \"{0}\" -v".FormatString(EscapeArgument(fileName));
                                break;
                            case RepoDeployFileType.Model:
                                process.StartInfo.Arguments = "Model-SqlUpdate -f \"{0}\" -s \"{1}\" -d \"{2}\" -v".FormatString(EscapeArgument(fileName), EscapeArgument(databaseInstance), EscapeArgument(databaseName));
                                break;
                        }

                        string failedMessage = HotixInstallStrings.InvalidParameter.FormatString(process.StartInfo.FileName, process.StartInfo.Arguments);

                        startDeploy = process.Start();
                        // Standard output is drained before WaitForExit. Otherwise a child that
                        // writes more than the pipe buffer holds would block, and WaitForExit
                        // would never return.
                        while (!process.StandardOutput.EndOfStream)
                        {
                            string line = process.StandardOutput.ReadLine();
                        }

                        process.WaitForExit();
                        var result = process.ExitCode;
                        
                        if (result != 0)
                        {
                            failedMessage = HotixInstallStrings.FailedToDeployFile.FormatString(fileName);
                            return false;
                        }
                }
            }
            catch (System.ComponentModel.Win32Exception)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Splits on ';' and then on '='. Segments without '=', such as the empty one after a
        /// trailing ';', are skipped. Example: Data Source=db1;Initial Catalog=vra; gives keys Data
        /// Source and Initial Catalog with values db1 and vra. Keys keep their case and spaces, a
        /// repeated key makes Add throw ArgumentException, and a value that itself holds '=' keeps
        /// only the text up to that '='.
        /// </summary>
        public static Dictionary<string, string> GetDatabaseDataFromConnectionString(string connectionString)
        {
            string[] connStrArray = connectionString.Split(';');
            Dictionary<string, string> connectionStringDict = new Dictionary<string, string>();
            foreach (string n in connStrArray)
            {
                if (n.IndexOf('=') < 0)
                {
                    continue;
                }

                connectionStringDict.Add(n.Split('=')[0], n.Split('=')[1]);
            }

            return connectionStringDict;
        }

        /// <summary>
        /// Returns the first node matching xmlPath. When loading or the XPath fails it returns null
        /// and puts the exception text in message; a missing file counts as an IOException.
        /// UnauthorizedAccessException is not caught and propagates.
        /// </summary>
        private static XmlNode ReadSingleNodeFromXmlFile(string xmlFile, string xmlPath, out string message)
        {
            message = string.Empty;
            XmlDocument xDocument = new XmlDocument();
            xDocument.XmlResolver = null;
            try
            {
                xDocument.Load(xmlFile);
                return xDocument.SelectSingleNode(xmlPath);
            }
            catch (System.Xml.XPath.XPathException xpathException)
            {
                message = xpathException.ToString();
            }
            catch (XmlException xException)
            {
                message = xException.ToString();
            }
            catch (System.IO.IOException ioException)
            {
                message = ioException.ToString();
            }
            catch (ArgumentException argException)
            {
                message = argException.ToString();
            }

            return null;
        }

        /// <summary>
        /// Escapes a value for use inside double quotes on a Windows command line, where
        /// backslashes are literal unless they precede a quote. A run of n backslashes before a
        /// quote becomes 2n+1 backslashes plus the quote, so a\"b becomes a\\\"b. A trailing run is
        /// doubled, so C:\dir\ becomes C:\dir\\ and the closing quote added by the caller stays a
        /// quote. Null or empty values come back unchanged.
        /// </summary>
        private static string EscapeArgument(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            StringBuilder builder = new StringBuilder();
            int backslashes = 0;
            foreach (char ch in value)
            {
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }

                builder.Append('\\', ch == '"' ? (backslashes * 2) + 1 : backslashes);
                backslashes = 0;
                builder.Append(ch);
            }

            builder.Append('\\', backslashes * 2);
            return builder.ToString();
        }
    }
}
