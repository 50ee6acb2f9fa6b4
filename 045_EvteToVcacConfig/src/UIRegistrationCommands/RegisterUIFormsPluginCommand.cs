/*
 * Implements the RegisterUIFormsPlugin subcommand: Execute reads the whole JSON file named by the
 * file-name option and hands its text to Registration.RegisterUIFormsPlugin. A missing file, a
 * read error or a failed registration all land in the single catch, which prints the full
 * exception when verbose is set, or just its message, and returns GeneralError; otherwise the
 * result is Ok.
 */
using WellaNor.Common.Parsing;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using EvteTo.Cafe.Client;

namespace EvteTo.VcacConfig.UIRegistrationCommands
{
    static internal class RegisterUIFormsPluginCommand
    {

        static public CommandLineSubCommand CommandDefinition
        {
            get
            {
                return new CommandLineSubCommand
                {
                    IndexName = "RegisterUIFormsPlugin",
                    HelpMessage = ConfigStrings.CmdRegisterUIFormsPluginHelpMessage,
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
                // The file is read in one piece and passed on as text; nothing here parses or
                // checks the JSON.
                string jsonFileName = parser.GetArgument(Arguments.FileNameIndex);
                string json = File.ReadAllText(jsonFileName);

                Registration.RegisterUIFormsPlugin(json);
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
