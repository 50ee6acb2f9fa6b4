/*
 * These subclasses of TraversalPathRecursive each choose which recursion steps to register by
 * overriding CreateTraversalSpecs, and whether to skip the root folder by overriding
 * IsSkipRootFolder. The resource-pool classes build on TraversalPathComputeResources, so its
 * host-folder and compute-resource steps come first. TraversalPathRoot registers five steps and
 * does not override IsSkipRootFolder.
 */
using EvteTo.vSphere;

namespace WellaNor.Vrm.Agent.vSphere
{
    internal class TraversalPathDataCenters : TraversalPathRecursive
    {
        /// <summary>
        /// The empty body registers no recursion steps, so only the root-folder skip differs from
        /// the base.
        /// </summary>
        protected override void CreateTraversalSpecs()
        {
        }

        protected override bool IsSkipRootFolder()
        {
            return true;
        }
    }

    internal class TraversalPathComputeResources : TraversalPathRecursive
    {
        protected override void CreateTraversalSpecs()
        {
            RecurseThroughHostFolder();
            RecurseThroughComputeResource();
        }

        protected override bool IsSkipRootFolder()
        {
            return true;
        }
    }

    /// <summary>
    /// This class adds nothing of its own: it reuses the two steps and the root-folder skip of
    /// TraversalPathComputeResources.
    /// </summary>
    internal class TraversalPathResourcePoolsInComputeResources : TraversalPathComputeResources
    {
    }

    internal class TraversalPathResourcePoolsInResourcePools : TraversalPathResourcePoolsInComputeResources
    {
        protected override void CreateTraversalSpecs()
        {
            // Calling the base first keeps the inherited steps ahead of the resource-pool step.
            base.CreateTraversalSpecs();
            RecurseThroughAllResourcePools();
        }
    }

    internal class TraversalPathRoot : TraversalPathRecursive
    {
        protected override void CreateTraversalSpecs()
        {
            RecurseThroughHostFolder();
            RecurseThroughHostToVirtualMachine();
            RecurseThroughDataCenterToVirtualMachine();
            RecurseThroughAllResourcePools();
            RecurseThroughComputeResource();
        }
    }
}
