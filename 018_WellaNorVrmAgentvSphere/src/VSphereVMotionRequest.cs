/*
 * Moves a virtual machine to a target cluster, taking the first host in that cluster and the
 * resource pool of that host's parent. When the target is a storage DRS cluster that differs from
 * the machine's current datastore cluster, it asks storage DRS for a relocate placement. When the
 * target is the machine's current SDRS datastore cluster, it moves compute only with an empty
 * relocate spec. Otherwise it reuses the base class's spec, which moves every disk to a named
 * datastore. The base request data is built from the machine and the target datastore name, and
 * inherited helpers read that data.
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
  internal class VSphereVMotionRequest : VSphereMoveRequest
  {
    private readonly VSphereVMotionRequestData requestData;

    public VSphereVMotionRequest(VSphereVMotionRequestData requestData, VSphereHypervisorData hypervisorData, VSphereServer vsphereServer)
      : base(new VSphereMoveRequestData(requestData.Machine, requestData.TargetDatastoreName), hypervisorData, vsphereServer)
    {
      this.requestData = requestData;
    }

    protected override ManagedObjectReference ExecuteTask()
    {
      // RequestData here is the base-class data built in the constructor, not this class's
      // requestData field.
      var virtualMachineMoRef = FindVirtualMachineMoRefByUuid(RequestData.Machine);

      var clusterMoRef = new ManagedObjectReference { type = "ClusterComputeResource", Value = requestData.TargetClusterID };
      ManagedObjectReference[] hosts;

      try
      {
        // Any failure reading the cluster's host list is rethrown as a general Exception. The
        // original exception's text is appended to the message.
        hosts = GetHostsFromCluster(clusterMoRef);
      }
      catch (Exception exc)
      {
        throw new Exception("Target Cluster May Not Exist. Original Exception: " + exc);
      }

      if (hosts.Length == 0)
      {
        throw new Exception("Target Cluster Has No Hosts");
      }

      // No host ranking happens here; the first host the cluster reports is used.
      var hostMoRef = hosts[0];
      var hostPool = GetHostPool(hostMoRef);

      // This must be evaluated before PrepareMachineForTargetCluster, because that method
      // overwrites the machine's DatastoreClusterExternalReferenceId with the target ID, which
      // would make this check always true.
      bool isTransferingBetweenSameSDRSClusters = IsSameDataStoreCluster();

      if (requestData.IsSdrsCluster && !isTransferingBetweenSameSDRSClusters)
      {
        // The machine's ExternalReferenceId is used directly as the VirtualMachine reference value
        // for the placement request.
        var podMoRef = new ManagedObjectReference
        {
          Value = RequestData.Machine.ExternalReferenceId,
          type = "VirtualMachine"
        };

        PrepareMachineForTargetCluster(podMoRef); // copy DiskInfo of machine to request's machine

        var sdrsHelper = new VSphereSdrsHelper(requestData.Machine, VSphereServer);
        Logs.WriteDebugFormatted("Resource Lease Duration for clone request is [{0},{1}]", RequestData.Machine.Name, RequestData.Machine.ResourceLeaseDurationSec);
        // A lease of 0, the factory default, leaves resourceLeaseDurationSecSpecified false, so
        // the lease is not sent; 300 seconds would be sent.
        bool isResourceLeaseDurationSpecified = RequestData.Machine.ResourceLeaseDurationSec > 0;
        var storagePlacementSpec = new StoragePlacementSpec
              {
                type = "relocate",
                resourcePool = hostPool,
                vm = podMoRef,
                host = hostMoRef,
                resourceLeaseDurationSec = RequestData.Machine.ResourceLeaseDurationSec,
                resourceLeaseDurationSecSpecified = isResourceLeaseDurationSpecified,
                podSelectionSpec = sdrsHelper.GetPodSelctionSpec(),
                relocateSpec = new VirtualMachineRelocateSpec()
                {
                  host = hostMoRef,
                  pool = hostPool,
                },
              };
        // The placement result is returned as an object and cast to the task reference that the
        // caller expects.
        return (ManagedObjectReference)VSphereSdrsHelper.ExecuteWithRetry<object>(() => sdrsHelper.MakePlacement(storagePlacementSpec));
      }
      else
      {
        // Moving within the same SDRS datastore cluster sends a spec with only host and pool set,
        // so the datastore is left unchanged.
        var spec = isTransferingBetweenSameSDRSClusters ? new VirtualMachineRelocateSpec() : GetVirtualMachineRelocateSpec(virtualMachineMoRef);
        spec.host = hostMoRef;
        spec.pool = hostPool;

        var relocate = new Func<ManagedObjectReference>(() => VimService.RelocateVM_Task(
          virtualMachineMoRef,
          spec,
          VirtualMachineMovePriority.defaultPriority,
          false));
        return RetryRequestWrapper.Execute<ManagedObjectReference>(relocate);
      }
    }

    private bool IsSameDataStoreCluster()
    {
      // This is true only for SDRS targets whose ID equals the machine's current datastore cluster
      // ID, ignoring case.
      return this.requestData.IsSdrsCluster && string.Equals(requestData.Machine.DatastoreClusterExternalReferenceId, requestData.TargetDatastoreID, StringComparison.InvariantCultureIgnoreCase);
    }

    protected ManagedObjectReference GetHostPool(ManagedObjectReference host)
    {
      // The resource pool belongs to the host's parent compute resource, not to the host.
      var parent = GetManagedObjectReferenceProperty<ManagedObjectReference>(host, "parent");
      return GetManagedObjectReferenceProperty<ManagedObjectReference>(parent, "resourcePool");
    }

    protected ManagedObjectReference[] GetHostsFromCluster(ManagedObjectReference cluster)
    {
      return GetManagedObjectReferenceProperty<ManagedObjectReference[]>(cluster, "host");
    }

    private void PrepareMachineForTargetCluster(ManagedObjectReference machineMoRef)
    {
      VirtualHardware hardware = GetManagedObjectReferenceProperty<VirtualHardware>(machineMoRef, "config.hardware");

      List<VirtualDisk> virtualDisks = hardware.device.OfType<VirtualDisk>().ToList();

      // With no virtual disks, the machine's datastore cluster ID is left unchanged and no
      // locators are set.
      if (virtualDisks.Count <= 0)
      {
        return;
      }

      requestData.Machine.DatastoreClusterExternalReferenceId = requestData.TargetDatastoreID;

      // Model disks and VirtualDisk devices are paired by position. With 3 model disks and 2
      // devices, only the first 2 model disks get locators and the target cluster.
      int minLength = Math.Min(RequestData.Machine.Disks.Count, virtualDisks.Count);
      for (int i = 0; i < minLength; i++)
      {
        RequestData.Machine.Disks[i].SdrsDiskLocator = new PodDiskLocator()
        {
          diskId = virtualDisks[i].key,
        };
        RequestData.Machine.Disks[i].DatastoreClusterId = requestData.TargetDatastoreID;
        requestData.Machine.Disks[i].DatastoreClusterName = requestData.TargetDatastoreName;
      }
    }
  }
}
