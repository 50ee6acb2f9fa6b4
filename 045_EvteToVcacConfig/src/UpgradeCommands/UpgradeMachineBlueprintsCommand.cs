/*
 * Defines a subcommand that upgrades single-machine blueprints, then multi-machine blueprints,
 * then deletes the migrated blueprints and the multi-machine containers through a SQL connection
 * built from the command-line arguments. Each group of blueprints is started as one task per
 * blueprint, and a shared static semaphore caps how many run the upgrade at once at the
 * concurrency value. Execute overwrites the static concurrency and batch size fields from the
 * arguments before any task starts, so the tasks read the parsed values. A blueprint that fails or
 * throws makes its group throw, which Execute turns into an error line and exit code 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WellaNor.Common.Parsing;
using EvteTo.Cafe.Client.Setup;

namespace EvteTo.VcacConfig.UpgradeCommands
{
    internal static class UpgradeMachineBlueprintsCommand
    {
        /// <summary>
        /// Replaced by each QueueUpgradeTasks call before that call starts its tasks, because
        /// UpgradeBlueprint waits on and releases whatever instance is stored here.
        /// </summary>
        private static SemaphoreSlim semaphore;
        /// <summary>
        /// Default of 3 when the concurrency argument is absent; it also sets the semaphore's
        /// maximum count.
        /// </summary>
        private static int concurrency = 3;
        /// <summary>
        /// Default of 50 when the batch size argument is absent; each blueprint upgrade receives
        /// it.
        /// </summary>
        private static int batchSize = 50;

        public static CommandLineSubCommand CommandDefinition
        {
            get
            {
                var sqlDatabaseParam = Arguments.SqlDatabase(ConfigStrings.ArgSqlDatbaseParameterHelpMessage, true, true);
                var sqlServerParam = Arguments.SqlServer(ConfigStrings.ArgSqlServerParameterHelpMessage, true, true);
                var sqlDatabaseEncryptConnection = Arguments.SqlDatabaseEncryptConnection(ConfigStrings.ArgSqlDatabaseEncryptConnectionParameterHelpMessage, false, false);
                var sqlUserParam = Arguments.SqlUserName();
                var sqlPasswordParam = Arguments.SqlPassword();

                // Each parameter in a pair is added to the other's DependsOn list, linking server
                // with database and user name with password in both directions.
                sqlDatabaseParam.DependsOn.Add(sqlServerParam);
                sqlServerParam.DependsOn.Add(sqlDatabaseParam);
                sqlUserParam.DependsOn.Add(sqlPasswordParam);
                sqlPasswordParam.DependsOn.Add(sqlUserParam);

                return new CommandLineSubCommand
                {
                    IndexName = "UpgradeMachineBlueprints",
                    HelpMessage = ConfigStrings.UpgradeMachineBlueprintsCommandHelpMessage,
                    ExecuteCommand = Execute,
                    CommandLineArguments =
                    {
                        LocalArguments.BatchSize(),
                        LocalArguments.Concurrency(),
                        sqlDatabaseParam,
                        sqlServerParam,
                        sqlDatabaseEncryptConnection,
                        sqlUserParam,
                        sqlPasswordParam,
                        Arguments.Verbose()
                    }
                };
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static int Execute(CommandLineParser parser)
        {
            // Concurrency
            if (parser.IsArgumentSet(LocalArguments.ConcurrencyIndex))
            {
                // TryParse writes straight into the static field: non-numeric text leaves it at 0
                // and throws, and a value such as 0 or -2 parses but fails the positive check, so
                // both cases throw the same message.
                if (int.TryParse(parser.GetArgument(LocalArguments.ConcurrencyIndex), out concurrency))
                {
                    if (concurrency <= 0)
                    {
                        throw new ArgumentException(ConfigStrings.ArgConcurrencyMustBePositive);
                    }
                }
                else
                {
                    throw new ArgumentException(ConfigStrings.ArgConcurrencyMustBePositive);
                }
            }

            // BatchSize
            if (parser.IsArgumentSet(LocalArguments.BatchSizeIndex))
            {
                if (int.TryParse(parser.GetArgument(LocalArguments.BatchSizeIndex), out batchSize))
                {
                    if (batchSize <= 0)
                    {
                        throw new ArgumentException(ConfigStrings.ArgBatchSizeMustBePositive);
                    }
                }
                else
                {
                    throw new ArgumentException(ConfigStrings.ArgBatchSizeMustBePositive);
                }
            }

            // The argument checks above sit outside this try, so their ArgumentException leaves
            // Execute instead of becoming exit code 1.
            try
            {
                var server = parser.GetArgument(Arguments.SqlServerIndex);
                var database = parser.GetArgument(Arguments.SqlDatabaseIndex);
                var username = parser.GetArgument(Arguments.SqlUserNameIndex);
                var password = parser.GetArgument(Arguments.SqlPasswordIndex);
                // Encryption is a flag; its presence alone turns it on, and no value is read.
                var encryptConnection = parser.IsArgumentSet(Arguments.SqlDatabaseEncryptConnectionIndex);

                // Gets single machine blueprints
                var blueprints = Upgrade.FindSingleMachineBlueprintsToUpgrade();

                // Starts an upgrade task for each blueprint and waits for all of them
                QueueUpgradeTasks(blueprints);

                // Gets multi machine blueprints
                blueprints = Upgrade.FindMultiMachineBlueprintsToUpgrade();

                // Starts an upgrade task for each blueprint and waits for all of them
                QueueUpgradeTasks(blueprints);

                // Deletes the blueprints that were migrated
                Upgrade.DeleteMigratedBlueprints();

                // Deletes containers within the blueprints
                Upgrade.DeleteMultiMachineContainers(server, database, encryptConnection, username, password);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ConfigStrings.UpgradeMachineBlueprintsCommand_Error);
                if (parser.IsArgumentSet(Arguments.VerboseIndex))
                {
                    Console.WriteLine(ex);
                }
                else
                {
                    Console.WriteLine(ex.Message);
                }
                return 1;
            }

            return 0;
        }

        private static void QueueUpgradeTasks(IEnumerable<Tuple<Guid, string>> blueprints)
        {
            // Created with no free slots, so every task started below blocks in WaitAsync until
            // Release(concurrency) opens them together. With concurrency 3 and 10 blueprints,
            // three upgrade while seven wait, and each task that finishes frees one slot.
            semaphore = new SemaphoreSlim(0, concurrency);
            var tasks = new List<Task<bool>>();

            foreach (var blueprint in blueprints)
            {
                // Task.Run unwraps the async delegate, so each list entry is the Task<bool>
                // returned by UpgradeBlueprint.
                tasks.Add(Task.Run(() => UpgradeBlueprint(blueprint)));
            }
            semaphore.Release(concurrency);
            // If any task threw, WaitAll throws an AggregateException that reaches Execute's
            // catch; otherwise the results are checked for false below.
            Task.WaitAll(tasks.ToArray());
            if (tasks.Any(t => !t.Result))
            {
                throw new InvalidOperationException("One or more blueprints failed to upgrade.");
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static async Task<bool> UpgradeBlueprint(Tuple<Guid, string> tuple)
        {
            var success = false;

            // The semaphore ensures only n Upgrade tasks can run simultaneously.
            // Waiting asynchronously for proceed signal
            await semaphore.WaitAsync();
            try
            {
                Console.WriteLine(ConfigStrings.UpgradeMachineBlueprintsCommand_Log_Start, tuple.Item1, tuple.Item2);
                // The batch size is read when the upgrade starts, after Execute has parsed it.
                success = await Upgrade.UpgradeBlueprintAsync(tuple.Item1, batchSize);

                if (success)
                {
                    Console.WriteLine(ConfigStrings.UpgradeMachineBlueprintsCommand_Log_Complete, tuple.Item1, tuple.Item2);
                }
                else
                {
                    Console.WriteLine(ConfigStrings.UpgradeMachineBlueprintsCommand_Log_Error, tuple.Item1, tuple.Item2);
                }
            }
            catch (Exception exception)
            {
                // GetBaseException gives the innermost exception, so the log shows the root cause
                // rather than a wrapper around it.
                var baseException = exception.GetBaseException() ?? exception;
                Console.WriteLine(ConfigStrings.UpgradeMachineBlueprintsCommand_Log_Exception, tuple.Item1, tuple.Item2);
                Console.WriteLine(baseException.Message);
                Console.WriteLine(baseException.ToString());
                
                // Rethrowing faults this task, so the failure comes out of WaitAll in
                // QueueUpgradeTasks.
                throw baseException;
            }
            finally
            {
                // Runs after success, a false result and an exception alike, so a failing
                // blueprint still frees its slot for one that is waiting.
                semaphore.Release();
            }

            return success;
        }
    }
}
