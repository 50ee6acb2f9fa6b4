/*
 * Builds one traversal spec, hostToVirtualMachine, over the HostSystem vm property with an empty
 * nested list; CreateSelectSpec builds the specs before returning them as an array.
 */
using EvteTo.vSphere;

namespace WellaNor.Vrm.Agent.vSphere
{
    internal class TraversalPathVirtualMachines : TraversalPathRecursive
    {
        protected override void CreateTraversalSpecs()
        {
            TraversalSpecs.Add(CreateTraversalSpec(
                                      "hostToVirtualMachine", "HostSystem", "vm", new string[0]));
        }

        protected override SelectionSpec[] CreateSelectSpec()
        {
            CreateTraversalSpecs();

            return TraversalSpecs.ToArray();
        }
    }
}
