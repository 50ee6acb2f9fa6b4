/*
 * Implements the SynchronizeDatabases subcommand. ValidateArguments checks the type, id,
 * start-page and source options and how they combine. Execute then parses the numeric options and
 * calls the Synchronization methods. With no type option, one SynchronizeDatabases call does the
 * whole job. With a type option, the named types run in a fixed order, ProvisioningGroup, then
 * ReservationPolicy, then Reservation, whatever order they were listed in, and unless
 * continue-on-error is set a failed ProvisioningGroup or ReservationPolicy step returns at once
 * and skips the later steps.
 */
using WellaNor.Common.Parsing;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using EvteTo.Cafe.Client;

namespace EvteTo.VcacConfig.SynchronizationCommands
{
    static internal class SynchronizeDatabasesCommand
    {
        /// <summary>
        /// Each read builds a new subcommand description that ties the name SynchronizeDatabases,
        /// its help text and its eight options to Execute.
        /// </summary>
        static public CommandLineSubCommand CommandDefinition
        {
            get
            {
                return new CommandLineSubCommand
                {
                    IndexName = "SynchronizeDatabases",

                    HelpMessage = ConfigStrings.CmdSynchronizaDatabasesHelpMessage,

                    ExecuteCommand = Execute,

                    CommandLineArguments = {LocalArguments.DatabaseSyncId(),
                                            LocalArguments.DatabaseSyncType(),
                                            LocalArguments.DatabaseSyncStartPage(),
                                            LocalArguments.DatabaseSyncSource(),
                                            LocalArguments.DatabaseSyncPageSize(),
                                            LocalArguments.DatabaseSyncTimeout(),
                                            LocalArguments.ContinueOnError(),
                                            Arguments.Verbose()
                  }
                };
            }
        }

