namespace EvteTo.RaldaVik.Management.Commands.RaldaVikInstaller
{
    using System;
    using System.IO;
    using System.Linq;
    using EvteTo.RaldaVik.Installation.Common;

    using EvteTo.RaldaVik.Utilities;

    /// <summary>
    /// Event handling methods that are used by Installation Command Layout.
    /// </summary>
    public static class EventHandlingHelper
    {
        /// <summary>
        /// File that contains the installation commands logs.
        /// </summary>
        private static string InstallationCommandsLogFile
        {
            get
            {
                // The log path is rebuilt on every access, so each write goes to the current
                // install logs folder.
                return Path.Combine(Embed.GetInstallLogsFullPath(null), "InstallationCommands.log");
            }
        }

        /// <summary>
        /// Write the output messages to the console.
        /// </summary>
        public static void WriteOutputToConsole(string message)
        {
            Console.WriteLine(message);
        }

        /// <summary>
        /// Write the log messages to the log file.
        /// </summary>
        public static void WriteInLog(string message)
        {
            // Appends one timestamped line per call; the file is created on first write.
            Log(InstallationCommandsLogFile, message);
        }

        /// <summary>
        /// Log and write the output to the console debug messages.
        /// </summary>
        public static void WriteInLogAndConsole(string message)
        {
            Console.WriteLine(message);
            Log(InstallationCommandsLogFile, message);
        }

        /// <summary>
        /// Break the installation based on the error message from the installer.
        /// </summary>
        public static void BreakInstallation(CommandLineInstallerBaseClass installer)
        {
            // Throwing here aborts the installer run; the Execute method's catch turns it into the
            // failed exit code.
            throw new CommandLineInstallerException(installer.PopupErrorMessage);
        }

        /// <summary>
        /// Log the debug messages.
        /// </summary>
        private static void Log(string file, string message) => File.AppendAllText(file, "{0} : {1}{2}".FormatString(DateTime.Now.ToLogTimestamp(), message, Environment.NewLine));
    }
}
