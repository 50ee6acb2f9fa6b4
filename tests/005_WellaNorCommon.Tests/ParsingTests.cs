/*
 * Checks the command-line parser and the IPv4 helpers. Sub-commands are registered with their
 * argument definitions, Parse picks a sub-command from the first token and binds the remaining
 * switches to it, and ExecuteSubCommand then runs that sub-command's delegate and returns its
 * value. When Parse fails it throws one CommandParseException that lists every problem it found.
 * The last two tests cover Ipv4Address.TryParse on IPv6 text and the inclusive ranges built by
 * GetIPAddresses.
 */
using WellaNor.Common.Parsing;
using Xunit;

namespace WellaNor.Common.Tests
{
    public class ParsingTests
    {
        [Fact]
        public void ParseDispatchesToTheNamedSubCommandWithItsArguments()
        {
            // Each delegate writes its own marker here, so the test can tell whether install or
            // list was the one that ran.
            string ran = null;
            var parser = new CommandLineParser();
            var install = new CommandLineSubCommand
            {
                IndexName = "Model-Install",
                HelpMessage = "Installs a model",
                ExecuteCommand = p => { ran = "install:" + p.GetArgument(Arguments.NameIndex); return 3; }
            };
            install.CommandLineArguments.Add(Arguments.Name("model name"));
            install.CommandLineArguments.Add(Arguments.Verbose());
            parser.SubCommands.Add(install);
            parser.SubCommands.Add(new CommandLineSubCommand { IndexName = "Model-List", ExecuteCommand = p => { ran = "list"; return 0; } });

            // The lower-case "model-install" still selects "Model-Install", and "--verbose" can
            // come before "-n", as the asserts below show.
            parser.Parse(new[] { "model-install", "--verbose", "-n", "Sales" });

            // The install delegate returns 3, so this shows ExecuteSubCommand hands back the
            // delegate's value.
            Assert.Equal(3, parser.ExecuteSubCommand());
            Assert.Equal("install:Sales", ran);
            Assert.True(parser.IsArgumentSet(Arguments.VerboseIndex));
            // An argument the sub-command does not define reads as unset; asking about it does not
            // throw.
            Assert.False(parser.IsArgumentSet(Arguments.RepositoryRootUriIndex));
        }

        [Fact]
        public void ParseErrorsAreCollectedAndLeaveTheParserUnparsed()
        {
            var parser = new CommandLineParser();
            var install = new CommandLineSubCommand { IndexName = "Model-Install", ExecuteCommand = p => 0 };
            install.CommandLineArguments.Add(Arguments.Name("model name"));
            install.CommandLineArguments.Add(Arguments.FileName("file"));
            parser.SubCommands.Add(install);

            // The unknown "-x" and the missing file-name argument are both reported in the one
            // exception.
            var error = Assert.Throws<CommandParseException>(() => parser.Parse(new[] { "Model-Install", "-x", "-n", "Sales" }));

            Assert.Contains("'-x' is not part of the command 'Model-Install'", error.Message);
            Assert.Contains("required argument '" + Arguments.FileNameIndex + "' is missing", error.Message);
            // A failed Parse leaves no sub-command selected, so asking to execute one throws.
            Assert.Throws<System.InvalidOperationException>(() => parser.ExecuteSubCommand());
            // A name that matches no registered sub-command is a parse error as well.
            Assert.Throws<CommandParseException>(() => parser.Parse(new[] { "Model-Remove" }));
        }

        [Fact]
        public void Ipv4TryParseGivesFalseForIpv6Text()
        {
            Utils.Ipv4Address address;

            // IPv6 text gives false and sets the out value to null.
            Assert.False(Utils.Ipv4Address.TryParse("fe80::1", out address));
            Assert.Null(address);
            Assert.True(Utils.Ipv4Address.TryParse("10.0.0.1", out address));
        }

        [Fact]
        public void Ipv4RangeHoldsBothEndsAndIsEmptyWhenBeginIsAboveEnd()
        {
            Assert.Equal(new[] { "10.0.0.255", "10.0.1.0" },
                System.Linq.Enumerable.Select(Utils.Ipv4Address.GetIPAddresses("10.0.0.255", "10.0.1.0"), a => a.ToString()));
            // When begin equals end, the range holds exactly one address.
            Assert.Single(Utils.Ipv4Address.GetIPAddresses("10.0.0.1", "10.0.0.1"));
            // Counting on from a begin above the end would wrap past 255.255.255.255.
            Assert.Empty(Utils.Ipv4Address.GetIPAddresses("255.255.255.254", "0.0.0.1"));
        }
    }
}
