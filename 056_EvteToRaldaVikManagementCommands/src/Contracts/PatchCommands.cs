/*
 * Declares three compile-time string constants, which are copied into callers when compiled, so
 * callers must be rebuilt to see changed values.
 */
namespace EvteTo.RaldaVik.Management.Commands.HotfixInstall.Contracts
{
    public static class PatchCommands
    {
        public const string PatchBinarySync = "patch-binary-sync";
        public const string PasteBinarySync = "paste";
        public const string ExecutePowerShellSync = "execute-shell";
    }
}
