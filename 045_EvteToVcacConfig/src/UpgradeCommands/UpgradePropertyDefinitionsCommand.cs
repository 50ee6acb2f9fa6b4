/*
 * Defines a subcommand that upgrades property definitions one by one and then deletes those that
 * were migrated. Names containing any character in InvalidCharacters are skipped and collected;
 * after the loop they raise an ApplicationException listing them, so deletion runs only when no
 * name was rejected. An upgrade that returns false or throws ends the command at once with exit
 * code 1, leaving later definitions untouched and nothing deleted. Errors print the whole
 * exception under the verbose argument, otherwise only the message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using WellaNor.Common.Parsing;
using EvteTo.Cafe.Client.Setup;

namespace EvteTo.VcacConfig.UpgradeCommands
{
    internal static class UpgradePropertyDefinitionsCommand
    {
        /// <summary>
        /// Backslash, slash, colon, asterisk, question mark, double quote, angle brackets and pipe;
        /// the verbatim string writes the quote twice.
        /// </summary>
        private const string InvalidCharacters = @"\/:*?""<>|";

        public static CommandLineSubCommand CommandDefinition => new CommandLineSubCommand
        {
            IndexName = "UpgradePropertyDefinitions",
            HelpMessage = ConfigStrings.UpgradePropertyDefinitionsCommandHelpMessage,
            ExecuteCommand = Execute,
            CommandLineArguments =
            {
                Arguments.Verbose()
            }
        };

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        private static int Execute(CommandLineParser parser)
        {
            try
            {
                // Gets property definitions to be upgraded
                var propertyDefinitions = Upgrade.FindPropertyDefinitionsToUpgrade();

                // Holds the names of the properties with names containing Invalid Characters
                var invalidNames = new List<string>();

                // Upgrades property definitions found
                foreach (var propertyDefinition in propertyDefinitions)
                {
                    Console.WriteLine(ConfigStrings.UpgradePropertyDefinitionsCommand_Log_Start, propertyDefinition.Item1,
                        propertyDefinition.Item2);

                    // A rejected name is logged and the loop moves on, so all bad names are
                    // reported together after the loop.
                    if (HasInvalidCharacters(propertyDefinition.Item2))
                    {
                        invalidNames.Add(propertyDefinition.Item2);
                        Console.WriteLine(ConfigStrings.UpgradePropertyDefinitionsCommand_Log_Error,
                        propertyDefinition.Item1, propertyDefinition.Item2);
                    }
                    else
                    {
                        // Upgrades the Property definition
                        var success = false;
                        // An exception here is logged and returns 1 at once, as does a false
                        // result.
                        try
                        {
                            success = Upgrade.UpgradePropertyDefinition(propertyDefinition.Item1);
                            if (!success)
                            {
                                Console.WriteLine(ConfigStrings.UpgradePropertyDefinitionsCommand_Log_Error, propertyDefinition.Item1,
                                    propertyDefinition.Item2);
                                // Returning from inside the loop also skips the invalid-name
                                // report, so names rejected before this point are not listed.
                                return 1;
                            }
                        }
                        catch (Exception ex)
                        {
                            if (parser.IsArgumentSet(Arguments.VerboseIndex))
                            {
                                Console.WriteLine(ex);
                            }
                            else
                            {
                                Console.WriteLine(ex.Message);
                            }
                            Console.WriteLine(ConfigStrings.UpgradePropertyDefinitionsCommand_Log_Error, propertyDefinition.Item1,
                                propertyDefinition.Item2);
                            return 1;
                        }

                        if (success)
                        {
                            Console.WriteLine(ConfigStrings.UpgradePropertyDefinitionsCommand_Log_Complete, propertyDefinition.Item1,
                            propertyDefinition.Item2);
                        }
                        else
                        {
                            Console.WriteLine(ConfigStrings.UpgradePropertyDefinitionsCommand_Log_Error, propertyDefinition.Item1,
                            propertyDefinition.Item2);
                        }
                    }
                }

                if (invalidNames.Count > 0)
                {
                    var joinedNames = string.Join(", ", invalidNames.ToArray());
                    // The format gets the invalid character set first and the comma-joined names
                    // second; names "a/b" and "c:d" become "a/b, c:d".
                    var message = string.Format(CultureInfo.InvariantCulture, ConfigStrings.UpgradePropertyDefinitionsInvalidCharactersMessage, InvalidCharacters, joinedNames);
                    // Thrown inside the outer try, so the catch below prints it and the command
                    // returns 1 before anything is deleted.
                    throw new ApplicationException(message);
                }

                // Deletes the property definitions that were migrated
                var migratedNames = string.Join(", ", Upgrade.FindPropertyDefinitionsToDelete().Select(p => p.Item2));
                // The names are gathered before deletion so the start line and the completion line
                // show the same list.
                Console.WriteLine(ConfigStrings.DeletePropertyDefinitionsCommand_Log_Start, migratedNames);
                // Reached only when no upgrade inside the loop failed or threw.
                Upgrade.DeleteMigratedPropertyDefinitions();
                Console.WriteLine(ConfigStrings.DeletePropertyDefinitionsCommand_Log_Complete, migratedNames);
            }
            catch (Exception ex)
            {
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

        private static Boolean HasInvalidCharacters(string name)
        {
            // IndexOfAny returns -1 when none of the characters occur; "Disk:Size" finds ':' at
            // index 4 and so returns true. A null name throws here.
            return !(name.IndexOfAny(InvalidCharacters.ToCharArray()) == -1);
        }
    }
}
