/*
 * Implements the process-execution contract by starting the executable hidden and without the
 * shell, then blocking until it exits before reporting its exit code.
 */
using System;
using System.Diagnostics;

namespace WellaNor.Common.Execution
{
    public class LocalProcessExecutionServiceProvider : ILocalProcessExecutionService
    {
       

        public void ExecuteProcess(String executable, String argumentsString, String startIn, out String output, out Int32 exitCode)
        {
            ProcessStartInfo info = new ProcessStartInfo()
            {
                FileName = executable,
                Arguments = argumentsString,
                WindowStyle = ProcessWindowStyle.Hidden,
                UseShellExecute = false,
                CreateNoWindow = true,
                WorkingDirectory = (startIn == null) ? Environment.CurrentDirectory : startIn
            };

            Process process = Process.Start(info);
            // Waits with no timeout, so the caller stays blocked for as long as the child process
            // runs.
            process.WaitForExit();
            exitCode = process.ExitCode;
            output = string.Empty;
        }

       
    }
}
