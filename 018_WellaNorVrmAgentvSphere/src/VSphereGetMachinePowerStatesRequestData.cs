/*
 * Carries the management endpoint whose host or cluster is scanned for machine power states.
 */
namespace WellaNor.Vrm.Agent.vSphere
{
   internal class VSphereGetMachinePowerStatesRequestData : HypervisorGetMachinesRequestData
   {
      public VSphereGetMachinePowerStatesRequestData(ManagementEndpoint managementEndpoint)
            : base(managementEndpoint)
      {
      }
   }
}
