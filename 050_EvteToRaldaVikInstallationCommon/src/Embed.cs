/*
 * Holds installer log file names and works out, once per process, the folders the installer uses.
 * Each path is computed on first access and cached in a static field, so later calls return the
 * same value even when their arguments differ. The install-logs folder is a timestamped folder
 * under a given or default install folder. The assembly folder is an emptied Bin folder inside a
 * vCAC folder under TEMP. Some folder errors from IO or access rights go to an optional callback
 * instead of being thrown, and the path is still returned.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    using System;
    using System.Globalization;
    using System.IO;

    /// <summary>
    ///     A wrapper class for some variables that are embedded in *.cs. These variables are provided via some
    ///     *.rc.cs files.
    /// </summary>
    public static class Embed
    {
        public const string ValidateLicenseKeyCommandLineArgument = "/validatelicensekey";
        public const string VcacServerConfigToolLogFileName = "vCAC-Config.log";
        public const string VcacWapiConfigToolLogFileName = "Wapi-Config.log";
        public const string VcacServerSetupLogFileName = "Server-Setup.log";
        public const string VcacWapiSetupLogFileName = "Wapi-Setup.log";
        public const string VcacWapiSetupUninstallLogFileName = "Uninstall-Wapi.log";
        /// <summary>
        /// Names holding {0} are format templates that need one argument before use, e.g.
        /// Install-DEM-{0}.log formatted with Worker1 gives Install-DEM-Worker1.log.
        /// </summary>
        public const string VcacDemLogFileName = "Install-DEM-{0}.log";
        public const string VcacDeoLogFileName = "Install-DEO-{0}.log";
        public const string VcacAgentLogFileName = "Install-{0}-Agent.log";
        public const string VcacManagementAgentLogFileName = "ManagementAgent-Setup.log";
        public const string LogInsightAgentLogFileName = "Log-Insight-Agent-Setup.log";
        public const string VcacDemUninstallLogFileName = "Uninstall-DEM-{0}.log";
        public const string VcacDeoUninstallLogFileName = "Uninstall-DEO-{0}.log";
        public const string VcacAgentUninstallLogFileName = "Uninstall-Agent-{0}.log";

        /// <summary>
        /// Null or empty makes the getter fall back to the shared constant, so assigning null or an
        /// empty string restores the default.
        /// </summary>
        private static string vcacInstallFolder;
        private static string assemblyPath = null;
        private static string installLogsFullPath = null;
        private static string vcacTempFolder = null;
        private static string vcacAssemblyTempFolder = null;

        public static string VcacInstallationFolder
        {
            get
            {
                if (string.IsNullOrEmpty(vcacInstallFolder))
                {
                    return EvteTo.RaldaVik.Utilities.Constants.VcacInstallationFolder;
                }
                return vcacInstallFolder;
            }
            set
            {
                vcacInstallFolder = value;
            }
        }

        public static string VcacTempFolder
        {
            get
            {
                if (vcacTempFolder == null)
                {
                    // With TEMP set to C:\Temp this yields C:\Temp\vCAC, and the folder is created
                    // if missing. If TEMP is not set, Path.Combine receives null and throws.
                    vcacTempFolder = Path.Combine(Environment.GetEnvironmentVariable("TEMP"), "vCAC");
                    if (!Directory.Exists(vcacTempFolder))
                    {
                        Directory.CreateDirectory(vcacTempFolder);
                    }
                }
                return vcacTempFolder;
            }
        }

        public static string VcacAssemblyTempFolder
        {
            get
            {
                if (vcacAssemblyTempFolder == null)
                {
                    // Passes no callback, so delete errors in GetAssemblyPath are not reported
                    // here. A value assigned earlier through the setter is kept, and
                    // GetAssemblyPath is not called.
                    vcacAssemblyTempFolder = GetAssemblyPath(null);
                }
                return vcacAssemblyTempFolder;
            }
            set
            {
                vcacAssemblyTempFolder = value;
            }
        }

        public static string GetInstallLogsFullPath(NotifyDebuggerEventHandler notifyError)
        {
            return GetInstallLogsFullPath(VcacInstallationFolder, notifyError);
        }

        public static string GetInstallLogsFullPath(string logsPath, NotifyDebuggerEventHandler notifyError)
        {
            // Only the first call builds the path; later calls return the cached one and ignore
            // logsPath, so the first caller fixes the base folder for the whole process.
            if (string.IsNullOrEmpty(installLogsFullPath))
            {
                // The name depends on the clock and the current culture, so building it again
                // could give another folder; caching keeps one run's logs together.
                string logsFolderName = "InstallLogs-" +
                    DateTime.Now.ToString(CommonStrings.DateTimeStringFormat, CultureInfo.CurrentCulture);
                installLogsFullPath = Path.Combine(logsPath, logsFolderName);
                try
                {
                    if (!Directory.Exists(installLogsFullPath))
                    {
                        Directory.CreateDirectory(installLogsFullPath);
                    }
                }
                catch (IOException ex)
                {
                    if (notifyError != null)
                    {
                        notifyError(ex.ToString());
                    }
                    // The path stays cached after a failed creation, so later calls return it
                    // without trying to create the folder again.
                    return installLogsFullPath;
                }
                catch (UnauthorizedAccessException ex)
                {
                    if (notifyError != null)
                    {
                        notifyError(ex.ToString());
                    }
                    return installLogsFullPath;
                }
            }
            return installLogsFullPath;
        }

        public static string GetAssemblyPath(NotifyDebuggerEventHandler notifyError)
        {
            if (assemblyPath == null)
            {
                // The first call deletes any existing Bin folder recursively and then creates it
                // again, so the folder starts empty.
                assemblyPath = Path.Combine(VcacTempFolder, "Bin");
                if (Directory.Exists(assemblyPath))
                {
                    try
                    {
                        Directory.Delete(assemblyPath, true);
                    }
                    catch (IOException ex)
                    {
                        if (notifyError != null)
                        {
                            notifyError(ex.ToString());
                        }
                        // When the delete fails, the path is returned without CreateDirectory and
                        // stays cached, so the folder keeps whatever the failed delete left.
                        return assemblyPath;
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        if (notifyError != null)
                        {
                            notifyError(ex.ToString());
                        }
                        return assemblyPath;
                    }
                }
                // Errors here are not caught and reach the caller; assemblyPath is already set, so
                // a later call returns it without creating the folder.
                Directory.CreateDirectory(assemblyPath);
            }
            return assemblyPath;
        }
    }
}
