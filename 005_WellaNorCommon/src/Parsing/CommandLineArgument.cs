namespace WellaNor.Common.Parsing
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Argument that can be passed to a command line app. Ex: -foo [bar], where -foo is the command flag
    /// and bar is the value of the argument
    /// </summary>
    public class CommandLineArgument
    {
        /// <summary>
        /// By default an argument takes a value and is required, so optional flags and switches
        /// must change these settings. Flags match case-insensitively, so "-F" matches "-f".
        /// </summary>
        public CommandLineArgument()
        {
            TakesValue = true;
            RequireArgument = true;
            CommandFlags = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            DependsOn = new List<CommandLineArgument>();
        }

        /// <summary>
        /// Name to set the index of the item when it's parsed. Ex: -foo [bar] would return, in the parse result,
        /// "results['myitem']" = [bar], where myitem was the IndexName you set, and -foo was the CommandFlag
        /// </summary>
        public string IndexName { get; set; }

        /// <summary>
        /// These are the inputs from command line, such as "-f" "--foo" that pair up to an argument. For a single
        /// argument, multiple flags may be available if there are interchangeable versions
        /// </summary>
        public ICollection<string> CommandFlags { get; private set; }

        /// <summary>
        /// Item displayed for help
        /// </summary>
        public string HelpMessage { get; set; }

        /// <summary>
        /// Indicates whether the command takes a flag or not. Ex: takes a flag -a apple, or if !TakesValue is -a (no value after)
        /// </summary>
        public bool TakesValue { get; set; }

        /// <summary>
        /// Whether the argument is always required to be passed in
        /// </summary>
        public bool RequireArgument { get; set; }

        /// <summary>
        /// Indicates whether the command depends on another command being passed in. Ex given: -a apple -b beet, we say that -b depends
        /// on -a being passed in. If there are dependencies, but the arguments don't exist, the parsing has errors
        /// </summary>
        public ICollection<CommandLineArgument> DependsOn { get; private set; }
    }
}
