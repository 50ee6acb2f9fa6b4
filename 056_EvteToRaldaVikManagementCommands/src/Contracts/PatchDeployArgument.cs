/*
 * Groups four settable strings (patch repository, install directory, file location and artifact
 * name); none is checked here.
 */
namespace EvteTo.RaldaVik.Management.Commands.HotfixInstall.Contracts
{
    public class PatchDeployArgument
    {
        public string PatchRepository { get; set; }
        public string InstallDirectory { get; set; }
        public string FileLocation { get; set; }
        public string ArtifactName { get; set; }
    }
}
