/*
 * Wraps operating system actions for the agent: detecting WinPE, running console programs, finding
 * the Windows directory, rebooting, releasing DHCP leases, and mapping or removing network drives
 * with net use. RunConsoleApp is the shared runner. The other helpers build a command line, pass a
 * timeout from CommonSettings or a fixed one, and read its bool result together with the exit
 * code. A true result only means the program started, so callers that care also require exit code
 * 0.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.Win32;

using WellaNor.Common.WorkItems;
using WellaNor.Vrm.Agent.Common.Configuration;
using WellaNor.Vrm.Agent.Common.Model;
using WellaNor.Repository.Tracking;

namespace WellaNor.Vrm.Agent.Common.Utils
{
    public class SystemUtils
    {
        public const string ShutdownCommand = @"c:\windows\system32\shutdown.exe";
        /// <summary>
        /// Asks shutdown.exe for a restart (/r) after 10 seconds (/t 10), recorded with planned
        /// reason code 0:0 (/d p:0:0).
        /// </summary>
        public const string ShutdownCommandFlags = "/d p:0:0 /r /t 10";

        [DllImport("advapi32.dll")]
        public static extern bool InitiateSystemShutdown(
            string Machinename,     //Name of the machine to shutdown
            string Message,         //Message to display
            long Timeout,           //Second to wait if ForceAppsClosed=false
            int ForceAppsClosed,    //1=Kill apps silently, 0=give Timeout seconds for apps to close
            int RebootAfterShutdown);//0=shutdown,1=normal reboot,2=OPTIONS restart,>2=Reserved

        /// <summary>
        /// Attempts to determine is we at in WinPE
        /// </summary>
        /// <returns></returns>
        public static bool IsWinPE()
        {
            RegistryKey WinPERegKey = null;
            string CmdLine = "";
            try
            {
                // Any failure while reading HKLM\System\Setup, such as a missing key, makes the
                // method report false.
                WinPERegKey = Registry.LocalMachine.OpenSubKey("System\\Setup");
                CmdLine = (String)WinPERegKey.GetValue("CmdLine");
            }
            catch
            {
                return false;
            }
            finally
            {
                if (WinPERegKey != null)
                    WinPERegKey.Close();
            }

            //should really check for the actual shell name, but this should be enough for now
            return (CmdLine.ToLower().IndexOf("winpeshl") > -1);
        }

        /// <summary>
        /// Executes a console program.  
        /// </summary>
        /// <param name="ProgramToExecute"></param>
        /// <param name="Arguments"></param>
        /// <param name="WorkingDirectory"></param>
        /// <param name="timeout">time to wait for the process to exit</param>
        /// <param name="ExitCode"></param>
        /// <param name="Output"></param>
        /// <returns></returns>
        public static bool RunConsoleApp(string ProgramToExecute, string Arguments, string WorkingDirectory, TimeSpan timeout, out int ExitCode, out string Output)
        {
            Output = "success";

            // Setup ProcessInfo instance
            Process clsProces = new Process();
            // With shell execute on, standard output is not captured, so Output only ever carries
            // a status text built in this method.
            clsProces.StartInfo.UseShellExecute = true;
            clsProces.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
            clsProces.StartInfo.WorkingDirectory = WorkingDirectory;
            clsProces.StartInfo.FileName = ProgramToExecute;
            clsProces.StartInfo.Arguments = Arguments;
            clsProces.StartInfo.CreateNoWindow = true;
            int processTimeoutMilliseconds;

            try
            {
                if (clsProces.Start())
                {
                    processTimeoutMilliseconds = (int)timeout.TotalMilliseconds;
                    // Wait for it to execute
                    if (clsProces.WaitForExit(processTimeoutMilliseconds))
                    {
                        ExitCode = clsProces.ExitCode;
                        if (ExitCode != 0)
                        {
                            Output = string.Format("ExitCode {0} from command: {1} {2}", ExitCode, ProgramToExecute, Arguments);
                            Logs.WriteInfo(string.Format("{0}: ExitCode {1}, working dir = {2}", ProgramToExecute, ExitCode, WorkingDirectory));
                        }
                    }
                    else
                    {
                        // On timeout the process is left running; ExitCode -1 marks the timeout,
                        // and the method still returns true.
                        ExitCode = -1;
                        Output = "Process Timeout";
                    }
                    // True covers a clean exit, a nonzero exit and a timeout alike; ExitCode tells
                    // them apart.
                    return true;
                }
                else
                {
                    // -2 marks a process that Start did not begin.
                    ExitCode = -2;
                    Output = "Could not Start Process";
                    Logs.WriteError(String.Format("{0}: {1}, setting ExitCode = {2}", ProgramToExecute, Output, ExitCode));
                    return false;
                }
            }
            catch (System.ComponentModel.Win32Exception wine)
            {
                Logs.WriteInfo(String.Format("Cannot execute directly {0}, ErrorCode = {1}, NativeErrorCode = {2}, WorkingDirectory = {3} exception details: ", ProgramToExecute, wine.ErrorCode, wine.NativeErrorCode, WorkingDirectory), wine); 
                // Retries once through the command interpreter as "%ComSpec% /c program args". The
                // recursive call runs ComSpec itself, so a second failure skips this branch and
                // ends with ExitCode -1. A command line passed whole as ProgramToExecute is
                // rebuilt here into a single cmd /c line.
                string comSpec = Environment.GetEnvironmentVariable("Comspec");
                if (ProgramToExecute != comSpec)
                {
                    string arguments = @"/c " + ProgramToExecute + " " + Arguments;
                    Logs.WriteInfo(String.Format("Executing {0} in New ComSpec Environment {1}", ProgramToExecute, comSpec));
                    return RunConsoleApp(Environment.GetEnvironmentVariable("Comspec"), arguments,  WorkingDirectory, timeout, out ExitCode, out Output);
                }
                Output = "Failed to Execute Command " + ProgramToExecute;
                ExitCode = -1;
                Logs.WriteError(String.Format("{0}, setting ExitCode = {1}", Output, ExitCode));
                return false;
            }
        }

        public static string FindWindowsDirectory(String drive)
        {
            //in pre-os whatever is going on, this drive may not end in a slash
            if (!drive.EndsWith(@"\"))
            {
                // Turns "C:" into "C:\" so the checks below look at the drive root rather than the
                // current directory on that drive.
                drive += @"\";
            }

            if (!Directory.Exists(drive))
            {
                return "";
            }

            foreach (string sDir in Directory.GetDirectories(drive, "*", SearchOption.TopDirectoryOnly))
            {
                // The first top-level folder holding system32\kernel32.dll wins, e.g. C:\Windows,
                // in whatever order GetDirectories returns them.
                if (File.Exists(Path.Combine(sDir, @"system32\kernel32.dll")))// Windows NT root dir
                {
                    return sDir;
                }
            }

            // Empty means no Windows folder was found, the same result as a missing drive.
            return "";
        }

        public static Boolean Reboot()
        {
            Logs.WriteInfo("Rebooting...");
            //reboot type differently depending on WinPE
            if (IsWinPE())
            {
                // Under WinPE the method only ends every process whose name contains "winpeshl";
                // it starts no shutdown itself.
                Process[] processes = Process.GetProcesses();
                foreach (Process proc in processes)
                {
                    Logs.WriteInfo("Process: " + proc.ProcessName);
                    if (proc.ProcessName.Contains("winpeshl"))
                    {
                        Logs.WriteInfo("Killing Shell " + proc.Id);
                        proc.Kill();
                    }
                }
            }
            else
            {
                if (File.Exists(ShutdownCommand))
                {
                    int resultCode = 0;
                    string Output = "";
                    SystemUtils.RunConsoleApp(ShutdownCommand, ShutdownCommandFlags, Environment.CurrentDirectory, TimeSpan.FromMinutes(1), out resultCode, out Output);
                }
                else
                {
                    // Without shutdown.exe, calls the Win32 API for the local machine with a 10
                    // second timeout, apps closed forcibly (1) and a normal reboot (1).
                    InitiateSystemShutdown("", "", 10, 1, 1);
                }
            }

            // Returns true in every case, whether or not a restart was actually started.
            return true;
        }

        public static Boolean ReleaseDHCPLeases()
        {
            int resultCode = 0;
            string Output = "";
            // True only when ipconfig started and exited with 0; a timeout gives ExitCode -1 and
            // so false.
            return (SystemUtils.RunConsoleApp("IpConfig.exe", "/Release *",
                                Environment.CurrentDirectory, CommonSettings.Timeouts.dhcpReleaseTimeout, out resultCode, out Output)) && (resultCode == 0);
        }


        public static bool MapNetworkDrive(DiskDriveLetter driveLetter, string path, string username, string password, out string message)
        {
            // Produces e.g. "use Z: \\server\share /user:name secret". Path, user name and
            // password are each quoted when empty or when they hold a space or shell character.
            String fullCommand = String.Format("use {0}: {1} /user:{2} {3}", driveLetter.ToString(), QuoteArgument(path), QuoteArgument(username), QuoteArgument(password));

            int exitCode;

            if (SystemUtils.RunConsoleApp("net", fullCommand, Environment.SystemDirectory, CommonSettings.Timeouts.networkTimeout, out exitCode, out message) && (exitCode == 0))
            {
                return true;
            }
            else
            {
                string alternativeResponse = String.Format("Failed to Map Network Drive {0} to {1}", driveLetter.ToString(), path);
                // On a nonzero exit RunConsoleApp puts the full command, password included, into
                // the message, so the password text is masked before logging.
                string loggedOutput = (string.IsNullOrEmpty(password) || message == null) ? message : message.Replace(password, "********");
                Logs.WriteError(String.Format("{0}, ExitCode={1}, Output={2}",alternativeResponse, exitCode, loggedOutput));
                // The caller gets a generic failure message instead of the runner's text.
                message = alternativeResponse;
                return false;
            }
        }

        private static string QuoteArgument(string value)
        {
            if (value == null)
            {
                value = string.Empty;
            }
            // A non-empty value free of spaces and shell characters passes through unchanged;
            // anything else, including an empty value, is wrapped in double quotes.
            if (value.Length > 0 && value.IndexOfAny(new[] { ' ', '\t', '\n', '\v', '"', '&', '|', '<', '>', '^', '(', ')', '%', '!' }) < 0)
            {
                return value;
            }
            var sb = new System.Text.StringBuilder("\"");
            int backslashes = 0;
            // Backslashes are counted, not copied, until the next character decides how many to
            // emit. Before a quote each is doubled and one more escapes the quote, e.g. a"b
            // becomes "a\"b"; before any other character they are copied as they are.
            foreach (char c in value)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (c == '"')
                {
                    sb.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    sb.Append('\\', backslashes);
                }
                backslashes = 0;
                sb.Append(c);
            }
            // Trailing backslashes are doubled so the closing quote stays a quote, e.g. C:\my dir\
            // becomes "C:\my dir\\".
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        public static bool DisconnectNetworkDrive(DiskDriveLetter driveLetter, out string message)
        {
            // Builds e.g. "use Z: /delete". Failure is handled as in MapNetworkDrive but without
            // masking, since no password appears on this command line.
            String fullCommand = String.Format("use {0}: /delete", driveLetter.ToString());

            int exitCode;


            if (SystemUtils.RunConsoleApp("net", fullCommand, Environment.SystemDirectory, CommonSettings.Timeouts.networkTimeout, out exitCode, out message) && (exitCode == 0))
            {
                return true;
            }
            else
            {
                string alternativeResponse = String.Format("Failed to Unmap Network Drive {0}", driveLetter.ToString());
                Logs.WriteError(String.Format("{0}, ExitCode={1}, Output={2}",alternativeResponse, exitCode, message));
                message = alternativeResponse;
                return false;
            }
        }
    }
}
