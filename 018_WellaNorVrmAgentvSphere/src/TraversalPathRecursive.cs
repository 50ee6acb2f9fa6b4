/*
 * Extends the traversal path with named specs that let the property collector walk a vSphere
 * inventory recursively from a folder. CreateSelectSpec first runs CreateTraversalSpecs to append
 * resource-pool, compute-resource and datacenter host-folder specs. It then adds a visitFolders
 * spec over Folder.childEntity whose select set names every spec, itself included. Specs refer to
 * each other by name through SelectionSpec entries, which is how recursion through nested folders
 * and pools is expressed.
 */
using System.Collections.Generic;
using System.Linq;
using EvteTo.vSphere;

namespace WellaNor.Vrm.Agent.vSphere
{
  internal class TraversalPathRecursive : TraversalPath
  {
    private const string VISIT_FOLDERS = "visitFolders";

    public TraversalPathRecursive() {}

    /// <summary>
    /// Each name becomes a SelectionSpec that points to the traversal spec of that name in the same
    /// request, and the resulting array replaces any existing selectSet.
    /// </summary>
    protected void AddSelectionSpecsToTraversalSpec(TraversalSpec traversalSpec, IEnumerable<string> traversalSpecNames) {
      var selectionSpecs = new List<SelectionSpec>();

      foreach (var selectSpecName in traversalSpecNames) {
        var selectSpec = new SelectionSpec
        {
          name = selectSpecName,
        };

        selectionSpecs.Add(selectSpec);
      }

      traversalSpec.selectSet = selectionSpecs.ToArray();
    }

    protected TraversalSpec CreateTraversalSpec(string name, string type, string path, params string [] selectionSpecNames) {
      var traversalSpec = new TraversalSpec
      {
        name = name,
        type = type,
        path = path,
        skip = false,
        skipSpecified = true,
      };

      // Without names the spec gets no select set, so traversal stops at the objects it reaches,
      // as with computeResourceToHost.
      if (selectionSpecNames.Length > 0) {
        AddSelectionSpecsToTraversalSpec(traversalSpec, selectionSpecNames);
      }

      return traversalSpec;
    }

    protected void RecurseThroughAllResourcePools() {
      TraversalSpecs.Add(CreateTraversalSpec("resourcePoolToVirtualMachine", "ResourcePool", "vm"));
      // resourcePoolToResourcePool names itself, so nested pools are followed to any depth and the
      // VMs at each level are reached.
      TraversalSpecs.Add(CreateTraversalSpec("resourcePoolToResourcePool", "ResourcePool", "resourcePool", 
        "resourcePoolToResourcePool", "resourcePoolToVirtualMachine"));
      TraversalSpecs.Add
        (
          CreateTraversalSpec("computeResourceToResourcePool", "ComputeResource", "resourcePool", "resourcePoolToResourcePool", "resourcePoolToVirtualMachine")
        );
    }

    protected void RecurseThroughComputeResource() {
      TraversalSpecs.Add(CreateTraversalSpec("computeResourceToHost", "ComputeResource", "host"));

    }

    protected void RecurseThroughHostFolder() {
      TraversalSpecs.Add(CreateTraversalSpec("datacenterToHostFolder", "Datacenter", "hostFolder", VISIT_FOLDERS));
    }

    protected void RecurseThroughDataCenterToVirtualMachine() {
      TraversalSpecs.Add(CreateTraversalSpec("datacenterToVirtualMachine", "Datacenter", "vmFolder", VISIT_FOLDERS));
    }

    protected void RecurseThroughHostToVirtualMachine() {
      TraversalSpecs.Add(CreateTraversalSpec("hostToVirtualMachine", "HostSystem", "vm", VISIT_FOLDERS));
    }

    protected virtual void CreateTraversalSpecs() {
      RecurseThroughAllResourcePools();
      RecurseThroughComputeResource();
      RecurseThroughHostFolder();
    }

    protected override SelectionSpec[] CreateSelectSpec() 
    {
      CreateTraversalSpecs();

      // With the default specs this yields five names, and adding visitFolders lets the folder
      // spec recurse into nested folders, giving six specs in all.
      var names = TraversalSpecs.Select(x => x.name);

      var visitNames = new List<string>(names);

      visitNames.Add(VISIT_FOLDERS);
      TraversalSpecs.Add(CreateTraversalSpec(VISIT_FOLDERS, "Folder", "childEntity", visitNames.ToArray()));

      TraversalSpecs.ToArray();

      return TraversalSpecs.ToArray();
    }
  }
}
