namespace WellaNor.Common.Parsing
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A single sub command to use with the command line parser
    /// </summary>
    public class CommandLineSubCommand
    {
        /// <summary>
        /// Starts with an empty argument list. A sub command with no arguments accepts only its own
        /// name on the command line.
        /// </summary>
        public CommandLineSubCommand()
        {
            this.CommandLineArguments = new List<CommandLineArgument>();
        }

        /// <summary>
        /// Index to call when parsing the sub command
        /// </summary>
        public string IndexName { get; set; }

        /// <summary>
        /// Help message to show up on command line when situation occurs
        /// </summary>
        public string HelpMessage { get; set; }

        /// <summary>
        /// Function to use when command is called successfully
        /// </summary>
        public Func<CommandLineParser, int> ExecuteCommand { get; set; }

        /// <summary>
        /// List of valid arguments for commands in this sub command
        /// </summary>
        public ICollection<CommandLineArgument> CommandLineArguments { get; private set; }
    }
}
