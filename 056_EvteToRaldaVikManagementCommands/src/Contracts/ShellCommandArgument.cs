/*
 * Holds a command string and its argument string separately, without validating either.
 */
namespace EvteTo.RaldaVik.Management.Commands.HotfixInstall.Contracts
{
    public class ShellCommandArgument
    {
        public string Command { get; set; }
        public string CommandArguments { get; set; }
    }
}
