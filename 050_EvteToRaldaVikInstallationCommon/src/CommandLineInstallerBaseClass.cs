/*
 * Builds and runs one external setup command from an embedded text resource, and reports progress
 * and results through events. Construction loads the comment and template resources. Callers then
 * supply values through Add, which stores them in Parameters and copies certain keys into folder
 * properties, and then call Install, ProcessTemplateAndInstall or Config. Install fills the
 * placeholders and runs the program on a BackgroundWorker while the calling thread polls and
 * periodically reports progress from a log file; it then maps the exit code to success or failure
 * notifications and appends a telemetry line. Every instance appends its command to one static
 * batch history, which FinalizeInstallation writes out as a batch file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Diagnostics;
using System.IO;
using System.Threading;
using WellaNor.Common.Utils;
using EvteTo.RaldaVik.Utilities;

namespace EvteTo.RaldaVik.Installation.Common
{
    /// <summary>
    /// Runs one setup program built from an embedded template. The template's first line is the
    /// program path and the remaining lines are its arguments, with {{NAME}} placeholders filled from
    /// Parameters.
    /// </summary>
    public class CommandLineInstallerBaseClass
    {
        /// <summary>
        /// Shared by all instances for the life of the process, so the saved batch file lists every
        /// command run across installers, in order.
        /// </summary>
        private static StringBuilder batchHistory;

        /// <summary>
        /// Set on the worker thread in BackgroundWorker_DoWork and read by the waiting thread after
        /// the polling loop ends.
        /// </summary>
        private Process backgroundWorkerProcess;
        /// <summary>
        /// Cleared before each run and set by the completed handler; the polling loop in
        /// ExecuteProcessInBackgroundThread waits on it.
        /// </summary>
        private bool backgroundWorkerDone;

        public CommandLineInstallerBaseClass(bool simulateInstall, string name, string templateFileName, string commentFileName)
        {
            SimulateInstall = simulateInstall;
            Parameters = new Dictionary<string, string>();
            Name = name;
            InstallComment = CommonUtilityHelper.GetTextResource(commentFileName, Assembly.GetExecutingAssembly());
            // Loaded after Parameters and Name exist; the feature and location values from the
            // other constructors are added only after this returns.
            LoadTemplate(templateFileName);
        }

        /// <summary>
        /// A null feature list leaves INSTALL_FEATURES unset, so any {{INSTALL_FEATURES}} placeholder
        /// stays in the command as literal text.
        /// </summary>
        public CommandLineInstallerBaseClass(bool simulateInstall, string name, string templateFileName, string commentFileName, string installFeatureList)
            : this(simulateInstall, name, templateFileName, commentFileName)
        {
            if (installFeatureList != null)
            {
                InstallFeatureList = installFeatureList;
                Add("INSTALL_FEATURES", InstallFeatureList);
            }
        }

        /// <summary>
        /// A null root folder makes Add throw an ArgumentException, so this overload needs a
        /// non-null folder.
        /// </summary>
        public CommandLineInstallerBaseClass(bool simulateInstall, string name, string templateFileName, string commentFileName, string installFeatureList, string installRootFolder)
            : this(simulateInstall, name, templateFileName, commentFileName, installFeatureList)
        {
            InstallRootFolder = installRootFolder;
            Add("INSTALL_LOCATION", InstallRootFolder);
        }

        public event NotifyUserEventHandler NotifyUserEvent;
        public event NotifyDebuggerEventHandler NotifyDebuggerEvent;
        public event NotifyRepoutilCallsCountEventHandler NotifyRepoUtilCountEvent;
        public event NotifyInstallationFailedEventHandler NotifyInstallationFailedEvent;

        #region Properties

        /// <summary>
        /// Created on first use with an initial capacity of 1000 characters and never cleared here,
        /// so entries from earlier runs remain.
        /// </summary>
        public static StringBuilder BatchHistory
        {
            get
            {
                if (batchHistory == null)
                {
                    batchHistory = new StringBuilder(1000);
                }

                return batchHistory;
            }
        }

        public string AssemblyVersion
        {
            get
            {
                // Read from the executing assembly once and cached; used as the version field in
                // telemetry lines.
                if (string.IsNullOrEmpty(assemblyVersion))
                {
                    assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                }

                return assemblyVersion;
            }
        }
        private string assemblyVersion;

        public Dictionary<string, string> Parameters { get; private set; }
        public bool SimulateInstall { get; set; }
        public string Name { get; set; }
        public string Program { get; set; }
        public string CommandLineTemplate { get; set; }
        public string InstallerFolder { get; set; }
        public string InstallFeatureList { get; set; }
        public string InstallRootFolder { get; set; }
        public string InstallComment { get; set; }
        public string InstallLogsFolder { get; set; }
        public string InstallLogFileName { get; set; }
        public string PopupErrorMessage { get; set; }

        /// <summary>
        /// Log file read for progress reports; with no logs folder parameter it falls back to
        /// Embed's default logs path, and a missing file name yields just the folder.
        /// </summary>
        private string VcacLogPathFileName
        {
            get
            {
                return Path.Combine(this.InstallLogsFolder ?? Embed.GetInstallLogsFullPath(this.NotifyDebuggerEvent), this.InstallLogFileName ?? string.Empty);
            }
        }

        /// <summary>
        /// Telemetry always goes to a fixed file name inside the logs folder, with the same folder
        /// fallback as VcacLogPathFileName.
        /// </summary>
        private string TelemetryLogFile
        {
            get
            {
                return Path.Combine(this.InstallLogsFolder ?? Embed.GetInstallLogsFullPath(null), "system-config-history.log");
            }
        }

        #endregion

        #region Public Functions

        public static void DeleteFile(string fileName)
        {
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
        }

        /// <summary>
        /// Each {{KEY}} is replaced with its value, and embedded quotes are doubled so a value stays
        /// inside a quoted argument. For example, a"b becomes a""b. Placeholders with no matching
        /// key are left untouched.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed")]
        public static string ProcessTemplate(string template, Dictionary<string, string> parameters, bool formatAsOnline = false)
        {
            // Keys are applied in dictionary enumeration order, so a value that itself contains a
            // {{KEY}} is expanded only if that key is applied later.
            foreach (KeyValuePair<string, string> parameter in parameters)
            {
                string replacementValue = parameter.Value;

                // If contains " then replace with ""
                if (replacementValue.Contains("\""))
                {
                    replacementValue = parameter.Value.Replace("\"", "\"\"");
                }

                // The format string yields the key wrapped in double braces. For example, the key
                // TEMP_FOLDER yields {{TEMP_FOLDER}}.
                template = template.Replace("{{{{{0}}}}}".FormatString(parameter.Key), replacementValue);
            }

            // Used for command lines: a template written one argument per line becomes a single
            // space-separated line.
            if (formatAsOnline)
            {
                template = template.Replace(Environment.NewLine, " ");
            }

            return template;
        }

        /// <summary>
        /// Writes everything accumulated in BatchHistory, by all instances, to the batch file.
        /// </summary>
        public void FinalizeInstallation()
        {
            this.SaveBatchHistory();
        }
        
        /// <summary>
        /// Only subscribes the handler for progress reports and returns this for chaining; the file
        /// it reports on is VcacLogPathFileName.
        /// </summary>
        public CommandLineInstallerBaseClass SetLogFileToMonitor(NotifyRepoutilCallsCountEventHandler notifyRepoutilCallsCountEventHandler)
        {
            this.NotifyRepoUtilCountEvent += notifyRepoutilCallsCountEventHandler;
            return this;
        }
        
        /// <summary>
        /// Handlers are added, not replaced, so calling this twice makes each event fire both
        /// handlers; returns this for chaining.
        /// </summary>
        public CommandLineInstallerBaseClass SetEventHandler(NotifyUserEventHandler notifyUser, NotifyDebuggerEventHandler notifyDebugger, NotifyInstallationFailedEventHandler notifyInstallError)
        {
            this.NotifyDebuggerEvent += notifyDebugger;
            this.NotifyUserEvent += notifyUser;
            this.NotifyInstallationFailedEvent += notifyInstallError;
            
            return this;
        }

        public void LoadTemplate(string templateFileName)
        {
            string template = CommonUtilityHelper.GetTextResource(templateFileName, Assembly.GetExecutingAssembly());

            // Extract template program out
            List<string> lines = template.Replace(Environment.NewLine, Environment.NewLine[0].ToString())
                                                  .Split(Environment.NewLine[0]).ToList();
            // Normalizing line ends to the first newline character keeps the split from producing
            // empty entries between the two characters of a Windows newline. Parameters is still
            // empty when the constructor calls this, so placeholders in the program line survive
            // until Install fills Program again.
            this.Program = this.ProcessTemplate(lines[0]);
            lines.RemoveAt(0);
            // The remaining lines are rejoined with newlines; an empty resource gives an empty
            // Program and an empty template.
            this.CommandLineTemplate = string.Join(Environment.NewLine, lines);
        }

        /// <summary>
        /// TEMP_FOLDER is added after all entries, so it overrides any caller-supplied value; if
        /// TEMP is unset the null value makes Add throw.
        /// </summary>
        public CommandLineInstallerBaseClass Add(Dictionary<string, object> parameters)
        {
            foreach (KeyValuePair<string, object> parameter in parameters)
            {
                this.Add(parameter.Key, parameter.Value);
            }

            this.AddSystemParameters();

            return this;
        }
        
        /// <summary>
        /// Values are stored as their ToString text, and adding an existing name replaces its
        /// value, so the last Add wins; a null value throws an ArgumentException naming the
        /// parameter.
        /// </summary>
        public CommandLineInstallerBaseClass Add(string name, object value)
        {
            if (value == null)
            {
                throw new ArgumentException(CommonStrings.CommandLineParameterCannotBeNull.FormatString(name));
            }

            if (Parameters.ContainsKey(name))
            {
                Parameters.Remove(name);
            }

            Parameters.Add(name, value.ToString());
            // Keeps the folder and log properties in step with their parameter keys, so Config and
            // the log paths see values set through Add.
            AssignParameterValueToProperty(name, value.ToString());

            return this;
        }

        /// <summary>
        /// Default hook that allows the install; derived classes may override it to refuse.
        /// </summary>
        public virtual bool BeforeInstall()
        {
            return true;
        }

        /// <summary>
        /// Stores the flattened, filled template back, so every later Install uses the
        /// already-filled single-line command.
        /// </summary>
        public bool ProcessTemplateAndInstall()
        {
            this.CommandLineTemplate = this.ProcessTemplate(this.CommandLineTemplate, true);
            return this.Install();
        }
        
        public virtual bool Install()
        {
            var stopwatch = Stopwatch.StartNew();
            // Both the arguments and the program line are filled from the current Parameters here,
            // so parameters added after construction still take effect.
            string command = this.ProcessTemplate(this.CommandLineTemplate);
            this.Program = this.ProcessTemplate(this.Program);

            string commandForDisplay = string.Copy(command);
            // Only the display copy is masked and the real command keeps the password. For
            // example, PASSWORD="abc" becomes PASSWORD= ****** in the debugger message and the
            // batch history.
            commandForDisplay = System.Text.RegularExpressions.Regex.Replace(commandForDisplay, "PASSWORD=\\\"\\S+", "PASSWORD= ****** ", System.Text.RegularExpressions.RegexOptions.Singleline);

            if (this.NotifyUserEvent != null)
            {
                this.NotifyUserEvent(this.InstallComment);
            }

            if (this.NotifyDebuggerEvent != null)
            {
                this.NotifyDebuggerEvent("Executing:\"{0}\" {1}".FormatString(this.Program, commandForDisplay));
            }

            // The batch history records the masked command, so the saved batch file omits any
            // password matched above.
            BatchHistory.Append("echo Installing {0} ".FormatString(this.Name)).AppendLine();
            BatchHistory.Append("\"{0}\" {1}".FormatString(this.Program, commandForDisplay)).AppendLine().AppendLine();

            // Stays -1, and so counts as failure, when no process is returned.
            int exitCode = -1;
            
            // Simulation skips the program, waits two seconds and reports success, including the
            // telemetry line.
            if (this.SimulateInstall)
            {
                exitCode = 0;
                Thread.Sleep(2000);
            }
            else
            {
                Process process = this.ExecuteProcessInBackgroundThread(this.Program, command);
                if (process != null)
                {
                    exitCode = process.ExitCode;
                }
            }

            // 3010 and 1641 are the Windows Installer success codes for a required or initiated
            // reboot; they get a reboot notice and are then treated as 0.
            if (exitCode == 3010 || exitCode == 1641)
            {
                if (this.NotifyUserEvent != null)
                {
                    this.NotifyUserEvent("{0} Installation Succeeded, but a reboot is required, ExitCode:{1}\r\n".FormatString(this.Name, exitCode));
                }

                exitCode = 0;
                // The features field falls back to Name when no feature list was set.
                this.LogForTelemetry("features=\"{0}\" version=\"{1}\"".FormatString(string.IsNullOrWhiteSpace(this.InstallFeatureList) ? this.Name : this.InstallFeatureList, this.AssemblyVersion));
            }
            else if (exitCode == 0)
            {
                if (this.NotifyUserEvent != null)
                {
                    this.NotifyUserEvent("{0} Installation Succeeded, ExitCode:{1}\r\n".FormatString(this.Name, exitCode));
                }
                this.LogForTelemetry("features=\"{0}\" version=\"{1}\"".FormatString(string.IsNullOrWhiteSpace(this.InstallFeatureList) ? this.Name : this.InstallFeatureList, this.AssemblyVersion));
            }
            else
            {
                if (this.NotifyUserEvent != null)
                {
                    this.NotifyUserEvent("{0} Installation Failed, ExitCode:{1}\r\n".FormatString(this.Name, exitCode));
                }

                // Raised after the user message; the handler receives this instance.
                if (this.NotifyInstallationFailedEvent != null)
                {
                    this.NotifyInstallationFailedEvent(this);
                }
            }

            if (this.NotifyDebuggerEvent != null)
            {
                // The elapsed time is stopped and reported only when a debugger handler is
                // attached.
                stopwatch.Stop();
                this.NotifyDebuggerEvent(CommonStrings.ExecutionTimeMessage.FormatString(stopwatch.Elapsed));
            }
            
            return exitCode == 0;
        }

        /// <summary>
        /// Default does nothing and reports success; derived installers may override it.
        /// </summary>
        public virtual bool Install(string configToolPropertyFileName)
        {
            return true;
        }

        /// <summary>
        /// Writes the filled property resource into InstallerFolder under the same name, runs
        /// Install so the program can read it, then deletes it. InstallerFolder must be set through
        /// INSTALL_FOLDER or VCAC_FEATURES_CLI_CUSTOM_INSTALLDIR first, or Path.Combine fails on
        /// null.
        /// </summary>
        public bool Config(string configToolPropertyFileName, Assembly executingAssembly)
        {
            string fileContent = CommonUtilityHelper.GetTextResource(configToolPropertyFileName, executingAssembly);
            fileContent = this.ProcessTemplate(fileContent);
            string configFile = Path.Combine(this.InstallerFolder, configToolPropertyFileName);
            File.WriteAllText(configFile, fileContent);

            bool result = this.Install();

            File.Delete(configFile);
            return result;
        }
        #endregion

        #region Protected Functions

        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed")]
        protected string ProcessTemplate(string template, bool formatAsOnline = false)
        {
            // Instance form that fills the template from this object's Parameters.
            return CommandLineInstallerBaseClass.ProcessTemplate(template, this.Parameters, formatAsOnline);
        }

        protected void AddSystemParameters()
        {
            this.Add("TEMP_FOLDER", Environment.GetEnvironmentVariable("TEMP"));
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Maps known keys onto properties, with two keys both setting InstallerFolder; any other
        /// key is kept only in Parameters.
        /// </summary>
        private void AssignParameterValueToProperty(string name, string value)
        {
            switch (name)
            {
                case "INSTALL_FOLDER":
                case "VCAC_FEATURES_CLI_CUSTOM_INSTALLDIR":
                    this.InstallerFolder = value;
                    break;
                case "INSTALL_LOCATION":
                    this.InstallRootFolder = value;
                    break;
                case "VCAC_INSTALL_LOG_PATH":
                    this.InstallLogsFolder = value;
                    break;
                case "VCAC_INSTALL_LOG_FILENAME":
                    this.InstallLogFileName = value;
                    break;
                default:
                    break;
            }
        }

        private void LogForTelemetry(string message)
        {
            DateTime currentTime = DateTime.Now;
            // Each line carries UTC and local timestamps, a fixed metrics tag and name, then the
            // message and a newline; AppendAllText creates the file when it is missing.
            string messageWithHeader =
                "[UTC:{0} Local:{1}] [{2}]: - name=\"vcac.raldavik.installer\" {3}{4}".FormatString(
                    currentTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture),
                    currentTime.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture),
                    "EvteTo.Metrics",
                    message,
                    Environment.NewLine);

            File.AppendAllText(this.TelemetryLogFile, messageWithHeader);
        }

        private void SaveBatchHistory()
        {
            // The batch file sits beside the assembly and is replaced with the full history on
            // each save.
            string vCacInstallFileName = Path.Combine(Embed.GetAssemblyPath(this.NotifyDebuggerEvent), "vCACInstall.bat");
            DeleteFile(vCacInstallFileName);
            File.WriteAllText(vCacInstallFileName, BatchHistory.ToString());
        }

        private void ReportToUIRepoUtilExecutionCount()
        {
            if (this.NotifyRepoUtilCountEvent != null)
            {
                // Parses the installer log for a completion percent and the last action and passes
                // both to the subscriber.
                RepoUtilLogFileCommandLineParser.RepoUtilExecutionInfo curRepoUtilExecutionPercentInfo = RepoUtilLogFileCommandLineParser.GetRepoUtilExeExecutionPercent(this.VcacLogPathFileName);
    
                this.NotifyRepoUtilCountEvent(curRepoUtilExecutionPercentInfo.PercentExecuted, curRepoUtilExecutionPercentInfo.LastAction);
            }
        }

        private Process ExecuteProcessInBackgroundThread(string program, string arguments)
        {
            // The calling thread stays in the loop below until the worker finishes, so this method
            // is synchronous for its caller.
            using (var backgroundWorker = new BackgroundWorker())
            {
                this.backgroundWorkerDone = false;

                backgroundWorker.DoWork += new DoWorkEventHandler(BackgroundWorker_DoWork);
                backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(BackgroundWorker_ProgressChanged);
                backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorker_RunWorkerCompleted);
                
                // Start the background worker and pass in arguments needed.
                backgroundWorker.RunWorkerAsync(new { Program = program, Arguments = arguments });

                int callCount = 0; // Report to UI every 3 sec while checking progress status every 1 sec.
                while (!backgroundWorkerDone)
                {
                    Thread.Sleep(1000);
                    // With one-second sleeps, progress is reported at about 3, 6 and 9 seconds and
                    // so on; a run shorter than three seconds reports nothing.
                    if (++callCount % 3 == 0)
                    {
                        if (this.NotifyRepoUtilCountEvent != null)
                        {
                            this.ReportToUIRepoUtilExecutionCount();     
                        }
                    }
                }
                
                // The process captured by the worker; Install reads its ExitCode.
                return this.backgroundWorkerProcess;
            }
        }

        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.backgroundWorkerDone = true;
        }

        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            dynamic parameters = e.Argument;
            // wait: true makes the worker block until the program exits, so the completed event
            // marks the program's end. The anonymous object's members are read dynamically.
            this.backgroundWorkerProcess = InstallationHelper.ExecuteProgram(parameters.Program, parameters.Arguments, this.NotifyDebuggerEvent, wait: true);
        }

        /// <summary>
        /// Progress does not come through the worker; the polling loop reports it instead.
        /// </summary>
        private void BackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }
        #endregion
    }
}
