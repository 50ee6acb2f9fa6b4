using System;
using System.Diagnostics.CodeAnalysis;
using WellaNor.Common.Parsing;

namespace WellaNor.Repository.Configuration
{
    /// <summary>
    /// Provides the necessary information to the command line parser to execute a command
    /// </summary>
    public static class RepositoryClientRemoveCredentialsCommand
    {
        /// <summary>
        /// Returns a command line subcommand being defined
        /// </summary>
        public static CommandLineSubCommand CommandDefinition
        {
            get
            {
                // The filename argument is optional; when it is omitted, the host's own
                // configuration file is used.
                return new CommandLineSubCommand
                {
                    IndexName = "Repo-RemoveCredentials",
                    HelpMessage = AssemblyStrings.HelpRepositoryClientRemoveCredentials,
                    ExecuteCommand = Execute,
                    CommandLineArguments = 
                {
                    Arguments.FileName(AssemblyStrings.HelpRepoFilenameArgument, false, true),
                    Arguments.Verbose()
                }
                };
            }
        }

        /// <summary>
        /// The method is used to execute this command
        /// </summary>
        /// <param name="parser">The command line parser object passed in with the command having already been parsed</param>
        /// <returns>0 on success or 1 on failure</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Our command line tools' error handling relies on catching exceptions and returning an exit code instead")]
        public static int Execute(CommandLineParser parser)
        {
            try
            {
                // This may be null or empty when the filename was not supplied;
                // RemoveRepositoryClientCredentials then uses the host config file.
                var configFileName = parser.GetArgument(Arguments.FileNameIndex);

                RepositoryClientConfiguration.RemoveRepositoryClientCredentials(configFileName);
            }
            catch (Exception exception)
            {
                // With verbose, the full exception and its stack trace are printed; otherwise only
                // the message is shown.
                if (parser.IsArgumentSet(Arguments.VerboseIndex))
                {
                    // Write out the full exception for troubleshooting purposes
                    Console.WriteLine(exception);
                }
                else
                {
                    Console.WriteLine(exception.Message);
                }
                // The exit code is 1 on any failure, including a file that cannot be opened.
                return 1;
            }

            return 0;
        }
    }
}
