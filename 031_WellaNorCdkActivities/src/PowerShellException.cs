using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Management.Automation;

namespace WellaNor.Cdk.Activities
{
    /// <summary>
    /// Thrown when a PowerShell script wrote to its error stream; carries the error records, and
    /// its message lists them after the message of the given exception.
    /// </summary>
    [Serializable]
    public class PowerShellException : Exception
    {
        public PowerShellException(Exception exception, Collection<ErrorRecord> errors)
            : base(string.Join(Environment.NewLine, new[] { exception.Message }.Concat((errors ?? new Collection<ErrorRecord>()).Select(e => e.ToString()))), exception)
        {
            this.Errors = errors;
        }

        public Collection<ErrorRecord> Errors { get; private set; }
    }
}
