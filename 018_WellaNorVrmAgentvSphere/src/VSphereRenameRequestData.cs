/*
 * Carries the target machine with an optional new name and an optional folder name; a null or
 * empty value makes the rename request skip that step.
 */
namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VSphereRenameRequestData : HypervisorCreateRequestData<VSphereVirtualMachine>
    {
        public string VmName { get; private set; }

        public string FolderName { get; private set; }

        public VSphereRenameRequestData(VSphereVirtualMachine machine, string vmName, string folderName) : 
            base(machine)
        {
            VmName = vmName;
            FolderName = folderName;
        }
    }
}
