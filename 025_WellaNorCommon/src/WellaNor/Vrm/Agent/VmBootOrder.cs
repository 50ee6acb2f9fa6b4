/*
 * Boot device kinds for a virtual machine, including an Other value.
 */
namespace WellaNor.Vrm.Agent
{
    public enum VmBootOrder
    {
        Disk,
        CD,
        Network,
        Floppy,
        Other     
    }
}
