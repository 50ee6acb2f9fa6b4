/*
 * Copies registration data from a file into a SQL database. CommandDefinition declares the SQL
 * connection arguments, a file name and verbose, linking database with server and user name with
 * password. Execute reads the file into a RegistrationData object and hands it, with the
 * connection values, to RegistrationDataDB.StoreRegistrationData. Any exception from reading or
 * storing is printed and becomes exit code 1.
 */
namespace EvteTo.VcacConfig.ComponentRegistryCommands
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using WellaNor.Common.Parsing;
    using EvteTo.Cafe;
    using EvteTo.Cafe.Client;

    /// <summary>
    /// Wrapper for the MoveRegistrationDataToDB method. Used to get the registration information from a file and store it in a database.
    /// </summary>
    internal static class MoveRegistrationDataToDBCommand
    {
        /// <summary>
        /// Gets the command line definition for command MoveRegistrationDataToDB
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
                    IndexName = "MoveRegistrationDataToDB",
                    HelpMessage = ConfigStrings.CmdMoveRegistrationDataToDBHelpMessage,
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
        /// Read the registration information from a file and store it in a database.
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
                string username = parser.GetArgument(Arguments.SqlUserNameIndex);
                string password = parser.GetArgument(Arguments.SqlPasswordIndex);
                string fileName = parser.GetArgument(Arguments.FileNameIndex);
                // The encryption switch is a flag: present means true, absent means false.
                bool encryptDbConnection = parser.IsArgumentSet(Arguments.SqlDatabaseEncryptConnectionIndex);

                // The file is read before any database work, so if reading throws,
                // StoreRegistrationData is never called.
                RegistrationData regData = RegistrationData.ReadRegistrationDataFromFile(fileName);
                // This call takes the encryption flag before the credentials, unlike
                // ReadRegistrationDataFromDB, which takes it last; keep that order in mind when
                // editing either move command.
                RegistrationDataDB.StoreRegistrationData(server, database, encryptDbConnection, username, password, regData);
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

            // Reached only when both the file read and the database store finished without
            // throwing.
            return 0;
        }
    }
}
