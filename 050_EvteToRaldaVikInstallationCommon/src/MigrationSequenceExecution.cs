/*
 * Runs one sequence of an extracted package in a new in-process PowerShell session. User data is
 * first injected as session variables. Then the process execution policy is relaxed and the
 * package's sequence command runs. A thrown RuntimeException and the records on the error stream
 * are gathered and raised together as one AggregateException, so the caller sees every error from
 * the run.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using global::EvteTo.RaldaVik.Utilities;

    internal sealed class MigrationSequenceExecution
    {
        private readonly MigrationPackage package;
        private readonly MigrationUserData userData;

        public MigrationSequenceExecution(MigrationPackage package, MigrationUserData userData)
        {
            this.package = package;
            this.userData = userData;
        }

        public void Run(MigrationSequence sequence, MigrationLog log)
        {
            using (PowerShell powershell = PowerShell.Create())
            {
                SessionStateProxy runspace = powershell.Runspace.SessionStateProxy;
                foreach (KeyValuePair<string, object> parameter in this.userData)
                {
                    // Variables must be set before Invoke so the script can read them; key
                    // sourceSqlServer, for example, becomes $sourceSqlServer.
                    runspace.SetVariable(parameter.Key, parameter.Value);
                }

                // Process scope changes the policy only for the current process and leaves the
                // machine and user settings untouched.
                powershell.AddScript("Set-ExecutionPolicy -Scope Process -ExecutionPolicy RemoteSigned -Force");
                powershell.AddScript(package.GetSequenceExecutionCommand(sequence, log));

                List<Exception> exceptions = new List<Exception>();
                try
                {
                    powershell.Invoke();
                }
                catch (RuntimeException ex)
                {
                    exceptions.Add(ex);
                }

                exceptions.AddRange(ProcessErrors(powershell.Streams.Error));

                if (exceptions.Any())
                {
                    throw new AggregateException(CommonStrings.MigrationSequenceExecutionError, exceptions);
                }
            }
        }

        private static IEnumerable<Exception> ProcessErrors(IEnumerable<ErrorRecord> records)
        {
            List<Exception> exceptions = new List<Exception>();
            foreach (ErrorRecord record in records.Where(r => r.Exception != null))
            {
                // A record is dropped only when it is both a security error and the
                // execution-policy override notice, reported when another scope's policy takes
                // precedence; every other record with an exception is kept.
                if (!record.CategoryInfo.Category.Equals(ErrorCategory.SecurityError) ||
                    !record.FullyQualifiedErrorId.Equals("ExecutionPolicyOverride,Microsoft.PowerShell.Commands.SetExecutionPolicyCommand", StringComparison.OrdinalIgnoreCase))
                {
                    exceptions.Add(record.Exception);
                }
            }

            return exceptions;
        }
    }
}
