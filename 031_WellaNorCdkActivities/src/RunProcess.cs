using System;
using System.Activities;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Threading;

using WellaNor.Cdk.Activities.Presentation;
using WellaNor.Repository.Tracking;

namespace WellaNor.Cdk.Activities
{
    /// <summary>
    /// This activity runs a specified process.
    /// </summary>
    [ToolboxBitmap(typeof(RunProcess), @"Presentation.Cdk_Toolbox.bmp")]
    [Designer(typeof(RunProcessDesigner))]
    public class RunProcess : AsyncCodeActivity
    {
        /// <summary>
        /// Gets or sets the value that is the executable application, including the path as necessary.
        /// </summary>
        [RequiredArgument]
        public InArgument<string> Command { get; set; }

        /// <summary>
        /// Gets or sets the value that is the current working directory of the application.
        /// </summary>
        public InArgument<string> WorkingDirectory { get; set; }

        /// <summary>
        /// Gets or sets the value that is the arguments passed to the console application.
        /// </summary>
        public InArgument<string> Arguments { get; set; }

        /// <summary>
        /// If true, the activity waits for the process to exit.
        /// </summary>
        public bool WaitForExit { get; set; }

        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            // Extract the input variables
            string command = this.Command.Get(context);
            string workingDirectory = this.WorkingDirectory.Get(context);
            string arguments = this.Arguments.Get(context);

            // The process runs on a thread-pool thread through the delegate, so the workflow
            // thread is not blocked.
            var runProcessAsyncCall = new Func<string, string, string, ProcessResult>(this.RunProcessImpl);
            context.UserState = Tuple.Create(runProcessAsyncCall, command);

            return runProcessAsyncCall.BeginInvoke(command, workingDirectory, arguments, callback, state);
        }

        protected override void EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            var userState = (Tuple<Func<string, string, string, ProcessResult>, string>)context.UserState;
            ProcessResult processResult = userState.Item1.EndInvoke(result);
            string command = userState.Item2;
            // Without waiting, the result is empty and nothing is logged.
            if (WaitForExit)
            {
                Logs.WriteDebugFormatted(Messages.ProcessExitedWithExitCode, command, processResult.ExitCode);
                if (!string.IsNullOrWhiteSpace(processResult.Output))
                {
                    Logs.WriteDebugFormatted(Messages.ProcessOutput, command, processResult.Output);
                }
                if (!string.IsNullOrWhiteSpace(processResult.Error))
                {
                    Logs.WriteErrorFormatted(Messages.ProcessError, command, processResult.Error);
                }
            }
        }

        private struct ProcessResult
        {
            public string Error;
            public string Output;
            public int ExitCode;
        }
        
        private ProcessResult RunProcessImpl(string fileName, string workingDirectory, string arguments)
        {
            ProcessResult result = new ProcessResult();
            using (var p = new Process())
            {
                StringBuilder error = new StringBuilder();
                StringBuilder output = new StringBuilder();
                p.StartInfo.UseShellExecute = false;
                // Environment variables in the path are expanded, so "%SystemRoot%\\x.exe"
                // resolves to the real folder.
                p.StartInfo.FileName = Environment.ExpandEnvironmentVariables(fileName);
                // A null directory is kept null, so the process starts in the default working
                // directory.
                p.StartInfo.WorkingDirectory = workingDirectory != null
                                                   ? Environment.ExpandEnvironmentVariables(workingDirectory)
                                                   : null;
                p.StartInfo.Arguments = arguments;
                // Output and error are redirected only when waiting, with UseShellExecute false,
                // which the redirection requires.
                p.StartInfo.RedirectStandardOutput = WaitForExit;
                p.StartInfo.RedirectStandardError = WaitForExit;
                // When not waiting, the output pipes are not redirected, and disposing the
                // Process object does not stop the process.
                if (!WaitForExit)
                {
                    p.Start();
                }
                else
                {
                    using (var outputWaitHandle = new AutoResetEvent(false))
                    using (var errorWaitHandle = new AutoResetEvent(false))
                    {
                        // A null Data marks the end of the stream and signals the handle; other
                        // lines are appended.
                        p.OutputDataReceived += (sender, e) =>
                        {
                            if (e.Data == null)
                            {
                                outputWaitHandle.Set();
                            }
                            else
                            {
                                output.AppendLine(e.Data);
                            }
                        };
                        p.ErrorDataReceived += (sender, e) =>
                        {
                            if (e.Data == null)
                            {
                                errorWaitHandle.Set();
                            }
                            else
                            {
                                error.AppendLine(e.Data);
                            }
                        };
                        // Both asynchronous reads begin right after Start, so neither pipe fills
                        // up and stalls the child.
                        p.Start();
                        p.BeginOutputReadLine();
                        p.BeginErrorReadLine();

                        // The parameterless WaitForExit also waits for the redirected streams to
                        // reach end of file, so both builders are complete here.
                        p.WaitForExit();
                        result.Output = output.ToString();
                        result.Error = error.ToString();
                        result.ExitCode = p.ExitCode;
                    }
                }
            }
            return result;
        }
    }
}
