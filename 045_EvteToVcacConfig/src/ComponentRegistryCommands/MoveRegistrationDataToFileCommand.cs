/*
 * Copies registration data from a SQL database into a file, the reverse of the move-to-database
 * command. CommandDefinition declares the SQL connection arguments, a file name and verbose,
 * linking database with server and user name with password. Execute reads the data with
 * RegistrationDataDB.ReadRegistrationDataFromDB and writes it with StoreRegistrationDataInFile.
 * Any exception from either step is printed and becomes exit code 1.
 */
namespace EvteTo.VcacConfig.ComponentRegistryCommands
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using WellaNor.Common.Parsing;
    using EvteTo.Cafe;
    using EvteTo.Cafe.Client;

    /// <summary>
    /// Wrapper for the MoveRegistrationDataToFile method. Used to get the registration information from a database and store it in a file.
    /// </summary>
    internal static class MoveRegistrationDataToFileCommand
    {
        /// <summary>
        /// Gets the command line definition for command MoveRegistrationDataToFile
        /// </summary>
        public static CommandLineSubCommand CommandDefinition
        {
            get
            {
                CommandLineArgument sqlDbArgument = Arguments.SqlDatabase(ConfigStrings.ArgSqlDatbaseParameterHelpMessage, false);
                CommandLineArgument sqlDbServerArgument = Arguments.SqlServer(ConfigStrings.ArgSqlServerParameterHelpMessage, false);
                CommandLineArgument encryptDbConnectionArgument = Arguments.SqlDatabaseEncryptConnection(ConfigStrings.ArgSqlDatabaseEncryptConnectionParameterHelpMessage, false);
                CommandLineArgument usernameArgument = Arguments.SqlUserName();
                CommandLineArgument passwordArgument = Arguments.SqlPassword();
                // Each pair is linked in both directions, so the dependency applies whichever
                // member of the pair the user supplies.
                sqlDbArgument.DependsOn.Add(sqlDbServerArgument);
                sqlDbServerArgument.DependsOn.Add(sqlDbArgument);
                usernameArgument.DependsOn.Add(passwordArgument);
                passwordArgument.DependsOn.Add(usernameArgument);

                return new CommandLineSubCommand()
                {
                    IndexName = "MoveRegistrationDataToFile",
                    HelpMessage = ConfigStrings.CmdMoveRegistrationDataToFileHelpMessage,
                    ExecuteCommand = Execute,
                    CommandLineArguments =
                    {
                        sqlDbArgument,
                        sqlDbServerArgument,
                        encryptDbConnectionArgument,
                        usernameArgument,
                        passwordArgument,
                        Arguments.FileName(ConfigStrings.ArgFileNameHelpMessage),
                        Arguments.Verbose()
                    }
                };
            }
        }

        /// <summary>
        /// Get the registration information from a database and store it in a file.
        /// </summary>
        /// <param name="parser">Command line arguments parser.</param>
        /// <returns>Zero on success and non-zero on error.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static int Execute(CommandLineParser parser)
        {
            try
            {
                // Get Command
                string server = parser.GetArgument(Arguments.SqlServerIndex);
                string database = parser.GetArgument(Arguments.SqlDatabaseIndex);
                // The encryption switch is a flag: present means true, absent means false.
                bool encryptDbConnection = parser.IsArgumentSet(Arguments.SqlDatabaseEncryptConnectionIndex);
                string username = parser.GetArgument(Arguments.SqlUserNameIndex);
                string password = parser.GetArgument(Arguments.SqlPasswordIndex);
                string fileName = parser.GetArgument(Arguments.FileNameIndex);

                // The database is read first; if that read throws, the file step is never reached,
                // so this command does not create or change the file.
                RegistrationData regData = RegistrationDataDB.ReadRegistrationDataFromDB(server, database, username, password, encryptDbConnection);
                // The data object returned by the read is written out unchanged as the final step.
                regData.StoreRegistrationDataInFile(fileName);
            }
            catch (Exception e)
            {
                // Verbose prints the whole exception with its type, stack trace and inner
                // exceptions; otherwise only the message is shown.
                if (parser.IsArgumentSet(Arguments.VerboseIndex))
                {
                    Console.WriteLine(e);
                }
                else
                {
                    Console.WriteLine(e.Message);
                }

                return 1;
            }

            // Reached only when both the database read and the file write finished without
            // throwing.
            return 0;
        }
    }
}
