/*
 * Process entry point: it hooks the AppDomain unhandled-exception event before anything else, so a
 * crash anywhere in the service gets logged, and then hands control to ServiceBase.Run, which
 * blocks until the service stops.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.ServiceProcess;

using WellaNor.Common.Tracking;

namespace EvteTo.RaldaVik.Management.Agent
{
    [ExcludeFromCodeCoverage]
    internal class Program
    {
        private static void Main()
        {
            AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionHandler;

            ServiceBase[] servicesToRun = 
            {
                new ManagementAgentService()
            };

            ServiceBase.Run(servicesToRun);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Exception is written as trace log before the application crashes.")]
        private static void UnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs e)
        {
            // Objects that are not Exceptions are skipped. Any failure while logging is swallowed
            // so the handler never throws; it still does not stop the process from terminating.
            if (e.ExceptionObject is Exception)
            {
                try
                {
                    Logs.WriteException("This unhandled exception was caught: ", e.ExceptionObject as Exception);
                }
                catch
                {
                    // Eat all exceptions in here
                }
            }
        }
    }
}
