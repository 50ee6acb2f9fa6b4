namespace WellaNor.Common.Parsing
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Globalization;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Command line parser utility
    /// </summary>
    public class CommandLineParser
    {
        private ConsoleColor errorColor = ConsoleColor.Red;
        private ConsoleColor warningColor = ConsoleColor.Yellow;
        private ConsoleColor successColor = ConsoleColor.Green;
        private ConsoleColor infoColor = ConsoleColor.Cyan;

        /// <summary>
        /// State from the last Parse call. Parse and DisplayHelp overwrite it, so one parser holds
        /// the result of only one command line at a time.
        /// </summary>
        private Dictionary<string, string> results;
        private CommandLineSubCommand command;
        private bool parsedSuccessfully;

        public CommandLineParser()
        {
            this.parsedSuccessfully = false;
            this.results = new Dictionary<string, string>();
            this.SubCommands = new List<CommandLineSubCommand>();
        }

        /// <summary>
        /// List of potential sub commands for the command line app. Set the individual sub commands
        /// manually prior calling the "parse" method
        /// </summary>
        public List<CommandLineSubCommand> SubCommands { get; private set; }

        /// <summary>
        /// Parses a list of arguments into its valid inputs and proper results
        /// </summary>
        /// <param name="arguments">Arguments to parse</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public void Parse(string[] arguments)
        {
            // Resetting before any check means that if Parse throws, the parser stays unparsed and
            // its accessors throw.
            this.results.Clear();
            this.command = null;
            this.parsedSuccessfully = false;

            if (arguments == null)
            {
                throw new ArgumentNullException(CommonStrings.NoArgumentsToParse);
            }

            if (this.SubCommands == null)
            {
                throw new InvalidOperationException(CommonStrings.SubCommandNotFound);
            }

            // if no arguments, display some help
            if (arguments.Length == 0 ||
                arguments[0].Equals("help", StringComparison.OrdinalIgnoreCase) ||
                arguments[0].Equals("--help", StringComparison.OrdinalIgnoreCase) ||
                arguments[0].Equals("-h", StringComparison.OrdinalIgnoreCase) ||
                arguments[0] == "-?")
            {
                // display sub help if the next argument is a sub command
                if (arguments.Length > 1 && SubCommands.Any(sc => sc.IndexName.Equals(arguments[1], StringComparison.OrdinalIgnoreCase)))
                {
                    // The help path replaces the results with a single "subcommand" entry, which
                    // ExecuteSubHelpCommand reads.
                    this.results = new Dictionary<string, string> { { "subcommand", arguments[1] } };
                    this.command = new CommandLineSubCommand { ExecuteCommand = ExecuteSubHelpCommand };
                }
                else
                {
                    this.command = new CommandLineSubCommand { ExecuteCommand = ExecuteGenericHelpCommand };
                }

                // always printing help
                this.parsedSuccessfully = true;
                // Help never fails on an unknown name: "help bogus" shows the generic help.
                return;
            }

            // first loop through all commands and find a sub command match
            var command = this.SubCommands.Where(c => c.IndexName.Equals(arguments[0], StringComparison.OrdinalIgnoreCase));

            // verify that we only found one unique command
            if (command.Count() > 1)
            {
                // Sub command names are compared ignoring case. Two sub commands with the same
                // name throw InvalidOperationException. An unknown name throws
                // CommandParseException.
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, CommonStrings.SubCommandMoreThanOnce, arguments[0]));
            }
            else if (command.Count() == 0)
            {
                throw new CommandParseException(CommonStrings.CommandNotFound);
            }

            // this is our matched sub command, start processing arguments
            this.command = command.First();
            var parseErrors = string.Empty;
            // Starts true, and any error below clears it. Errors are collected rather than thrown
            // at once, so the user sees all of them in one exception.
            this.parsedSuccessfully = true;

            // The index moves by two when a flag consumes the token after it as its value.
            for (int index = 1; index < arguments.Length; index++)
            {
                // find all arguments that match the current argument flag
                var matchArgs = this.command.CommandLineArguments.Where(a => a.CommandFlags.Contains(arguments[index]));

                // verify that there are no argument duplicates
                if (matchArgs.Count() > 1)
                {
                    // When two arguments share a flag, an error is added for each time that flag
                    // appears.
                    parseErrors = string.Format(CultureInfo.InvariantCulture, CommonStrings.ParsingError, parseErrors, string.Format(CultureInfo.InvariantCulture, CommonStrings.ArgumentMoreThanOnce, arguments[index]));
                    this.parsedSuccessfully = false;
                }
                else if (matchArgs.Count() == 0)
                {
                    // Tokens used as values are skipped, so only tokens in flag position reach
                    // this point, for example "-x" or a stray extra value.
                    parseErrors = string.Format(CultureInfo.InvariantCulture, CommonStrings.ParsingError, parseErrors, string.Format(CultureInfo.InvariantCulture, CommonStrings.ArgumentNotPartOfCommand, arguments[index], this.command.IndexName));
                    this.parsedSuccessfully = false;
                }
                else
                {
                    var matchedArg = matchArgs.First();

                    // The same argument given through different flags, as in "-f a --foo b",
                    // counts as a repeat. The first value is kept.
                    if (this.results.ContainsKey(matchedArg.IndexName))
                    {
                        parseErrors = string.Format(CultureInfo.InvariantCulture, CommonStrings.ParsingError, parseErrors, string.Format(CultureInfo.InvariantCulture, CommonStrings.ArgumentMoreThanOnce, matchedArg.IndexName));
                        this.parsedSuccessfully = false;

                        // skip the value of the repeated argument
                        if (matchedArg.TakesValue)
                        {
                            index++;
                        }
                    }
                    else if (matchedArg.TakesValue)
                    {
                        // A trailing flag that expects a value is recorded as empty, so the
                        // required-argument check does not also report it as missing.
                        if (index == arguments.Length - 1)
                        {
                            parseErrors = string.Format(CultureInfo.InvariantCulture, CommonStrings.ParsingError, parseErrors, string.Format(CultureInfo.InvariantCulture, CommonStrings.ArgumentExpectsValue, matchedArg.IndexName));
                            this.parsedSuccessfully = false;
                            this.results.Add(matchedArg.IndexName, string.Empty);
                        }
                        else
                        {
                            // The next token is taken as the value even if it looks like a flag:
                            // "-a -b" sets a to "-b".
                            this.results.Add(matchedArg.IndexName, arguments[index + 1]);
                            index++;
                        }
                    }
                    else
                    {
                        // A switch is stored with an empty value. Use IsArgumentSet to test it,
                        // not the value.
                        this.results.Add(matchedArg.IndexName, string.Empty);
                    }
                }
            }

            // verify required arguments and their dependencies
            foreach (var arg in this.command.CommandLineArguments)
            {
                // Required and dependency checks run only after every token has been read, so
                // argument order does not matter.
                if (arg.RequireArgument && !this.results.ContainsKey(arg.IndexName))
                {
                    parseErrors = string.Format(CultureInfo.InvariantCulture, CommonStrings.ParsingError, parseErrors, string.Format(CultureInfo.InvariantCulture, CommonStrings.ArgumentMissing, arg.IndexName));
                    this.parsedSuccessfully = false;
                }

                if (this.results.ContainsKey(arg.IndexName) && arg.DependsOn != null && arg.DependsOn.Count > 0)
                {
                    foreach (var dependency in arg.DependsOn)
                    {
                        // Contains uses the collection's equality check. For CommandLineArgument
                        // that is reference equality, so a dependency must be the same instance
                        // that this sub command holds.
                        if (!this.command.CommandLineArguments.Contains(dependency))
                        {
                            parseErrors = string.Format(CultureInfo.InvariantCulture, CommonStrings.ParsingError, parseErrors, string.Format(CultureInfo.InvariantCulture, CommonStrings.ArgumentDependecyNotFound, arg.IndexName));
                            this.parsedSuccessfully = false;
                        }

                        // Checked by IndexName, whether or not the dependency belongs to this sub
                        // command.
                        if (!this.results.ContainsKey(dependency.IndexName))
                        {
                            parseErrors = string.Format(CultureInfo.InvariantCulture, CommonStrings.ParsingError, parseErrors, string.Format(CultureInfo.InvariantCulture, CommonStrings.ArgumentDependecyNeeded, arg.IndexName, dependency.IndexName));
                            this.parsedSuccessfully = false;
                        }
                    }
                }
            }

            if (!this.parsedSuccessfully)
            {
                // The message joins every error through the ParsingError format, in the order
                // found.
                throw new CommandParseException(parseErrors);
            }
        }

        /// <summary>
        /// Executes the command that was matched up during parse
        /// </summary>
        /// <returns>Command result</returns>
        public int ExecuteSubCommand()
        {
            // Executing is allowed only after a successful Parse, including the help path.
            if (!this.parsedSuccessfully)
            {
                throw new InvalidOperationException(CommonStrings.CommandNotParsed);
            }

            return this.command.ExecuteCommand(this);
        }

        /// <summary>
        /// Whether or not the argument was passed via command line
        /// </summary>
        /// <param name="argumentName">Name of the argument to query</param>
        public bool IsArgumentSet(string argumentName)
        {
            if (!this.parsedSuccessfully)
            {
                throw new InvalidOperationException(CommonStrings.CommandNotParsed);
            }

            return this.results.ContainsKey(argumentName);
        }

        /// <summary>
        /// Gets an argument by index that was passed onto the command line
        /// </summary>
        /// <param name="argumentName">Name of the argument to return</param>
        /// <returns>Return value for argument</returns>
        public string GetArgument(string argumentName)
        {
            if (!this.parsedSuccessfully)
            {
                throw new InvalidOperationException(CommonStrings.CommandNotParsed);
            }

            // Returns null for an argument that was not given. This tells it apart from a switch,
            // whose value is an empty string.
            if (!this.results.ContainsKey(argumentName))
            {
                return null;
            }

            return this.results[argumentName];
        }

        /// <summary>
        /// Gets an argument and splits it into its list counterpart. Ex: input of "-foo apple,cookie,bar" (with comma as separator)
        /// returns { "apple", "cookie", "bar" } for string array
        /// </summary>
        /// <param name="argumentName">Name of the argument to return</param>
        /// <param name="separator">Separator for splitting</param>
        /// <returns>Return string array for argument</returns>
        public string[] GetArgumentList(string argumentName, char[] separator)
        {
            // GetArgument throws for an unparsed parser before the separator is checked.
            string input = this.GetArgument(argumentName);

            if (separator == null)
            {
                throw new ArgumentNullException("separator");
            }

            if (input != null)
            {
                // Empty entries are kept: "a,,b" gives three items, one of them empty.
                return input.Split(separator);
            }

            // Returns null, not an empty array, when the argument was not given.
            return null;
        }

        /// <summary>
        /// Displays help
        /// </summary>
        /// <param name="arguments">Arguments to look for queries</param>
        public void DisplayHelp(string[] arguments)
        {
            if (arguments != null &&
                arguments.Length > 0 &&
                SubCommands.Any(sc => sc.IndexName.Equals(arguments[0], StringComparison.OrdinalIgnoreCase)))
            {
                // Marks the parser as parsed for the moment so GetArgument works inside the sub
                // help, then clears the flag. Earlier parse results are lost.
                this.parsedSuccessfully = true;
                this.results = new Dictionary<string, string> { { "subcommand", arguments[0] } };
                this.ExecuteSubHelpCommand(this);
                this.parsedSuccessfully = false;
            }
            else
            {
                // else there are no arguments to pass onto the generic help command
                this.ExecuteGenericHelpCommand(this);
            }
        }

        /// <summary>
        /// Writes out an error message in red
        /// </summary>
        /// <param name="value">Value to write out</param>
        public void WriteError(object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            this.WriteError(value.ToString());
        }

        /// <summary>
        /// Writes out an error message in red
        /// </summary>
        /// <param name="message">Value to write out</param>
        public void WriteError(string message)
        {
            if (message == null)
            {
                message = string.Empty;
            }

            // The previous colour is restored after writing. The same pattern is used in each
            // Write method.
            var oldConsoleColor = Console.ForegroundColor;

            Console.ForegroundColor = this.errorColor;
            Console.WriteLine(message);

            Console.ForegroundColor = oldConsoleColor;
        }

        /// <summary>
        /// Writes out a warning message in yellow
        /// </summary>
        /// <param name="value">Message to write out</param>
        public void WriteWarning(object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            this.WriteWarning(value.ToString());
        }

        /// <summary>
        /// Writes out a warning message in yellow
        /// </summary>
        /// <param name="message">Message to write out</param>
        public void WriteWarning(string message)
        {
            if (message == null)
            {
                message = string.Empty;
            }

            var oldConsoleColor = Console.ForegroundColor;

            Console.ForegroundColor = this.warningColor;
            Console.WriteLine(message);

            Console.ForegroundColor = oldConsoleColor;
        }

        /// <summary>
        /// Writes out an success message in green
        /// </summary>
        /// <param name="value">Value to write out</param>
        public void WriteSuccess(object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            this.WriteSuccess(value.ToString());
        }

        /// <summary>
        /// Writes out a success message in green
        /// </summary>
        /// <param name="message">Message to write out</param>
        public void WriteSuccess(string message)
        {
            if (message == null)
            {
                message = string.Empty;
            }

            var oldConsoleColor = Console.ForegroundColor;

            Console.ForegroundColor = this.successColor;
            Console.WriteLine(message);

            Console.ForegroundColor = oldConsoleColor;
        }

        /// <summary>
        /// Writes out an info message in cyan
        /// </summary>
        /// <param name="value">Info to write out</param>
        public void WriteInfo(object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            this.WriteInfo(value.ToString());
        }

        /// <summary>
        /// Writes out an info message in cyan
        /// </summary>
        /// <param name="message">Message to write out</param>
        public void WriteInfo(string message)
        {
            if (message == null)
            {
                message = string.Empty;
            }

            var oldConsoleColor = Console.ForegroundColor;

            Console.ForegroundColor = this.infoColor;
            Console.WriteLine(message);

            Console.ForegroundColor = oldConsoleColor;
        }

        /// <summary>
        /// Generic help command to pass to main parser
        /// </summary>
        /// <param name="parser">Parser from command line</param>
        /// <returns>Return value, which should be 0</returns>
        private int ExecuteGenericHelpCommand(CommandLineParser parser)
        {
            Console.WriteLine(CommonStrings.CommandHelpTitle);

            foreach (var subCommand in this.SubCommands)
            {
                // Names are padded to 25 columns so the help messages line up.
                Console.WriteLine(CommonStrings.GenericHelp, subCommand.IndexName.PadRight(25), subCommand.HelpMessage);
            }

            Console.WriteLine(CommonStrings.CommandHelpArgument);

            return 0;
        }

        /// <summary>
        /// Sub help command to pass to main parser
        /// </summary>
        /// <param name="parser">Parser from command line</param>
        /// <returns>Return value, which should be 0</returns>
        private int ExecuteSubHelpCommand(CommandLineParser parser)
        {
            // Looks up the sub command named in the "subcommand" entry that the help path stored.
            var command = this.SubCommands.Where(sc => sc.IndexName.Equals(this.GetArgument("subcommand"), StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

            if (command == null)
            {
                throw new InvalidOperationException(CommonStrings.InvalidSubCommandCall);
            }

            Console.WriteLine();
            Console.WriteLine(string.Format(CultureInfo.CurrentCulture, CommonStrings.SubCommandCommandDescription, command.HelpMessage));
            Console.WriteLine();

            if (command.CommandLineArguments == null || command.CommandLineArguments.Count == 0)
            {
                Console.WriteLine(CommonStrings.CommandTakesNoArguments);
            }
            else
            {
                foreach (var arg in command.CommandLineArguments)
                {
                    var flags = string.Empty;

                    foreach (var flag in arg.CommandFlags)
                    {
                        // Joins all flags with "|", for example "-f|--foo".
                        flags += string.IsNullOrEmpty(flags) ? flag : "|" + flag;
                    }

                    Console.WriteLine(CommonStrings.SubCommandHelpArgument, arg.IndexName);

                    if (arg.TakesValue)
                    {
                        Console.WriteLine(CommonStrings.SubCommandHelpSyntax, flags);
                    }
                    else
                    {
                        Console.WriteLine(CommonStrings.SubCommandHelpSyntaxNoValue, flags);
                    }

                    Console.WriteLine(CommonStrings.SubCommandHelpDescription, arg.HelpMessage);

                    if (arg.RequireArgument)
                    {
                        Console.WriteLine(CommonStrings.SubCommandArgumentRequired);
                    }
                    else
                    {
                        Console.WriteLine(CommonStrings.SubCommandArgumentOptional);
                    }

                    // print out all dependencies this argument has
                    if (arg.DependsOn != null && arg.DependsOn.Count > 0)
                    {
                        var dependencyStr = string.Empty;

                        foreach (var dependency in arg.DependsOn)
                        {
                            // Joins the dependency names with ", ".
                            dependencyStr += string.IsNullOrEmpty(dependencyStr) ? dependency.IndexName : ", " + dependency.IndexName;
                        }

                        Console.WriteLine(CommonStrings.ArgumentRequiresFollowingArguments, dependencyStr);
                    }
                }
            }

            return 0;
        }
    }
}
