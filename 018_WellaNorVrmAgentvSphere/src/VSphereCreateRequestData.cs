namespace WellaNor.Vrm.Agent.vSphere
{
    /// <summary>
    /// Request data for creating a machine (and for requests that act on an existing one the same
    /// way, such as mounting a CD).
    /// </summary>
    internal class VSphereCreateRequestData : HypervisorCreateRequestData<VSphereVirtualMachine>
    {
        public VSphereCreateRequestData(VSphereVirtualMachine machine)
            : base(machine)
        {
        }
    }
}
