using WellaNor.Setup.Base.CommandLine;

namespace SelfServiceConfig.CommandLine
{
    /// <summary>
    /// Option set for console mode. Help, Property and Feature are read by Main but declared on the
    /// base type. Main rejects S and R together, uses P only with S (falling back to the configured
    /// default file when empty), and requires F whenever R is set.
    /// </summary>
    public partial class SelfServiceCommandLineInfo : CommandLineInfo
    {
        /// <summary>
        /// Configure Self Service Web Portal.
        /// The path of the property file used to configure Self Service Web Portal
        /// in command line silent mode.
        /// </summary>
        [CommandLineParameter(
            Command = "P",
            Description = "The path of the property file used to configure Profile Manager Web Portal in command line silent mode.",
            ParameterIndex = 1,
            ParameterType = typeof(string),
            Required = false)]
        public string P { get; set; }

        /// <summary>
        /// Silent configuration mode flag.
        /// </summary>
        [CommandLineParameter(
            Command = "S",
            Description = "Silent configuration mode flag.",
            ParameterIndex = 2,
            ParameterType = typeof(bool),
            DefaultValue = false,
            Required = false)]
        public bool S { get; set; }

        /// <summary>
        /// Remove settings mode flag.
        /// </summary>
        [CommandLineParameter(
            Command = "R",
            Description = "Remove settings mode flag.",
            ParameterIndex = 3,
            ParameterType = typeof(bool),
            DefaultValue = false,
            Required = false)]
        public bool R { get; set; }

        /// <summary>
        /// The path of the property file used to remove settings.
        /// </summary>
        [CommandLineParameter(
            Command = "F",
            Description = "The path of the property file used to remove Profile Manager Web Portal settings.",
            ParameterIndex = 4,
            ParameterType = typeof(string),
            Required = false)]
        public string F { get; set; }
    }
}
