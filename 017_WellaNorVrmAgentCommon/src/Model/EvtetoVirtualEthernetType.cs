/*
 * Adapter models a virtual network card can use: E1000, PCNet32 or Vmxnet.
 */
namespace WellaNor.Vrm.Agent.Common.Model
{
    /// <summary>
    /// Available virtual Ethernet adapter types.
    /// </summary>
    public enum EvtetoVirtualEthernetType
    {
        VirtualE1000,
        VirtualPCNet32,
        VirtualVmxnet
    }
}