        /// <summary>
        /// Returns Ok only when every sync it runs reports true; a validation failure, a false
        /// result or any exception gives GeneralError. The same console delegate is handed to each
        /// Synchronization call, so all of their messages go to standard output.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The logger has to swallow all exceptions")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Will have to reexamine this later")]
        public static int Execute(CommandLineParser parser)
        {
            Action<string> consoleLogger = delegate(string msg)
            {
                Console.WriteLine(msg);
            };
            bool continueOnError = parser.IsArgumentSet(LocalArguments.ContinueOnErrorIndex);
            bool verbose = parser.IsArgumentSet(Arguments.VerboseIndex);
            
            // Validation runs before any option is parsed, so the parsing below can rely on a
            // start page being a non-negative integer and on ids being GUIDs.
            if (!ValidateArguments(parser))
            {
                return (int)CommandLineErrorCode.GeneralError;
            }

            // Lists are split on commas, so a type of "Reservation,ReservationPolicy" yields two
            // entries.
            string[] syncType = parser.GetArgumentList(LocalArguments.DatabaseSyncTypeIndex, new[] { ',' });
            string startPage = parser.GetArgument(LocalArguments.DatabaseSyncStartPageIndex);
            string pageSize = parser.GetArgument(LocalArguments.DatabaseSyncPageSizeIndex);
            string timeout = parser.GetArgument(LocalArguments.DatabaseSyncTimeoutIndex);
            string[] providedIds = parser.GetArgumentList(LocalArguments.DatabaseSyncIdIndex, new[] { ',' });
            string dataSource = parser.GetArgument(LocalArguments.DatabaseSyncSourceIndex);
            // Only "Cafe" (any case) selects the web API path; a missing source or "RaldaVik" leaves
            // it false.
            bool isWebApi = parser.IsArgumentSet(LocalArguments.DatabaseSyncSourceIndex) && dataSource.Equals("Cafe", StringComparison.OrdinalIgnoreCase);

            //Parsing input
            int numStartPage = 0;
            // The given start page is raised by one before use: 0 becomes 1 and 4 becomes 5.
            // Without the option the value is 1, the same as passing 0.
            if (parser.IsArgumentSet(LocalArguments.DatabaseSyncStartPageIndex) && int.TryParse(startPage, out numStartPage))
            {
                numStartPage++;
            }
            else
            {
                numStartPage = 1;
            }

            // Absent or non-integer text yields 0; any integer, including a negative one, is
            // passed on as given, since validation does not look at these two options.
            int numPageSize = (parser.IsArgumentSet(LocalArguments.DatabaseSyncPageSizeIndex) && int.TryParse(pageSize, out numPageSize)) ? numPageSize :  0;
            int numTimeout = (parser.IsArgumentSet(LocalArguments.DatabaseSyncTimeoutIndex) && int.TryParse(timeout, out numTimeout)) ? numTimeout : 0;

            try
            {
                bool finalResult = true;

                if (parser.IsArgumentSet(LocalArguments.DatabaseSyncTypeIndex))
                {
                    // result starts true, so the check after a skipped type sees either true or
                    // the result of an earlier step that has already passed the same check.
                    bool result = true;

                    // Contains is an exact, case-sensitive match, like the validation, and a type
                    // listed twice still runs once.
                    if (syncType.Contains("ProvisioningGroup"))
                    {
                        // isWebApi reaches only this call and the full-database call; the
                        // reservation calls do not take it.
                        result = Synchronization.SynchronizeProvisioningGroup(consoleLogger,isWebApi, continueOnError, verbose);
                        finalResult = finalResult && result;
                    }

                    // Without continue-on-error, a failed provisioning-group sync stops here,
                    // before either reservation step runs.
                    if (!continueOnError && !result)
                    {
                        return (int)CommandLineErrorCode.GeneralError;
                    }

                    if (syncType.Contains("ReservationPolicy"))
                    {
                        // With ids the id-list overload is called; otherwise the paged overload
                        // gets the start page, page size and timeout. Reading .Result blocks until
                        // the task ends, so a failure arrives in the catch below wrapped in an
                        // AggregateException.
                        result = parser.IsArgumentSet(LocalArguments.DatabaseSyncIdIndex) ? Synchronization.SynchronizeReservationPolicyAsync(consoleLogger, providedIds, continueOnError, verbose).Result : Synchronization.SynchronizeReservationPolicyAsync(consoleLogger, numStartPage, numPageSize, numTimeout, verbose).Result;
                        finalResult = finalResult && result;
                    }

                    if (!continueOnError && !result)
                    {
                        return (int)CommandLineErrorCode.GeneralError;
                    }

                    if (syncType.Contains("Reservation"))
                    {
                        // Runs whenever Reservation is selected, always before the reservation
                        // sync itself, and nothing it does feeds the result.
                        Synchronization.DisablePLREdgeReservations(consoleLogger, verbose);
                        result = parser.IsArgumentSet(LocalArguments.DatabaseSyncIdIndex) ? Synchronization.SynchronizeReservationAsync(consoleLogger, providedIds, continueOnError, verbose).Result : Synchronization.SynchronizeReservationAsync(consoleLogger, numStartPage, numPageSize, numTimeout, verbose).Result;
                        // No early return follows this last step; with continue-on-error,
                        // finalResult ends false if any selected step failed.
                        finalResult = finalResult && result;
                    }
                }

                else
                {
                    // With no type option, validation has already rejected ids and a start page,
                    // so only page size and timeout go along with the flags.
                    finalResult = Synchronization.SynchronizeDatabases(consoleLogger, isWebApi, continueOnError, numPageSize, numTimeout, verbose);
                }
                return finalResult ? (int)CommandLineErrorCode.Ok : (int)CommandLineErrorCode.GeneralError;
            }
            catch (Exception e)
            {
                // Verbose output prints the whole exception with its stack trace; otherwise only
                // its message.
                if (verbose)
                {
                    Console.WriteLine(e);
                }   
                else
                {
                    Console.WriteLine(e.Message);
                }              
                return (int)CommandLineErrorCode.GeneralError;
            }
        }
        /// <summary>
        /// Prints the first problem found, using the ConfigStrings formats, and returns false. Type
        /// names are compared ordinally and case-sensitively, while the source is compared ignoring
        /// case.
        /// </summary>
        private static bool ValidateArguments(CommandLineParser parser)
        {
            string[] syncType = parser.GetArgumentList(LocalArguments.DatabaseSyncTypeIndex, new[] { ',' });
            if(parser.IsArgumentSet(LocalArguments.DatabaseSyncTypeIndex))
            {
                // Each listed type must be one of the three exact names, so "reservation" in lower
                // case fails. This runs first, so the checks below only meet known names.
                foreach (string p in syncType)
                {
                    if (!p.Equals("Reservation") && !p.Equals("ReservationPolicy") && !p.Equals("ProvisioningGroup"))
                    {
                        Console.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, ConfigStrings.DatabaseSyncArgumentError, p));
                        return false;
                    }
                }
            }
            
