namespace WellaNor.Setup.Base.CommandLine
{
    using System;

    /// <summary>
    /// Base class for a command-line info object.  If you need to catch other
    /// command-line options each data type they use must be a public member (with
    /// a getter and setter) on your command-line info object and must be
    /// described in the DisplayHelp method of your command-line info object.
    /// </summary>
    public class CommandLineInfo
    {
        /// <summary>
        /// Gets or sets a value that tells the application if help was requested
        /// </summary>
        public Boolean Help { get; set; }

        /// <summary>
        /// Gets or sets a value that tells the application if silent install was requested
        /// </summary>
        public Boolean S { get; set; }

        /// <summary>
        /// Gets or sets a value that tells the application if reboot should be supressed
        /// </summary>
        public Boolean R { get; set; }

        /// <summary>
        /// Gets or sets a value that tells the application the path to the property file
        /// </summary>
        public String P { get; set; }

        /// <summary>
        /// Gets or sets a value that tells the application the path to the feature selection file
        /// </summary>
        public String F { get; set; }

        /// <summary>
        /// Gets or sets a value that tells the application to use the paths specified by /p and /f instead of relying on the VSI
        /// </summary>
        public Boolean Property { get; set; }

        /// <summary>
        /// Gets or sets a value that tells the application to use the feature file specified by /f instead of relying on the VSI
        /// </summary>
        public Boolean Feature { get; set; }

        /// <summary>
        /// Displays help for the command-line options
        /// </summary>
        public virtual void DisplayHelp()
        {
        }
    }
}
