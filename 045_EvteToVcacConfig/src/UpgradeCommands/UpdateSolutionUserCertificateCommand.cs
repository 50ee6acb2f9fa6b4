/*
 * Registers the UpdateSolutionUserCertificate subcommand, which renews the solution user through
 * Registration.UpdateSolutionUser. The validity comes from the optional Duration flag or a
 * five-year default, and the resulting expiration time is printed. Any failure, including duration
 * text that cannot be parsed, is printed and becomes exit code 1.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using WellaNor.Common.Parsing;
using EvteTo.Cafe.Client;

namespace EvteTo.VcacConfig.UpgradeCommands
{
    internal static class UpdateSolutionUserCertificateCommand
    {
        public static CommandLineSubCommand CommandDefinition
        {
            get
            {
                return new CommandLineSubCommand
                {
                    IndexName = "UpdateSolutionUserCertificate",
                    HelpMessage = ConfigStrings.CmdUpdateSolutionUserCertificateMessage,
                    ExecuteCommand = Execute,
                    CommandLineArguments =
                    {
                        LocalArguments.Duration(),
                        Arguments.Verbose()
                    }
                };
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static Int32 Execute(CommandLineParser parser)
        {
            try
            {
                // 1826 days is 5 × 365 plus one leap day.
                var duration = new TimeSpan(1826, 0, 0, 0); // 5 year
                if (parser.IsArgumentSet(LocalArguments.DurationIndex))
                {
                    // TimeSpan.Parse accepts forms such as "30" (30 days) or "2.12:00:00" (2 days
                    // 12 hours); text it cannot parse throws and lands in the catch below, and "0"
                    // or "-1" parse but are rejected by the next check.
                    duration = TimeSpan.Parse(parser.GetArgument(LocalArguments.DurationIndex),
                        CultureInfo.CurrentCulture);

                    if (duration.CompareTo(TimeSpan.Zero) <= 0)
                    {
                        throw new InvalidOperationException("Duration must be a positive number");
                    }
                }

                // The printed expiration is computed from the local clock before the update call,
                // so it is approximate and serves only the message.
                var expiration = System.DateTime.Now + duration;

                Registration.UpdateSolutionUser(duration);

                Console.WriteLine(string.Format(CultureInfo.CurrentCulture, ConfigStrings.ExpirationMessage,
                    expiration));
            }
            catch (Exception exception)
            {
                if (parser.IsArgumentSet(Arguments.VerboseIndex))
                {
                    Console.WriteLine(exception);
                }
                else
                {
                    Console.WriteLine(exception.Message);
                }

                return 1;
            }

            return 0;
        }
    }
}
