namespace EvteTo.RaldaVik.Upgrade.Common
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using System.Text.RegularExpressions;
    using Microsoft.Win32;
    using EvteTo.RaldaVik.ComponentHelper;
    using EvteTo.RaldaVik.Installation.Common;
    using EvteTo.RaldaVik.Utilities;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Upgrade helper class
    /// </summary>
    public static class UpgradeHelper
    {
        private const string MMDUpdateVersionQuery = "UPDATE dbo.VRM_ID SET MMDVersion = '{0}' WHERE VRMDBVersion = '{1}'";

        private static Version version;
        private static Version managementAgentVersion;

        /// <summary>
        /// Gets the upgrade assembly version.
        /// </summary>
        /// <value>
        /// The upgrade assembly version.
        /// </value>
        public static Version Version
        {
            get
            {
                // The parsed file version is cached; if parsing fails, 0.0 is cached instead, so
                // later reads never retry the lookup.
                if (version == null && !Version.TryParse(FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion, out version))
                {
                    version = new Version();
                }

                return version;
            }
        }

        /// <summary>
        /// Gets the version of the installed Management Agent (old version installed).
        /// </summary>
        /// <value>
        /// The Management Agent version.
        /// </value>
        public static Version ManagementAgentVersion
        {
            get
            {
                // Only a found version is cached. While no Management Agent is detected this
                // returns null and queries again on every read.
                if (managementAgentVersion == null)
                {
                    // Get the version of the installed Management Agent
                    ComponentInfo managementAgentComponentInfo = Utility.RetrieveManagementAgentComponentInformation();
                    if (managementAgentComponentInfo != null)
                    {
                        managementAgentVersion = managementAgentComponentInfo.Version;
                    }
                }

                return managementAgentVersion;
            }
        }

        /// <summary>
        /// Gets the installation path for the newest installed version of the .net framework
        /// </summary>
        /// <param name="regKey">The registry key to use: Full or Client version</param>
        /// <returns>The installation path for the newest installed version of the .net framework</returns>
        public static string GetNetFrameworkPath(string regKey)
        {
            string path = string.Empty;
            CommonUtilityHelper.GetLocalRegistryValue(regKey, "InstallPath", RegistryValueKind.String, out path);

            return path;
        }

        /// <summary>
        /// Searches by a specified pattern and replaces its match with a replacement value in a specified input string.
        /// </summary>
        /// <param name="pattern">The pattern to search for.</param>
        /// <param name="searchedValue">The searched value.</param>
        /// <param name="replacedValue">The replaced value.</param>
        /// <param name="regexOption">The regex option.</param>
        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "1#")]
        public static void SearchAndReplace(string pattern, ref string searchedValue, string replacedValue, RegexOptions regexOption)
        {
            // Null or empty input is left unchanged and no regex is built.
            if (string.IsNullOrEmpty(searchedValue))
            {
                return;
            }

            // An invalid pattern leaves the input unchanged instead of failing the caller, so a
            // bad mask pattern lets the text through unmasked.
            try
            {
                Regex regex = new Regex(pattern, regexOption);
                searchedValue = regex.Replace(searchedValue, replacedValue);
            }
            catch (ArgumentException)
            {
                // The pattern could not be interpreted as a regular expression.
            }
        }

        /// <summary>
        /// Analyze the executed MSBuild Process and Notify the Troubleshooter
        /// </summary>
        /// <param name="process">The executed process</param>
        /// <param name="notifyDebuggerEvent">The event Notifying the Troubleshooter</param>
        public static void NotifyTroubleshooter(Process process, NotifyDebuggerEventHandler notifyDebuggerEvent)
        {
            string arguments = process.StartInfo.Arguments;
            if (process.StartInfo.FileName.EndsWith("WellaNor.Tools.EncryptionKeyTool.exe", StringComparison.OrdinalIgnoreCase))
            {
                // Passwords are masked before the command line reaches the troubleshooter.
                // "Password=.+" with Singleline runs to the end of the string, so everything after
                // the first "Password=" is replaced.
                SearchAndReplace("-pp\\s*\".*?\"", ref arguments, "-pp \"******\"", RegexOptions.Singleline);
                SearchAndReplace("Password=.+", ref arguments, "Password=****** ", RegexOptions.Singleline);
            }

            if (process.StartInfo.FileName.EndsWith("MsBuild.exe", StringComparison.OrdinalIgnoreCase))
            {
                // The lazy ".*?" matches nothing, so only the token right after -p or -P is
                // masked. Any "-p"-like token in the argument string is matched, not just a
                // password switch.
                SearchAndReplace("-(p|P)\\s*\\S+.*?", ref arguments, "-p ****** ", RegexOptions.Singleline);
                SearchAndReplace("Password=.+", ref arguments, "Password=****** ", RegexOptions.Singleline);
            }

            // Only the masked copy is logged; StartInfo.Arguments itself is not changed.
            notifyDebuggerEvent(ExtensionMethods.FormatString("Executing {0} {1}", process.StartInfo.FileName, arguments));
        }

        /// <summary>
        /// Executes a specified MSBuild command with the given arguments and parameters
        /// </summary>
        /// <param name="msbuildArguments">MSBuild command and arguments to execute</param>
        /// <param name="verbose">A value indicating whether more details should be provided about the execution</param>
        /// <param name="notifyDebuggerEvent">Event raised when notifying the debugger</param>
        /// <param name="notifyInstallError">Event raised when notifying the install error</param>
        public static void RunMSBuild(string msbuildArguments, bool verbose, NotifyDebuggerEventHandler notifyDebuggerEvent, NotifyInstallErrorEventHandler notifyInstallError)
        {
            // The full framework install is preferred and the client profile is the fallback. If
            // neither registry key gives a path, nothing is started.
            string binariesPath = GetNetFrameworkPath(CommandConstants.DotNet4FrameworkPathFull);
            if (string.IsNullOrEmpty(binariesPath))
            {
                binariesPath = GetNetFrameworkPath(CommandConstants.DotNet4FrameworkPathClient);
                if (string.IsNullOrEmpty(binariesPath))
                {
                    // No .NET framework installed, cannot proceed
                    throw new ArgumentException(CommonStrings.ApplicationDotNetFrameworkNotFoundText);
                }
            }

            string msbuildPath = Path.Combine(binariesPath, "MsBuild.exe");

            // MSBuild writes console output in the OEM code page, so reading it with that encoding
            // keeps non-ASCII text readable in the log.
            Encoding encoding = Encoding.GetEncoding(CultureInfo.CurrentCulture.TextInfo.OEMCodePage);
            using (Process msbuildPorcess = new Process())
            {
                msbuildPorcess.StartInfo.FileName = msbuildPath;
                msbuildPorcess.StartInfo.LoadUserProfile = true;
                msbuildPorcess.StartInfo.UseShellExecute = false;
                msbuildPorcess.StartInfo.CreateNoWindow = true;
                msbuildPorcess.StartInfo.RedirectStandardOutput = true;
                msbuildPorcess.StartInfo.StandardOutputEncoding = encoding;
                msbuildPorcess.StartInfo.Arguments = msbuildArguments;

                // Arguments are logged, masked, before the process starts, so the command still
                // appears in the log if Start throws.
                NotifyTroubleshooter(msbuildPorcess, notifyDebuggerEvent);
                msbuildPorcess.Start();

                string debugString;
                // Standard output is drained line by line before WaitForExit. Waiting first could
                // deadlock once MSBuild fills the redirected pipe buffer.
                while (!msbuildPorcess.StandardOutput.EndOfStream)
                {
                    debugString = msbuildPorcess.StandardOutput.ReadLine();
                    // Every output line is masked, even when not verbose, so the masked text is
                    // the only text ever passed on.
                    SearchAndReplace("\\s+-(p|P)\\s+\\S+.*?", ref debugString, " -p ****** ", RegexOptions.Singleline);
                    SearchAndReplace("-cp\\s*\\S+.*?", ref debugString, "-cp ****** ", RegexOptions.Singleline);
                    SearchAndReplace("-sp\\s*\\S+.*?", ref debugString, "-sp ****** ", RegexOptions.Singleline);
                    // Without verbose the output is still read, to keep the pipe flowing, but it
                    // is discarded.
                    if (verbose)
                    {
                        notifyDebuggerEvent(debugString);
                    }
                }

                msbuildPorcess.WaitForExit();
                int executionSuccess = msbuildPorcess.ExitCode;
                if (executionSuccess != 0)
                {
                    // The first "/t:" token picks the error text. With no /t: argument, or a
                    // target not listed, the Value is empty and the generic model-data message is
                    // used.
                    string target = Regex.Match(msbuildArguments, @"/t:(?<target>[^\s]+)").Groups["target"].Value;
                    string errorMessage;
                    switch (target)
                    {
                        case UpgradeCommandConstants.UpdateRepoTargetName:
                            errorMessage = ExtensionMethods.FormatString(CommonStrings.UpgradeCoreRepositoryModelsFailed, CommonStrings.ManagementAgentLogDetailsMessage);
                            break;
                        case UpgradeCommandConstants.InstallModelsTargetName:
                            errorMessage = ExtensionMethods.FormatString(CommonStrings.UpgradeModelsFailed, CommonStrings.ManagementAgentLogDetailsMessage);
                            break;
                        case UpgradeCommandConstants.InstallModelDataTargetName:
                            errorMessage = ExtensionMethods.FormatString(CommonStrings.UpgradeWorkflowsAndAssembliesFailed, CommonStrings.ManagementAgentLogDetailsMessage);
                            break;
                         case UpgradeCommandConstants.RollbackCdkWorkflows:
                            errorMessage = ExtensionMethods.FormatString(CommonStrings.UpgradeRollbackCDKWorkflowsFailed, CommonStrings.ManagementAgentLogDetailsMessage);
                            break;
                         // These targets also point to a second log, because the failure may show
                         // up there.
                         case UpgradeCommandConstants.VAFinalRegistrationTargetName:
                            errorMessage = ExtensionMethods.FormatString(CommonStrings.UpgradeVARegistrationFailed, CommonStrings.ManagementAgentAndCatalinaLogDetailsMessage);
                            break;
                        case UpgradeCommandConstants.UpgradeBlueprintsTargetName:
                            errorMessage = ExtensionMethods.FormatString(CommonStrings.UpgradeBlueprintsFailed, CommonStrings.ManagementAgentAndCatalinaLogDetailsMessage);
                            break;
                        case UpgradeCommandConstants.UpgradeApprovalsEntitlementsTargetName:
                            errorMessage = ExtensionMethods.FormatString(CommonStrings.UpgradeApprovalsAndEntitlementsFailed, CommonStrings.ManagementAgentAndCatalinaLogDetailsMessage);
                            break;
                        default:
                            errorMessage = ExtensionMethods.FormatString(CommonStrings.UpgradeModelManagerDataFailed, CommonStrings.ManagementAgentLogDetailsMessage);
                            break;
                    }

                    // The install-error callback is optional here, but the exception is thrown
                    // either way.
                    if (notifyInstallError != null)
                    {
                        notifyInstallError(errorMessage);
                    }
                    
                    throw new UpgradeFailedException(errorMessage, UpgradeErrorCode.General);
                }
            }
        }

        /// <summary>
        /// Execute Synchronize Reservations Commands
        /// </summary>
        /// <param name="installDestinationFolder">The install destination folder.</param>
        /// <param name="notifyDebuggerEvent">The notify debugger event.</param>
        /// <param name="notifyInstallError">The notify install error.</param>
        public static void SynchronizeReservations(string installDestinationFolder, NotifyDebuggerEventHandler notifyDebuggerEvent, NotifyInstallErrorEventHandler notifyInstallError)
        {
            string cafePath = Path.Combine(installDestinationFolder, @"Server\Model Manager Data\Cafe");

            // .Result blocks until the asynchronous registration finishes, and any fault comes
            // back wrapped in an AggregateException.
            CafeRegistrationStatus cafeRegistrationStatus = InstallationHelper.CafeRegistrationAsync(cafePath, @"SynchronizeDatabases -dst Reservation,ReservationPolicy -v").Result;
            if (cafeRegistrationStatus.ExecuteWithSuccess)
            {
                notifyDebuggerEvent(cafeRegistrationStatus.ExecuteStatusInfo);
            }
            else
            {
                string errorMessage = ExtensionMethods.FormatString(
                    CommonStrings.SynchronizeReservationsErrorMessage,
                    cafeRegistrationStatus.ExecuteStatusInfo);

                // Unlike RunMSBuild, notifyInstallError is not null-checked, so callers must
                // supply it.
                notifyInstallError(errorMessage);
                throw new UpgradeFailedException(errorMessage, UpgradeErrorCode.General);
            }
        }
    }
}
