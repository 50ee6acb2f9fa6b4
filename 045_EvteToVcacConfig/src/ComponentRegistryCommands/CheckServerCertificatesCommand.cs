/*
 * Lists the component registry's services, using registration data read from a SQL database, while
 * capturing the framework's internal System.Net trace in memory so that certificate trust problems
 * can be shown. CommandDefinition declares the SQL connection arguments and links them in pairs.
 * Execute receives the parsed values. It first attaches a trace listener to the internal web trace
 * source through reflection. It then reads the registration data from the database, builds a
 * registry client from it and lists all services. The captured trace is printed only when that
 * sequence throws; success prints a message and returns 0.
 */
namespace EvteTo.VcacConfig.ComponentRegistryCommands
{
    using System;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Reflection;
    using WellaNor.Common.Parsing;

    /// <summary>
    /// Wrapper for the RetrieveServerCertificates Routine. Used to retrieve server certificates from different endpoints.
    /// </summary>
    internal static class CheckServerCertificatesCommand
    {
        /// <summary>
        /// Gets the command line definition for command checkservercertificates
        /// </summary>
        public static CommandLineSubCommand CommandDefinition
        {
            get
            {
                CommandLineArgument sqlDbArgument = Arguments.SqlDatabase(ConfigStrings.ArgSqlDatbaseParameterHelpMessage);
                CommandLineArgument sqlDbServerArgument = Arguments.SqlServer(ConfigStrings.ArgSqlServerParameterHelpMessage);
                CommandLineArgument encryptDbConnectionArgument = Arguments.SqlDatabaseEncryptConnection(ConfigStrings.ArgSqlDatabaseEncryptConnectionParameterHelpMessage, false);
                CommandLineArgument usernameArgument = Arguments.SqlUserName();
                CommandLineArgument passwordArgument = Arguments.SqlPassword();
                // Database with server, and user name with password, are linked in both directions
                // through DependsOn, so the pairing applies whichever member of a pair is given.
                sqlDbArgument.DependsOn.Add(sqlDbServerArgument);
                sqlDbServerArgument.DependsOn.Add(sqlDbArgument);
                usernameArgument.DependsOn.Add(passwordArgument);
                passwordArgument.DependsOn.Add(usernameArgument);

                return new CommandLineSubCommand()
                {
                    IndexName = "CheckServerCertificates",
                    HelpMessage = ConfigStrings.CmdCheckServerCertificatesHelpMessage,
                    ExecuteCommand = Execute,
                    CommandLineArguments =
                    {
                        sqlDbArgument,
                        sqlDbServerArgument,
                        encryptDbConnectionArgument,
                        usernameArgument,
                        passwordArgument,
                        Arguments.Verbose()
                    }
                };
            }
        }

        /// <summary>
        /// Check Server Certificates on all endpoints.
        /// </summary>
        /// <param name="parser">Command line arguments parser.</param>
        /// <returns>Zero on success and non-zero on error.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static int Execute(CommandLineParser parser)
        {
            // Capture cert trust problems    
            using (StringWriter sw = new StringWriter(System.Globalization.CultureInfo.InvariantCulture))
            {
                try
                {
                    // The listener writes into sw, whose text is printed only in the catch block;
                    // on success the captured trace is dropped when the writer is disposed.
                    var textWriterTraceListener = new TextWriterTraceListener(sw);

                    // Look up the internal s_LoggingEnabled field and Web trace source    
                    Type type = typeof(HttpWebRequest).Assembly.GetType("System.Net.Logging");
                    // System.Net.Logging is internal to the framework, so its members are reached
                    // by reflection by name. Mono's has no such switch: there the check runs without the trace.
                    FieldInfo field = type?.GetField(
                        "s_LoggingEnabled",
                        BindingFlags.NonPublic | BindingFlags.Static);
                    // When the field is absent no listener is attached and sw stays empty, but the
                    // registry check still runs; a failure then prints only the exception.
                    if (field != null)
                    {
                        PropertyInfo property = type.GetProperty(
                            "Web",
                            BindingFlags.NonPublic | BindingFlags.Static);
                        TraceSource webTraceSource = property.GetValue(null, null) as TraceSource;
                    
                        // Set the static field s_LoggingEnabled = true
                        field.SetValue(null, true); 
                        // The source is read again after logging has been switched on, and the
                        // level and listener below are applied to this second reading.
                        webTraceSource = property.GetValue(null, null) as TraceSource;

                        // Verbose traces at SourceLevels.Verbose; otherwise Information, which
                        // still passes critical, error, warning and informational events.
                        if (parser.IsArgumentSet(Arguments.VerboseIndex))
                        {
                            webTraceSource.Switch.Level = SourceLevels.Verbose;
                        }
                        else
                        {
                            webTraceSource.Switch.Level = SourceLevels.Information;
                        }

                        webTraceSource.Listeners.Add(textWriterTraceListener);
                    }

                    // Code that causes our trace to be fired.
                    string server = parser.GetArgument(Arguments.SqlServerIndex);
                    string database = parser.GetArgument(Arguments.SqlDatabaseIndex);
                    bool encryptDbConnection = parser.IsArgumentSet(Arguments.SqlDatabaseEncryptConnectionIndex);
                    string username = parser.GetArgument(Arguments.SqlUserNameIndex);
                    string password = parser.GetArgument(Arguments.SqlPasswordIndex);

                    // Takes the same connection values as the arguments above, but this call
                    // expects the encryption flag last, after the credentials.
                    EvteTo.Cafe.RegistrationData regData = EvteTo.Cafe.Client.RegistrationDataDB.ReadRegistrationDataFromDB(server, database, username, password, encryptDbConnection);

                    EvteTo.Cafe.Client.RegistrationClientFactoryFactory regSolClientCreatorFactory = new EvteTo.Cafe.Client.RegistrationClientFactoryFactory(regData);
                    // Result and Wait block until the asynchronous calls finish, and a failure
                    // arrives wrapped in an AggregateException whose Message may not name the
                    // inner cause, which is why the trace printed below carries the detail.
                    EvteTo.Cafe.ComponentRegistryClient crServiceClient = regSolClientCreatorFactory.Factory.GetSolutionClientAsync().Result;
                    crServiceClient.ListAllServices().Wait();

                    Console.WriteLine(ConfigStrings.CmdCheckServerCertificatesSuccessMessage);
                }
                catch (Exception e)
                {
                    if (parser.IsArgumentSet(Arguments.VerboseIndex))
                    {
                        Console.WriteLine(e);
                    }
                    else
                    {
                        Console.WriteLine(e.Message);
                    }

                    // The trace captured during the failed attempt is printed after the exception
                    // text, whether or not verbose is set.
                    Console.WriteLine(sw.ToString());
                    return 1;
                }
            }

            return 0;
        }
    }
}
