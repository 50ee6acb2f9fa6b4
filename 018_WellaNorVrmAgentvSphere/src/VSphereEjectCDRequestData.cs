/*
 * Carries the target virtual machine of an eject-CD request to its base class.
 */
namespace WellaNor.Vrm.Agent.vSphere
{
   internal class VSphereEjectCDRequestData : HypervisorCreateRequestData<VSphereVirtualMachine>
   {
      public VSphereEjectCDRequestData(VSphereVirtualMachine machine)
         : base(machine)
      {
      }
   }
}
