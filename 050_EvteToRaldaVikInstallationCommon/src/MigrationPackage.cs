/*
 * Owns a downloaded migration zip and the temporary folder it is extracted into. The constructor
 * only computes paths, so Extract must run before the command from GetSequenceExecutionCommand
 * points at a real script. That command is a PowerShell call-operator line with both paths in
 * single quotes. Dispose deletes the extracted folder and then the zip, and ignores any failure.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.IO.Compression;

    internal sealed class MigrationPackage : IDisposable
    {
        private readonly string packageFilePath;
        private readonly string packageStorePath;
        private readonly string sequenceExecutionScriptPath;

        public MigrationPackage(string packageFilePath)
        {
            this.packageFilePath = packageFilePath;

            // A fresh GUID folder under the temp path keeps separate runs from colliding; nothing
            // is created on disk until Extract.
            this.packageStorePath = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid().ToString());
            this.sequenceExecutionScriptPath = Path.Combine(this.packageStorePath, "Scripts", "Execute-Sequence.ps1");
        }

        public void Extract()
        {
            ZipFile.ExtractToDirectory(this.packageFilePath, this.packageStorePath);
        }

        public string GetSequenceExecutionCommand(MigrationSequence sequence, MigrationLog log)
        {
            return string.Format(
                CultureInfo.InvariantCulture,
                "&('{0}') -Sequence {1} -Log '{2}'",
                EscapeSingleQuoted(this.sequenceExecutionScriptPath),
                sequence,
                EscapeSingleQuoted(log.GetLocation(sequence)));
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Dispose()
        {
            if (Directory.Exists(this.packageStorePath))
            {
                try
                {
                    Directory.Delete(this.packageStorePath, true);
                }
                catch
                {
                }
            }

            if (File.Exists(this.packageFilePath))
            {
                try
                {
                    File.Delete(this.packageFilePath);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// PowerShell single-quoted strings embed a quote by doubling it, so C:\it's becomes
        /// 'C:\it''s' in the command; null passes through unchanged.
        /// </summary>
        private static string EscapeSingleQuoted(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }
    }
}