            //NOTE:-id can only be for reservation and reservation policy
            if (parser.IsArgumentSet(LocalArguments.DatabaseSyncIdIndex))
            {
                string[] providedIds = parser.GetArgumentList(LocalArguments.DatabaseSyncIdIndex, new[] { ',' });
                
                // Ids and a start page exclude each other, because Execute picks either the id
                // overload or the paged one.
                if (parser.IsArgumentSet(LocalArguments.DatabaseSyncStartPageIndex))
                {
                    Console.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, ConfigStrings.DatabaseSyncArgumentCombinationError, LocalArguments.DatabaseSyncIdIndex, LocalArguments.DatabaseSyncStartPageIndex));
                    return false;
                }

                if (!parser.IsArgumentSet(LocalArguments.DatabaseSyncTypeIndex))
                {
                    Console.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, ConfigStrings.DatabaseSyncArgumentMissingError, LocalArguments.DatabaseSyncTypeIndex));
                    return false; 
                }

                // An id list applies to exactly one type: "Reservation,ReservationPolicy" with ids
                // fails here, and ProvisioningGroup with ids fails on the next check.
                if(syncType.Length > 1)
                {
                    Console.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, ConfigStrings.DatabaseSyncArgumentCombinationError, LocalArguments.DatabaseSyncIdIndex , parser.GetArgument(LocalArguments.DatabaseSyncTypeIndex)));
                    return false;
                }

                if(!syncType[0].Equals("Reservation") && !syncType[0].Equals("ReservationPolicy"))
                {
                    Console.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, ConfigStrings.DatabaseSyncArgumentCombinationError, LocalArguments.DatabaseSyncIdIndex, syncType[0]));
                    return false;
                }

                Guid providedId;
                // Every comma-separated id must parse as a GUID; the first one that does not is
                // reported.
                foreach(string p in providedIds)
                {
                    if (!Guid.TryParse(p, out providedId))
                    {
                        Console.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, ConfigStrings.DatabaseSyncArgumentError, p));
                        return false;
                    }
                }
            }

            else if(parser.IsArgumentSet(LocalArguments.DatabaseSyncStartPageIndex))
            {
                // The start-page branch repeats the type rules of the id branch: a single type,
                // Reservation or ReservationPolicy.
                if (!parser.IsArgumentSet(LocalArguments.DatabaseSyncTypeIndex))
                {
                    Console.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, ConfigStrings.DatabaseSyncArgumentMissingError, LocalArguments.DatabaseSyncTypeIndex));
                    return false;
                }

                if(syncType.Length > 1)
                {
                    Console.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, ConfigStrings.DatabaseSyncArgumentCombinationError, LocalArguments.DatabaseSyncStartPageIndex, parser.GetArgument(LocalArguments.DatabaseSyncTypeIndex)));
                    return false;
                }

                if(!syncType[0].Equals("Reservation") && !syncType[0].Equals("ReservationPolicy"))
                {
                    Console.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, ConfigStrings.DatabaseSyncArgumentCombinationError, LocalArguments.DatabaseSyncStartPageIndex, syncType[0]));
                    return false;
                }

                int startPage = 0;
                // A negative or non-integer start page is rejected, so Execute only ever adds one
                // to a value of 0 or more; "-1" fails, "2" passes and becomes 3.
                if (!int.TryParse(parser.GetArgument(LocalArguments.DatabaseSyncStartPageIndex), out startPage) || startPage < 0)
                {
                    Console.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, ConfigStrings.DatabaseSyncArgumentError, parser.GetArgument(LocalArguments.DatabaseSyncStartPageIndex)));
                    return false;
                }
            }

            if(parser.IsArgumentSet(LocalArguments.DatabaseSyncSourceIndex))
            {
                string dataSource = parser.GetArgument(LocalArguments.DatabaseSyncSourceIndex);
                // Only RaldaVik or Cafe, in any case, is accepted; Execute treats Cafe as the web
                // API source.
                if (!dataSource.Equals("RaldaVik", StringComparison.OrdinalIgnoreCase) && !dataSource.Equals("Cafe", StringComparison.OrdinalIgnoreCase))
                {
                    Console.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, ConfigStrings.DatabaseSyncArgumentError, parser.GetArgument(LocalArguments.DatabaseSyncSourceIndex)));
                    return false;
                }
            }

            return true;            
        }
    }
}
