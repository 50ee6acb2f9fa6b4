/*
 * Implements the SetHttpsBinding subcommand: Execute reads the website name and IP address
 * options, asks HttpsBindingConfig for a certificate for that address, then updates or creates the
 * site's HTTPS binding with it. The certificate step must come first because the binding call
 * takes its result; if that step throws, the binding is never touched. Any exception is printed,
 * in full with verbose or as its message alone, and returns GeneralError; otherwise the result is
 * Ok.
 */
using WellaNor.Common.Parsing;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography.X509Certificates;
using EvteTo.Cafe.Client;

namespace EvteTo.VcacConfig.UIRegistrationCommands
{
    static internal class SetHttpsBindingCommand
    {

        /// <summary>
        /// Each read builds a new description that ties the name SetHttpsBinding and the website,
        /// local IP and verbose options to Execute.
        /// </summary>
        static public CommandLineSubCommand CommandDefinition
        {
            get
            {
                return new CommandLineSubCommand
                {
                    IndexName = "SetHttpsBinding",
                    HelpMessage = ConfigStrings.CmdSetHttpsBindingHelpMessage,
                    ExecuteCommand = Execute,
                    CommandLineArguments = { LocalArguments.WebsiteName(),
                                  LocalArguments.LocalIP(),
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
                var siteName = parser.GetArgument(LocalArguments.WebsiteNameIndex);
                var ipAddress = parser.GetArgument(LocalArguments.IPAddressIndex);
                X509Certificate cert = HttpsBindingConfig.FindOrCreateCert(ipAddress);
                HttpsBindingConfig.UpdateOrCreateHttpBinding( cert, siteName);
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
