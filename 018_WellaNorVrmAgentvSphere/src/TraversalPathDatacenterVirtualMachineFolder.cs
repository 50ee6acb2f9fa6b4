namespace WellaNor.Vrm.Agent.vSphere
{
    /// <summary>
    /// Defines a path to the Virtual Machine folder in the Datacenter in vCenter
    /// </summary>
    internal class TraversalPathDatacenterVirtualMachineFolder : TraversalPathRecursive
    {
        /// <summary>
        /// The path runs through the datacenter to its virtual machine folder.
        /// </summary>
        protected override void CreateTraversalSpecs()
        {
            RecurseThroughDataCenterToVirtualMachine();
        }
    }
}
