/*
 * Implements the run-prereq subcommand, which runs prerequisite checks and reports them on the
 * console. As with install-db, the definition's arguments and the PrereqCheckerParameters fields
 * both come from command metadata, while the VAMI host and thumbprint are read separately.
 * PrereqCheckRunner.Execute gets two console handlers, and its result dictionary is printed and
 * then scanned to choose the exit code.
 */
using System;
using System.Linq;
using WellaNor.Common.Parsing;
using WellaNor.Tools.PrereqChecker;
using EvteTo.RaldaVik.Utilities;

namespace EvteTo.RaldaVik.Management.Commands.RaldaVikInstaller
{
    internal static class RunPrerequisitesCommand
    {
        public static CommandLineSubCommand CommandDefinition
        {
            get
            {
                var command = new CommandLineSubCommand()
                {
                    IndexName = "run-prereq",
                    ExecuteCommand = Execute,
                };

                ParsingHelper.PopulateCommandLineArgumentsFromMetadata(command);

                return command;
            }
        }

        /// <summary>
        /// Executes the command by doing the following:
        /// 1. Creates a new PrereqCheckerParameters object that contains the given arguments.
        /// 2. Runs the prerequisite checks with the PrereqCheckerParameters and prints the results.
        /// </summary>
        /// <param name="parser">CommandLineParser containing the arguments to be parsed.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static int Execute(CommandLineParser parser) 
        {
            bool status = false;
            var IsVerbose = parser.IsArgumentSet(Arguments.VerboseIndex);
            try
            {
                PrereqCheckerParameters commandParams = new PrereqCheckerParameters();
                var metadataCommand = ParsingHelper.GetMetadataForCommand(CommandDefinition.IndexName);
                MetadataHelper.ParseInputParameters(
                    metadataCommand, commandParams, parameterName => ParsingHelper.ParseParameter(parser, CommandDefinition, parameterName));

                // The VAMI host and thumbprint are set on their own after the metadata parse; they
                // are not filled in by ParseInputParameters.
                commandParams.VirtualApplianceManagementInterfaceHost = ParsingHelper.ParseParameter(parser, CommandDefinition, Arguments.VirtualApplianceManagementInterfaceHostIndex);
                // The thumbprint is looked up under the index defined in LocalArguments, while the
                // host uses the shared Arguments index.
                commandParams.VirtualApplianceManagementInterfaceThumbprint = ParsingHelper.ParseParameter(parser, CommandDefinition, LocalArguments.VirtualApplianceManagementInterfaceThumbprintIndex);

                // For user-facing notices, verbose mode prints the technical information instead
                // of the plain message.
                Action<string, string> notifyMessageHandler = (message, technicalInformation) =>
                {
                    Console.WriteLine(IsVerbose ? technicalInformation : message);
                };

                // Debugger messages always go to the console here, whatever the verbose setting.
                Action<string> notifyDebuggerHandler = message =>
                {
                    Console.WriteLine(message);
                };

                PrereqCheckerResultDictionary resultDictionary = PrereqCheckRunner.Execute(commandParams, notifyDebuggerHandler, notifyMessageHandler, null);

                // An empty dictionary prints nothing but still counts as success below.
                if (resultDictionary.Count > 0)
                {
                    var resultInString = PreReqCheckerHelper.SerializePrereqCheckerResult(resultDictionary);
                    Console.WriteLine(resultInString);
                }

                // Status is true only when no non-null rule has a status other than OK or Fixed;
                // null rules are skipped. For example, statuses OK, Fixed and a third value give a
                // count of 1, so status is false and the exit code is 1.
                status = resultDictionary.Values.SelectMany(rule => rule).Count(rule => (rule != null) && (rule.Status != "OK")
                                                                                                        && (rule.Status != "Fixed")) == 0;
            }
            catch (Exception e)
            {
                if (IsVerbose)
                {
                    Console.WriteLine(e);
                }
                else
                {
                    Console.WriteLine(e.Message);
                }
                // Any exception ends the command with exit code 1, after printing the full
                // exception in verbose mode or only its message otherwise.
                return 1;
            }

            return status ? 0 : 1;
        }
    }
}
