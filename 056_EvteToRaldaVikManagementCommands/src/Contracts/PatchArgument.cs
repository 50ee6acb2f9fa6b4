/*
 * Pairs a command identifier string with its argument string; neither is validated.
 */
namespace EvteTo.RaldaVik.Management.Commands.HotfixInstall.Contracts
{
    public class PatchArgument
    {
        public string CommandId { get; set; }
        public string Argument { get; set; }
    }
}
