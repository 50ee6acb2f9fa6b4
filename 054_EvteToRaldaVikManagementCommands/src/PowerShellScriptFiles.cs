namespace EvteTo.RaldaVik.Management.Commands.ExecutePowerShellScript.Helper
{
    /// <summary>
    /// Represents a script name along with a checksum file
    /// </summary>
    public class PowerShellScriptFiles
    {
        /// <summary>
        /// Gets or sets the script file path
        /// </summary>
        public string ScriptFile { get; set; }

        /// <summary>
        /// Gets or sets the checksum file path
        /// </summary>
        public string ChecksumFile { get; set; }
    }
}
