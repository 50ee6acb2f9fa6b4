namespace WellaNor.Vrm.Agent.HyperV
{
    /// <summary>
    /// Identifies the machine whose ISO images are ejected.
    /// </summary>
    public class HyperVEjectCDRequestData : HypervisorEjectCDRequestData<HyperVVirtualMachine>
    {
        public HyperVEjectCDRequestData(HyperVVirtualMachine machine) : base(machine)
        { }
    }
}
