/*
 * Relocates a virtual machine and every one of its virtual disks to the datastore named by
 * RequestData.ArchiveDatastoreName. The compute resource comes from the machine's parent inventory
 * path, and the host is chosen from that compute resource; both are cached after the first lookup.
 * The environment browser and host are used to query a ConfigTarget, whose datastore list is
 * searched by name. ExecuteTask builds the relocate spec inside the retried lambda, so each retry
 * queries the datastore again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WellaNor.Repository.Tracking;
using Evteto.VSphereInterface;
using WellaNor.Vrm.Agent.Common.Model;
using EvteTo.vSphere;

namespace WellaNor.Vrm.Agent.vSphere
{
  internal class VSphereMoveRequest : VSphereSelectEsxHostRequest<VSphereMoveRequestData>
  {
    private const string DISK_MOVE_TYPE = "moveAllDiskBackingsAndDisallowSharing";
    /// <summary>
    /// Cached by GetComputeResourceMoRef and protected so derived requests can reuse it.
    /// </summary>
    protected ManagedObjectReference computeResourceMoRef;
    private ManagedObjectReference hostMoRef;

    public VSphereMoveRequest(VSphereMoveRequestData requestData, VSphereHypervisorData hypervisorData, VSphereServer vsphereServer)
      : base(requestData, hypervisorData, vsphereServer)
    {
    }

    private IEnumerable<int> GetVirtualDiskDeviceKeys(ManagedObjectReference virtualMachineMoRef)
    {
      var hardware = GetManagedObjectReferenceProperty<VirtualHardware>(virtualMachineMoRef, "config.hardware");

      // Only devices that are VirtualDisk are kept, and their device keys become the diskId values
      // of the relocate spec's disk locators.
      return hardware.device.Where(x => x is VirtualDisk)
        .Select(x => x.key);
    }

    protected ManagedObjectReference GetComputeResourceMoRef()
    {
      if (null == computeResourceMoRef)
      {
        // The overload taking a reference resolves the compute resource for the object found at
        // the machine's ParentIdentity inventory path.
        this.computeResourceMoRef = this.GetComputeResourceMoRef(this.FindMoRefByInventoryPath(this.RequestData.Machine.ParentIdentity));
      }
      return this.computeResourceMoRef;
    }

    private ManagedObjectReference GetHostMoRef()
    {
      if (null == hostMoRef)
      {
        // Depends on GetComputeResourceMoRef, so the compute resource is resolved and cached
        // first.
        this.hostMoRef = this.GetBestHostForVirtualMachineTask(this.GetComputeResourceMoRef(), true);
      }
      return this.hostMoRef;
    }

    private ManagedObjectReference GetEnvironmentBrowser()
    {
      return this.GetManagedObjectReferenceProperty<ManagedObjectReference>(GetComputeResourceMoRef(), "environmentBrowser");
    }

    protected ConfigTarget GetConfigTarget()
    {
      return RetryRequestWrapper.Execute<ConfigTarget>(() => VimService.QueryConfigTarget(GetEnvironmentBrowser(), GetHostMoRef()));
    }

    private bool IsDatastoreMatch(string datastoreName)
    {
      // The name comparison ignores case, so "Archive01" matches "archive01".
      int match = string.Compare(RequestData.ArchiveDatastoreName, datastoreName, /*ignoreCase*/true);
      return (0 == match);
    }

    private ManagedObjectReference GetDatastoreMoRef()
    {
      var configTarget = GetConfigTarget();

      // SingleOrDefault throws InvalidOperationException when two datastores share the name apart
      // from case. No match gives null, which becomes the ArgumentException below.
      var datastoreInfo = configTarget.datastore.SingleOrDefault(x => IsDatastoreMatch(x.name));
      if (null == datastoreInfo)
      {
        var exceptionMessage = string.Format(Resource.InvalidaDataStoreTemplate, RequestData.ArchiveDatastoreName);
        throw new ArgumentException(exceptionMessage);
      }

      return datastoreInfo.datastore.datastore;
    }

    protected VirtualMachineRelocateSpec GetVirtualMachineRelocateSpec(ManagedObjectReference virtualMachineMoRef)
    {
      var virtualMachineRelocateSpec = new VirtualMachineRelocateSpec();

      var datastoreMoRef = GetDatastoreMoRef();
      virtualMachineRelocateSpec.datastore = datastoreMoRef;

      // Each disk gets its own locator that points to the same datastore as the VM, so disks and
      // configuration end up together.
      virtualMachineRelocateSpec.disk = GetVirtualDiskDeviceKeys(virtualMachineMoRef).Select(x => new VirtualMachineRelocateSpecDiskLocator
      {
        datastore = datastoreMoRef,
        diskId = x
      })
      .ToArray();

      return virtualMachineRelocateSpec;
    }

    protected override ManagedObjectReference ExecuteTask()
    {
      var virtualMachineMoRef = FindVirtualMachineMoRefByUuid(RequestData.Machine);

      // RelocateVM_Task returns a task reference, which is what ExecuteTask hands back to its
      // caller.
      var relocate = new Func<ManagedObjectReference>(() => VimService.RelocateVM_Task(
        virtualMachineMoRef,
        GetVirtualMachineRelocateSpec(virtualMachineMoRef),
        VirtualMachineMovePriority.defaultPriority,
        false));
      return RetryRequestWrapper.Execute<ManagedObjectReference>(relocate);
    }
  }
}
