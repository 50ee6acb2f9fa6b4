/*
 * Carries a source string and a destination string as settable properties.
 */
namespace EvteTo.RaldaVik.Management.Commands.HotfixInstall.Contracts
{
    public class BinarySyncArgument
    {
        public string Source { get; set; }
        public string Destination { get; set; }
    }
}
