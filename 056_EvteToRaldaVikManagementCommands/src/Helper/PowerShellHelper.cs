using System;
using System.Management.Automation;


namespace EvteTo.RaldaVik.Management.Commands.HotfixInstall.Helper
{
    /// <summary>
    /// Utility class to handle PowerShell Command
    /// </summary>
    public static class PowerShellHelper
    {
        /// <summary>
        /// Method to execute a shell tool by starting a new instance
        /// </summary>
        /// <param name="command">command to be executed</param>
        public static void ExecuteCommand(string command)
        {
            // Each call gets a fresh runspace, so no state carries between commands.
            using (PowerShell PowerShellInstance = PowerShell.Create())
            {
                // Null or empty commands are skipped; script errors in the error stream are
                // raised as an exception here.
                if (command != null && command.Length > 0)
                {
                    PowerShellInstance.AddScript(command);
                    PowerShellInstance.Invoke();
                    if (PowerShellInstance.Streams.Error.Count > 0)
                    {
                        throw new InvalidOperationException(string.Join(Environment.NewLine, PowerShellInstance.Streams.Error));
                    }
                }
            }
        }
    }
}
