using System;
using System.Diagnostics.CodeAnalysis;
using WellaNor.Common.Parsing;

namespace WellaNor.Repository.Configuration
{
    /// <summary>
    /// Provides the necessary information to the command line parser to execute a command
    /// </summary>
    public static class RepositoryClientSetCredentialsCommand
    {
        /// <summary>
        /// Returns a command line subcommand being defined
        /// </summary>
        public static CommandLineSubCommand CommandDefinition
        {
            get
            {
                // User and password are required arguments, while filename and domain are
                // optional.
                return new CommandLineSubCommand
                {
                    IndexName = "Repo-SetCredentials",
                    HelpMessage = AssemblyStrings.HelpRepositoryClientSetCredentials,
                    ExecuteCommand = Execute,
                    CommandLineArguments = 
                    {
                        Arguments.FileName(AssemblyStrings.HelpRepoFilenameArgument, false, true),
                        Arguments.User(AssemblyStrings.HelpRepoUserArgument, true, true),
                        Arguments.Password(AssemblyStrings.HelpRepoPasswordArgument, true, true),
                        Arguments.Domain(AssemblyStrings.HelpRepoDomainArgument, false, true),
                        Arguments.Verbose()
                    }
                };
            }
        }

        /// <summary>
        /// The method is used to execute a command
        /// </summary>
        /// <param name="parser">The command line parser object passed in with the command having already been parsed</param>
        /// <returns>0 on success or 1 on failure</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Our command line tools' error handling relies on catching exceptions and returning an exit code instead")]
        public static int Execute(CommandLineParser parser)
        {
            try
            {
                // For conditional arguments, use IsArgumentSet() to test whether the argument was set, then
                // use GetArgument() to actually get it
                var configFileName = parser.GetArgument(Arguments.FileNameIndex);

                // The domain may be null when it is not supplied, and it is stored as given.
                var domain = parser.GetArgument(Arguments.DomainIndex);
                var username = parser.GetArgument(Arguments.UserIndex);
                var password = parser.GetArgument(Arguments.PasswordIndex);

                RepositoryClientConfiguration.SetRepositoryClientCredentials(configFileName, username, password, domain);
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
                // The exit code is 1 on any failure; nothing is rolled back, so a partially
                // written section may remain.
                return 1;
            }

            return 0;
        }
    }
}
