/*
 * Implements the RegisterUIPlugin subcommand: the JSON file named by the file-name option is read
 * whole and its text is passed to Registration.RegisterUIPlugin. Any exception from reading or
 * registering is printed, in full with verbose or as its message alone, and turns into
 * GeneralError; success returns Ok.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using WellaNor.Common.Parsing;
using EvteTo.Cafe.Client;

namespace EvteTo.VcacConfig.UIRegistrationCommands
{
    static internal class RegisterUIPluginCommand
    {

        /// <summary>
        /// Each read builds a new description that ties the name RegisterUIPlugin, its help text
        /// and the file-name and verbose options to Execute.
        /// </summary>
        static public CommandLineSubCommand CommandDefinition
        {
            get
            {
                return new CommandLineSubCommand
                {
                    IndexName = "RegisterUIPlugin",
                    HelpMessage = ConfigStrings.CmdRegisterUIPluginHelpMessage,
                    ExecuteCommand = Execute,
                    CommandLineArguments = { Arguments.FileName(ConfigStrings.ArgJsonFileNameHelpMessage, true, true),
                                             Arguments.Verbose()
                  }
                };
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Exception is caught to set statusCode to 1")]
        public static int Execute(CommandLineParser parser)
        {
            try
            {
                string jsonFileName = parser.GetArgument(Arguments.FileNameIndex);
                string json = File.ReadAllText(jsonFileName);

                Registration.RegisterUIPlugin(json);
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

                return (int)CommandLineErrorCode.GeneralError;
            }

            return (int)CommandLineErrorCode.Ok;
        }
    }
}
