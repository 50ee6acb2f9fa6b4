using WellaNor.ManagementModel.Common.Shim;
using WellaNor.Repository.Tracking;
using System;
using System.Collections.Generic;
using System.Data.Services.Client;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace WellaNor.ManagementModel.DataCollection
{
  /// <summary>
  /// Provides functionality for processing transactions for Virtual Machine records.
  /// </summary>
  public static class VirtualMachineProcessor
  {
    /// <summary>
    /// Receives a Virtual Machine entity transmitted from a management endpoint, transforms it, ensures that the required Host records are present, and then inserts or updates it.
    /// </summary>
    /// <param name="dataContext">The System Center Database Context to use for inserting or updating records.</param>
    /// <param name="collectedVm">The collected Virtual Machine information.</param>
    public static void AddOrUpdateVMRecords(ManagementModelEntities dataContext, VirtualMachine collectedVm)
    {
      // This overload matches on VMUniqueID alone and takes the first record found, whichever
      // endpoint it belongs to.
      var existing = dataContext.VirtualMachines
        .Expand(v => v.Host)
        .Expand(v => v.VMDiskHardware)
        .Expand(v => v.VMDiskHardware.First().HostToStorage.Storage)
        .Expand(v => v.VMToNetworks)
        .Expand(v => v.VMToNetworks.First().HostNic)
        .Expand(v => v.VirtualMachineProperties)
        .Where(vm => vm.VMUniqueID == collectedVm.VMUniqueID).FirstOrDefault();

      AddOrUpdateVMRecords(dataContext, collectedVm, existing);
    }

    /// <summary>
    /// Updates virtual machine records in the management model database.
    /// </summary>
    /// <param name="dataContext">The data context for the update.</param>
    /// <param name="collectedVm">The virtual machine collected.</param>
    /// <param name="managementEndpoint">The management endpoint used.</param>
    /// <param name="isDataCollection">Whether the update is from a data collection.</param>
    public static void AddOrUpdateVMRecords(ManagementModelEntities dataContext, VirtualMachine collectedVm, ManagementEndpoint managementEndpoint, bool isDataCollection = true)
    {
      if (isDataCollection)
      {
        // During data collection a machine with a task in progress is left untouched, so collected
        // values cannot overwrite state the running task is still changing.
        var runningTaskCount = dataContext.VirtualMachines.Where(vm => vm.CurrentTask != null && vm.VMUniqueID == collectedVm.VMUniqueID).Count();
        if (runningTaskCount > 0)
        {
          Logs.WriteDebugFormatted(ManagementStrings.VMRecordSkipMessage, collectedVm.VirtualMachineName);
          return; //don't update virtual machine properties during data collection if there are currently tasks running on it that need to complete
        }
      }

      var existing = dataContext.VirtualMachines
          .Expand(v => v.Host)
          .Expand(v => v.VMDiskHardware)
          .Expand(v => v.VMDiskHardware.First().HostToStorage.Storage)
          .Expand(v => v.VMToNetworks)
          .Expand(v => v.VMToNetworks.First().HostNic)
          .Expand(v => v.VirtualMachineProperties)
          .Where(vm => vm.VMUniqueID == collectedVm.VMUniqueID);
      // The same VMUniqueID can appear under more than one endpoint, so only the record whose host
      // belongs to this endpoint is matched; with no such record the collected machine is inserted
      // as new.
      var existingMachine = existing.Where(vm => vm.Host.ManagementEndpoint.ManagementEndpointID == managementEndpoint.ManagementEndpointID).FirstOrDefault();

      AddOrUpdateVMRecords(dataContext, collectedVm, existingMachine);
    }

    /// <summary>
    /// Reconciles the disk hardware for a virtual machine.
    /// </summary>
    /// <param name="dataContext">The data context to use.</param>
    /// <param name="existingMachine">The existing machine to reconcile disk hardware.</param>
    /// <param name="collectedMachine">The collected machine.</param>
    public static void ReconcileVmDiskHardware(ManagementModelEntities dataContext, VirtualMachine existingMachine, VirtualMachine collectedMachine)
    {
      var existingDiskHardware = new List<VMDiskHardware>();

      //Only load existing disk hardware if there is an existing machine
      if (existingMachine != null)
      {
        existingDiskHardware = dataContext.VMDiskHardwares.Where(vdh => vdh.VirtualMachine.VirtualMachineID == existingMachine.VirtualMachineID).ToList();
      }

      if (existingDiskHardware != null && existingDiskHardware.Count > 0)
      {
        // Check for any existing disk hardware that is not in the collected disk hardware
        foreach (var existingDisk in existingDiskHardware)
        {
          // Disks are matched by ExternalDiskID; any stored disk whose ID is not in the collected
          // list is deleted.
          bool exists = collectedMachine.VMDiskHardware.ToList().Exists(vdh => vdh.ExternalDiskID == existingDisk.ExternalDiskID);
          if (!exists)
          {
            dataContext.DeleteObject(existingDisk);
          }
        }

        // Removed disks are saved before any adds or updates, so the later query in
        // ReconcileDiskHardwareCustomProperties sees only the disks that remain.
        dataContext.SaveChanges();
      }

      // For a new machine there is no stored record, so new child rows link to the collected
      // entity that was just added to the context.
      var parent = existingMachine ?? collectedMachine;

      //now loop through the disk hardware in the collected machine and update/add where needed
      foreach (var collectedDisk in collectedMachine.VMDiskHardware)
      {
        var existingDisk = existingDiskHardware.Where(d => d.ExternalDiskID == collectedDisk.ExternalDiskID).FirstOrDefault();
        if (existingDisk != null)
        {
          existingDisk.Capacity = collectedDisk.Capacity;
          existingDisk.UsedCapacity = collectedDisk.UsedCapacity;
          existingDisk.DiskName = collectedDisk.DiskName;

          if (collectedDisk.HostToStorage != null)
          {
            dataContext.SetLink(existingDisk, d => d.HostToStorage, collectedDisk.HostToStorage);
          }

          dataContext.UpdateObject(existingDisk);
        }
        else
        {
          //The disk is not in the existing machine, need to create a new VMDiskHarwdare
          var newVmDiskHarware = new VMDiskHardware()
          {
            Capacity = collectedDisk.Capacity,
            DiskName = collectedDisk.DiskName,
            ExternalDiskID = collectedDisk.ExternalDiskID,
            HostToStorage = collectedDisk.HostToStorage,
            UsedCapacity = collectedDisk.UsedCapacity,
            VMToStorageID = collectedDisk.VMToStorageID,
            IsFixed = collectedDisk.IsFixed,
          };
          dataContext.AddToVMDiskHardwares(newVmDiskHarware);
          dataContext.SetLink(newVmDiskHarware, vdh => vdh.VirtualMachine, parent);

          if (newVmDiskHarware.HostToStorage != null)
          {
            dataContext.SetLink(newVmDiskHarware, d => d.HostToStorage, newVmDiskHarware.HostToStorage);
          }
        }
      }

      // Saved before property reconciliation because that step reads the disks back from the
      // repository.
      dataContext.SaveChanges();

      // Derived properties are rebuilt only for an existing, managed machine that is a component
      // or not a plain template; a machine inserted in this pass gets none yet.
      if (DoPropertyReconcilation(existingMachine))
      {
        ReconcileDiskHardwareCustomProperties(dataContext, existingMachine);
      }
    }

    /// <summary>
    /// Reconciles the network adapters for a virtual machine.
    /// </summary>
    /// <param name="dataContext">The data context to use.</param>
    /// <param name="existingMachine">The existing machine to reconcile network adapters.</param>
    /// <param name="collectedMachine">The collected machine.</param>
    public static void ReconcileVmNetworks(ManagementModelEntities dataContext, VirtualMachine existingMachine, VirtualMachine collectedMachine)
    {
      //can't order these from the DB yet so we'll reorder them later
      var vmNetworks = new List<VMToNetwork>();

      //Only load existing networks if there is an existing machine
      if (existingMachine != null)
      {
        vmNetworks = dataContext.VMToNetwork.Where(vdh => vdh.VirtualMachine.VirtualMachineID == existingMachine.VirtualMachineID).ToList();
      }

      if (vmNetworks != null && vmNetworks.Count > 0)
      {
        // Check for any existing networks that are not in the collected network list
        foreach (var existingAdapter in vmNetworks)
        {
          // Adapters are matched by MAC address; any stored adapter whose MAC is not collected is
          // deleted.
          bool exists = collectedMachine.VMToNetworks.ToList().Exists(vtn => vtn.MacAddress == existingAdapter.MacAddress);
          if (!exists)
          {
            dataContext.DeleteObject(existingAdapter);
          }
        }

        dataContext.SaveChanges();
      }

      var parent = existingMachine ?? collectedMachine;

      //now loop through the network adapters in the collected machine and update/add where needed
      foreach (var collectedAdapter in collectedMachine.VMToNetworks)
      {
        var existingAdapter = vmNetworks.Where(n => n.MacAddress == collectedAdapter.MacAddress).FirstOrDefault();
        if (existingAdapter != null)
        {
          // HostNic is copied even when null, but the link and update are only sent when a HostNic
          // is present.
          existingAdapter.HostNic = collectedAdapter.HostNic;
          if (collectedAdapter.HostNic != null)
          {
            dataContext.SetLink(existingAdapter, a => a.HostNic, collectedAdapter.HostNic);
            dataContext.UpdateObject(existingAdapter);
          }
        }
        else
        {
          var newNetwork = new VMToNetwork()
                             {
                               MacAddress = collectedAdapter.MacAddress,
                               VMToNetworkID = collectedAdapter.VMToNetworkID,
                               NetworkOrder = collectedAdapter.NetworkOrder,
                               HostNic = collectedAdapter.HostNic,
                               VirtualMachine = parent
                             };
          // An adapter with no HostNic is never added, so it leaves no row and produces no network
          // properties.
          if (collectedAdapter.HostNic != null)
          {
            dataContext.AddToVMToNetwork(newNetwork);
            dataContext.SetLink(newNetwork, vtn => vtn.VirtualMachine, parent);
            dataContext.SetLink(newNetwork, vtn => vtn.HostNic, collectedAdapter.HostNic);
          }
        }
      }

      dataContext.SaveChanges();

      if (DoPropertyReconcilation(existingMachine))
      {
        ReconcileNetworkCustomProperties(dataContext, existingMachine);
      }
    }

    /// <summary>
    /// Detects virtual machines, which exist under the specified host in the System Center Data Warehouse but not in the collected virtual machines list and updates its existing values.
    /// </summary>
    /// <param name="dataContext">The System Center database context to use to get a current set of virtual machine records from Repository.</param>
    /// <param name="collectedVirtualMachines">The collected virtual machines to use to compare against.</param>
    /// <param name="host">The host to query for managed virtual machines.</param>
    public static void CheckMissingVirtualMachines(ManagementModelEntities dataContext, List<VirtualMachine> collectedVirtualMachines, Host host)
    {
      var existingMachines = dataContext.VirtualMachines.Where(vm => vm.Host.HostID == host.HostID).ToList();
      // Components are processed before the other machines on the host.
      foreach (var existingMachine in existingMachines.Where(vm => vm.IsComponent))
      {
        CheckMissingVirtualMachine(dataContext, collectedVirtualMachines, existingMachine);
      }

      foreach (var existingMachine in existingMachines.Where(vm => !vm.IsComponent))
      {
        CheckMissingVirtualMachine(dataContext, collectedVirtualMachines, existingMachine);
      }
    }

    /// <summary>
    /// Converts the virtual machine properties of a VirtualMachine to NameValue pairs
    /// </summary>
    /// <param name="virtualMachine">VirtualMachine instance with virtual machine properties</param>
    /// <returns></returns>
    public static List<NameValue> ConvertVirtualMachineProperties(VirtualMachine virtualMachine)
    {
      List<NameValue> virtualMachineProperties = new List<NameValue>();
      foreach (VirtualMachineProperty vmProperty in virtualMachine.VirtualMachineProperties)
      {
        virtualMachineProperties.Add(new NameValue()
        {
          Name = vmProperty.PropertyName,
          Value = vmProperty.PropertyValue,
          IsEncrypted = vmProperty.IsEncrypted,
          IsHidden = vmProperty.IsHidden,
          IsRuntime = vmProperty.IsRuntime
        });
      }

      return virtualMachineProperties;
    }

    #region Private Methods

    /// <summary>
    /// Process the collected virtual machine
    /// </summary>
    /// <param name="dataContext">The data context to use.</param>
    /// <param name="collectedVm">The collected virtual machine.</param>
    /// <param name="existingMachine">The existing machine to compare to.</param>
    private static void AddOrUpdateVMRecords(ManagementModelEntities dataContext, VirtualMachine collectedVm, VirtualMachine existingMachine)
    {
      if (existingMachine == null)
      {
        VirtualMachine vmParent;
        collectedVm.RecCreationTime = DateTime.UtcNow;
        dataContext.AddToVirtualMachines(collectedVm);
        dataContext.SetLink(collectedVm, v => v.Host, collectedVm.Host);
        if (collectedVm.ParentVirtualMachine != null)
        {
          // The parent is looked up on the same host only; if none is found the link is set to
          // null.
          vmParent = dataContext.VirtualMachines.Where(vm => vm.VMUniqueID == collectedVm.ParentVirtualMachine.VMUniqueID && vm.Host.HostID == collectedVm.Host.HostID).FirstOrDefault();
          dataContext.SetLink(collectedVm, v => v.ParentVirtualMachine, vmParent);
        }
      }
      else
      {
        UpdateVirtualMachine(existingMachine, collectedVm);
        // A template may be reported under a different host; it is relinked only when that host
        // already exists in the repository, otherwise it stays on its old host.
        if (existingMachine.IsTemplate && existingMachine.Host != null && collectedVm.Host != null && existingMachine.Host.HostUniqueID != collectedVm.Host.HostUniqueID)
        {
          var host = dataContext.Hosts.Where(h => h.HostUniqueID == collectedVm.Host.HostUniqueID).FirstOrDefault();
          if (host != null)
          {
            dataContext.SetLink(existingMachine, v => v.Host, host);
          }
        }

        dataContext.UpdateObject(existingMachine);
        if (existingMachine.IsManaged)
        {
          // Values are written with the invariant culture so the stored text does not vary by
          // server locale, e.g. 4096 MB is stored as "4096".
          AddOrUpdateCustomProperty(dataContext, existingMachine, "VirtualMachine.CPU.Count", Convert.ToString(existingMachine.VMCPUs, CultureInfo.InvariantCulture));
          AddOrUpdateCustomProperty(dataContext, existingMachine, "VirtualMachine.Memory.Size", Convert.ToString(existingMachine.VMTotalMemoryMB, CultureInfo.InvariantCulture));
          AddOrUpdateCustomProperty(dataContext, existingMachine, "VirtualMachine.Admin.TotalDiskUsage", Convert.ToString(existingMachine.VMTotalStorageGB, CultureInfo.InvariantCulture));
        }
      }

      // Order matters: disks and networks are saved before properties, and each step saves its own
      // changes.
      ReconcileVmDiskHardware(dataContext, existingMachine, collectedVm);
      ReconcileVmNetworks(dataContext, existingMachine, collectedVm);
      UpdateVirtualMachineCustomProperties(dataContext, existingMachine, collectedVm);
    }

    /// <summary>
    /// Updates the existing virtual machine entity based on the collected virtual machine.
    /// </summary>
    /// <param name="existingVM">The existing virtual machine.</param>
    /// <param name="collectedVM">The collected virtual machine.</param>
    private static void UpdateVirtualMachine(VirtualMachine existingVM, VirtualMachine collectedVM)
    {
      existingVM.VirtualMachineName = collectedVM.VirtualMachineName;
      existingVM.GuestOS = collectedVM.GuestOS;
      existingVM.GuestOSFamily = collectedVM.GuestOSFamily;
      existingVM.VMCPUs = collectedVM.VMCPUs;
      existingVM.VMTotalMemoryMB = collectedVM.VMTotalMemoryMB;
      existingVM.VMTotalStorageGB = collectedVM.VMTotalStorageGB;
      existingVM.VMUsedStorageGB = collectedVM.VMUsedStorageGB;
      existingVM.StoragePath = collectedVM.StoragePath;
      // A machine that is reported again is no longer missing, whatever it was flagged as before.
      existingVM.IsMissing = false;
      existingVM.RecUpdateTime = DateTime.UtcNow;
    }

    /// <summary>
    /// Checks to see if the collected virtual machines contains the existing virtual machine. If it does not, CheckMissingVirtualMachines 
    /// will set the IsMissing property to true or delete the existing virtual machine record depending if the virtual machine is managed or not.
    /// </summary>
    /// <param name="dataContext">The data context being used for virtual machines.</param>
    /// <param name="collectedMachines">The collected machines being checked against existing machines.</param>
    /// <param name="existingMachine">The existing machine being checked against the collected machines.</param>
    private static void CheckMissingVirtualMachine(ManagementModelEntities dataContext, List<VirtualMachine> collectedMachines, VirtualMachine existingMachine)
    {
      var collectedVm = collectedMachines.Where(v => v.VMUniqueID == existingMachine.VMUniqueID).ToList();
      if (collectedVm.Count() == 0)
      {
        // A managed machine is only flagged as missing and kept; an unmanaged one is deleted
        // outright.
        if (existingMachine.IsManaged)
        {
          existingMachine.IsMissing = true;
          dataContext.UpdateObject(existingMachine);
        }
        else
        {
          // An unmanaged template is disabled first, before its machine record is deleted.
          if (existingMachine.IsTemplate)
          {
            //while deleting the virtual machine template (the virtual machine) the template will also be automatically deleted anyway so no need to manually delete it
            VMTemplateProcessor.DisableVirtualMachineTemplate(dataContext, existingMachine);
          }

          dataContext.DeleteObject(existingMachine);

          Logs.WriteDebugFormatted(ManagementStrings.VMRecordMissingMessage, existingMachine.VirtualMachineName);
        }
      }
    }

    /// <summary>
    /// Reconciles the incoming custom properties for a virtual machine.
    /// </summary>
    /// <param name="dataContext">The data repository to use.</param>
    /// <param name="collectedMachine">The virtual machine to reconcile.</param>
    /// <param name="existingMachine">The existing Virtual machine.</param>
    private static void UpdateVirtualMachineCustomProperties(ManagementModelEntities dataContext, VirtualMachine existingMachine, VirtualMachine collectedMachine)
    {
      var existingProperties = new List<VirtualMachineProperty>();
      //Only load the properties if there is an existing VM
      if (existingMachine != null)
      {
        existingProperties = dataContext.VirtualMachineProperties.Where(vmp => existingMachine != null && vmp.VirtualMachine.VirtualMachineID == existingMachine.VirtualMachineID).ToList();
      }

      var parent = existingMachine ?? collectedMachine;
      foreach (var vmProp in collectedMachine.VirtualMachineProperties)
      {
        var existingProp = existingProperties.Where(vmp => vmp.PropertyName == vmProp.PropertyName).FirstOrDefault();
        if (existingProp == null)
        {
          existingProp = new VirtualMachineProperty()
          {
            IsEncrypted = vmProp.IsEncrypted,
            IsHidden = vmProp.IsHidden,
            IsRuntime = vmProp.IsRuntime,
            PropertyName = vmProp.PropertyName,
            PropertyValue = vmProp.PropertyValue,
            VirtualMachine = parent,
          };

          dataContext.AddToVirtualMachineProperties(existingProp);
          dataContext.SetLink(existingProp, p => p.VirtualMachine, parent);
        }
        else
        {
          // Only changed values are sent; stored properties that the collector no longer reports
          // are kept.
          if (existingProp.PropertyValue != vmProp.PropertyValue)
          {
            existingProp.PropertyValue = vmProp.PropertyValue;
            dataContext.UpdateObject(existingProp);
          }
        }
      }

      dataContext.SaveChanges();
    }

    /// <summary>
    /// Reconciles the incoming virtual machine disk hardware properties.
    /// </summary>
    /// <param name="dataContext">The datacontext to use for reconciling.</param>
    /// <param name="machine">The machine being reconciled.</param>
    private static void ReconcileDiskHardwareCustomProperties(ManagementModelEntities dataContext, VirtualMachine machine)
    {
      // Matches the ID property of each numbered disk, for example the base name, then "3", then
      // ".", then the external ID name; the index may have one or two digits.
      var diskIdRegex = new System.Text.RegularExpressions.Regex(string.Format(CultureInfo.InvariantCulture, @"{0}\d{{1,2}}\.{1}", VirtualMachineBase.DiskPropertyBaseName, VirtualMachineBase.ExternalIdPropertyName));
      // Keyed by external disk ID, so each disk's extra properties can follow that disk when its
      // index changes.
      var existingDiskProperties = GetExistingProperties(machine, diskIdRegex, VirtualMachineBase.DiskPropertyBaseName);

      //remove any disk properties already existing, we will be recreating them here
      var propRegex = new System.Text.RegularExpressions.Regex(string.Format(CultureInfo.InvariantCulture, @"{0}\d{{1,2}}", VirtualMachineBase.DiskPropertyBaseName));
      // Every numbered disk property is deleted here and the standard ones are rebuilt below, so
      // the indexes always run 0, 1, 2 with no gaps.
      RemovePropertiesByName(machine, dataContext, propRegex);

      // Add custom properties for Disk Hardware
      List<VMDiskHardware> virtualMachineDiskHardware = dataContext.VMDiskHardwares.Expand(d => d.HostToStorage).Where(d => d.VirtualMachine.VirtualMachineID == machine.VirtualMachineID).ToList();
      int iterator = 0;

      // Indexes come from name order, not from stored order; a disk can therefore move to a
      // different index between runs.
      foreach (VMDiskHardware diskHardware in virtualMachineDiskHardware.OrderBy(d => d.DiskName))
      {
        AddOrUpdateCustomProperty(
          dataContext,
          machine,
          string.Format(CultureInfo.InvariantCulture, "VirtualMachine.Disk{0}.ExternalID", iterator),
          diskHardware.ExternalDiskID);

        AddOrUpdateCustomProperty(
          dataContext,
          machine,
          string.Format(CultureInfo.InvariantCulture, "VirtualMachine.Disk{0}.Name", iterator),
          diskHardware.DiskName);

        AddOrUpdateCustomProperty(
          dataContext,
          machine,
          string.Format(CultureInfo.InvariantCulture, "VirtualMachine.Disk{0}.Size", iterator),
          Convert.ToString(diskHardware.Capacity, CultureInfo.InvariantCulture));

        // HostToStorage is expanded in the query above because its StoragePath is read here.
        AddOrUpdateCustomProperty(
          dataContext,
          machine,
          string.Format(CultureInfo.InvariantCulture, "VirtualMachine.Disk{0}.Storage", iterator),
          diskHardware.HostToStorage != null ? diskHardware.HostToStorage.StoragePath : null);

        // Extra properties of a disk, beyond the four rebuilt above, are carried over under the
        // disk's new index.
        if ((diskHardware.ExternalDiskID != null) && existingDiskProperties.ContainsKey(diskHardware.ExternalDiskID))
        {
          var properties = existingDiskProperties[diskHardware.ExternalDiskID];
          if (properties.Count > 0)
          {
            // The old index is read from the first property of the group; all properties in the
            // group share it.
            int existingDeviceKey = GetDeviceKeyFromPropertyName(properties[0].PropertyName);

            foreach (VirtualMachineProperty virtualMachineProperty in properties)
            {
              //Rename any remaining properties for that device
              // Don't rename Name, External ID, StorageName, and DiskSize properties
              if (!virtualMachineProperty.PropertyName.Equals(string.Format(CultureInfo.InvariantCulture, 
                  "VirtualMachine.Disk{0}.ExternalID", existingDeviceKey)))
              {
                if (!virtualMachineProperty.PropertyName.Equals(string.Format(CultureInfo.InvariantCulture,
                  "VirtualMachine.Disk{0}.Size", existingDeviceKey)))
                {
                  if (!virtualMachineProperty.PropertyName.Equals(string.Format(CultureInfo.InvariantCulture, 
                    "VirtualMachine.Disk{0}.Name", existingDeviceKey)))
                  {
                    if (!virtualMachineProperty.PropertyName.Equals(string.Format(CultureInfo.InvariantCulture, 
                      "VirtualMachine.Disk{0}.Storage", existingDeviceKey)))
                    {
                      // For example, a disk that was Disk2 and is now first in name order has its
                      // extra property renamed from Disk2 to Disk0.
                      virtualMachineProperty.PropertyName = virtualMachineProperty.PropertyName.Replace(existingDeviceKey.ToString(CultureInfo.InvariantCulture), iterator.ToString(CultureInfo.InvariantCulture));
                      // The property was deleted with all numbered disk properties above, so it is
                      // added again as a new row under its new name.
                      dataContext.AddToVirtualMachineProperties(virtualMachineProperty);
                      dataContext.SetLink(virtualMachineProperty, p => p.VirtualMachine, machine);
                    }
                  }
                }
              }
            }
          }
        }

        iterator++;
      }

      dataContext.UpdateObject(machine);
      dataContext.SaveChanges();
    }

    /// <summary>
    /// Reconciles the incoming virtual machine network properties.
    /// </summary>
    /// <param name="dataContext">The datacontext to use for reconciling.</param>
    /// <param name="machine">The machine being reconciled.</param>
    private static void ReconcileNetworkCustomProperties(ManagementModelEntities dataContext, VirtualMachine machine)
    {
      // Matches the MAC address property of each numbered adapter, whose value is used as the key
      // below.
      var macAddressRegex = new System.Text.RegularExpressions.Regex(string.Format(CultureInfo.InvariantCulture, @"{0}\d{{1,2}}\.{1}", VirtualMachineBase.NetworkPropertyBaseName, VirtualMachineBase.MacAddressPropertyName));
      var existingNetworkProperties = GetExistingProperties(machine, macAddressRegex, VirtualMachineBase.NetworkPropertyBaseName);

      //remove any network properties already existing, we will be recreating them here
      var propRegex = new System.Text.RegularExpressions.Regex(string.Format(CultureInfo.InvariantCulture, @"{0}\d{{1,2}}", VirtualMachineBase.NetworkPropertyBaseName));
      // All numbered network properties are deleted and the standard ones rebuilt, so indexes run
      // from 0 without gaps.
      RemovePropertiesByName(machine, dataContext, propRegex);

      // Add custom properties for Network
      List<VMToNetwork> virtualMachineToNetwork = dataContext.VMToNetwork.Expand(d => d.HostNic).Where(d => d.VirtualMachine.VirtualMachineID == machine.VirtualMachineID).ToList();
      int iterator = 0;

      // Indexes follow NetworkOrder, which is only applied here because the repository query
      // returns adapters unordered.
      foreach (VMToNetwork network in virtualMachineToNetwork.OrderBy(n => n.NetworkOrder))
      {
        AddOrUpdateCustomProperty(
          dataContext,
          machine,
          string.Format(CultureInfo.InvariantCulture, "VirtualMachine.Network{0}.MacAddress", iterator),
          network.MacAddress);

        // HostNic is expanded in the query above because its NetworkName is read here.
        AddOrUpdateCustomProperty(
          dataContext,
          machine,
          string.Format(CultureInfo.InvariantCulture, "VirtualMachine.Network{0}.Name", iterator),
          network.HostNic.NetworkName);

        // Relink any existing additional properties to the virtual machine if the index has changed
        // We will have had to remove them earlier if they ever occupied a position in the iterator index

        if ((network.MacAddress != null) && existingNetworkProperties.ContainsKey(network.MacAddress))
        {
          var properties = existingNetworkProperties[network.MacAddress];
          if (properties.Count > 0)
          {
            // Calculate the existing position
            int existingDeviceKey = GetDeviceKeyFromPropertyName(properties[0].PropertyName);
            
            foreach (VirtualMachineProperty virtualMachineProperty in properties)
            {
              //Rename any remaining properties for that device
              // Don't rename Name and MacAddress properties
              if (!virtualMachineProperty.PropertyName.Equals(string.Format(CultureInfo.InvariantCulture, 
                "VirtualMachine.Network{0}.MacAddress", existingDeviceKey)))
              {
                if (!virtualMachineProperty.PropertyName.Equals(string.Format(CultureInfo.InvariantCulture, 
                  "VirtualMachine.Network{0}.Name", existingDeviceKey)))
                {
                  // For example, an adapter that was Network1 and is now first by NetworkOrder has
                  // its extra property renamed from Network1 to Network0.
                  virtualMachineProperty.PropertyName = virtualMachineProperty.PropertyName.Replace(existingDeviceKey.ToString(CultureInfo.InvariantCulture), iterator.ToString(CultureInfo.InvariantCulture));
                  // Re-added because the row was deleted with the other numbered network
                  // properties above.
                  dataContext.AddToVirtualMachineProperties(virtualMachineProperty);
                  dataContext.SetLink(virtualMachineProperty, p => p.VirtualMachine, machine);
                }
              }
            }
          }
        }

        iterator++;
      }

      dataContext.UpdateObject(machine);
      dataContext.SaveChanges();
    }

    /// <summary>
    /// Ensures that the specified custom property exists and reflects the property value.
    /// </summary>
    /// <param name="dataContext">The data context to use to save properties.</param>
    /// <param name="machine">The virtual machine to save the property on.</param>
    /// <param name="propertyName">The property name.</param>
    /// <param name="propertyValue">The property value.</param>
    /// <param name="isHidden">True if the property is hidden.</param>
    /// <param name="isEncrypted">True if the property is encrypted.</param>
    /// <param name="isRunTime">True if the property is runtime value.</param>
    private static void AddOrUpdateCustomProperty(ManagementModelEntities dataContext, VirtualMachine machine, string propertyName, string propertyValue, bool isHidden = false, bool isEncrypted = false, bool isRunTime = false)
    {
      // A null or empty value writes nothing, so an existing property of that name is left with
      // its previous value.
      if (!string.IsNullOrEmpty(propertyValue))
      {
        // Names are compared ignoring case, so a stored name differing only in case is updated
        // rather than duplicated.
        var existingCustomProperty = machine.VirtualMachineProperties.Where(vmp => vmp.PropertyName.Equals(propertyName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
        if (existingCustomProperty != null)
        {
          existingCustomProperty.PropertyValue = propertyValue;
          dataContext.UpdateObject(existingCustomProperty);
        }
        else
        {
          existingCustomProperty = new VirtualMachineProperty() { PropertyName = propertyName, PropertyValue = propertyValue, IsHidden = isHidden, IsEncrypted = isEncrypted, IsRuntime = isRunTime };
          dataContext.AddToVirtualMachineProperties(existingCustomProperty);
          dataContext.SetLink(existingCustomProperty, vmp => vmp.VirtualMachine, machine);
        }
      }
    }

    /// <summary>
    /// Gets a dictionary with key = Key parameter and value = list of custom property matching the pattern  
    /// </summary>
    /// <param name="machine">The machine to grab properties from.</param>
    /// <param name="filterRegex">The regex to filter on.</param>
    /// <param name="type">The type to query on.</param>
    /// <returns>The existing properties.</returns>
    private static Dictionary<string, List<VirtualMachineProperty>> GetExistingProperties(VirtualMachine machine, System.Text.RegularExpressions.Regex filterRegex, string type)
    {
      Dictionary<string, List<VirtualMachineProperty>> existingProperties = new Dictionary<string, List<VirtualMachineProperty>>();

      var properties = FilterPropertiesByName(machine, filterRegex);
      foreach (var property in properties)
      {
        var deviceKey = GetDeviceKeyFromPropertyName(property.PropertyName);
        // Selects every property of one device, for example base name, "2", then ".", and so on
        // for each property of device 2.
        string pattern = string.Format(CultureInfo.InvariantCulture, "{0}{1}\\.", type, deviceKey);
        var deviceKeyRegex = new Regex(pattern);
        var props = FilterPropertiesByName(machine, deviceKeyRegex);
        // Keyed by property value; Dictionary.Add throws ArgumentException if two devices report
        // the same ID or MAC address.
        existingProperties.Add(property.PropertyValue, props);
      }

      return existingProperties;
    }

    /// <summary>
    /// Tries to match and parse a device key from a property name
    /// </summary>
    /// <param name="propertyName">Thep property name - "VirtualMachine.[Disk|Network]\d{1,2}"</param>
    /// <returns>A device integer key or 0 if not found</returns>
    private static int GetDeviceKeyFromPropertyName(string propertyName)
    {
      int deviceKey = 0;
      // Takes the first run of one or two digits, e.g. "VirtualMachine.Disk12.Name" gives 12; with
      // no digits the key is 0.
      var match = System.Text.RegularExpressions.Regex.Match(propertyName, @"\d{1,2}");
      if (match.Success)
      {
        deviceKey = int.Parse(match.Value, CultureInfo.InvariantCulture);
      }

      return deviceKey;
    }

    /// <summary>
    /// Filters the virtual machine's properties by Property Name to fulfill the given regex
    /// </summary>
    /// <param name="virtualMachine">The VirtualMachine instance to query</param>
    /// <param name="propertyNameRegex">The regular expression to filter on</param>
    /// <returns>List of matching VirtualMachineProperty instances</returns>
    private static List<VirtualMachineProperty> FilterPropertiesByName(VirtualMachine virtualMachine, System.Text.RegularExpressions.Regex propertyNameRegex)
    {
      // A copy is filtered so the machine's collection is not enumerated while it is changed
      // elsewhere.
      return virtualMachine.VirtualMachineProperties.ToList()
        .Where(vmp => propertyNameRegex.IsMatch(vmp.PropertyName)).ToList();
    }

    /// <summary>
    /// Removes properties on the given virtual machine based on a regular expression
    /// This method will delete the property obtained from Repository and remove it from the collection
    /// </summary>
    /// <param name="virtualMachine">The VirtualMachine instance to query</param>
    /// <param name="dataContext">The ManagementModelEntities instance that will perform the delete</param>
    /// <param name="propertyNameRegex">The regular expression to filter on</param>
    private static void RemovePropertiesByName(VirtualMachine virtualMachine, ManagementModelEntities dataContext, System.Text.RegularExpressions.Regex propertyNameRegex)
    {
      // The matches are copied to a list first because the loop removes them from the collection
      // being matched.
      var filteredList = virtualMachine.VirtualMachineProperties.ToList()
        .Where(vmp => propertyNameRegex.IsMatch(vmp.PropertyName)).ToList();

      foreach (var vmp in filteredList)
      {
        virtualMachine.VirtualMachineProperties.Remove(vmp);
        dataContext.DeleteObject(vmp);
      }

      // Deletes are saved at once so rebuilt properties with the same names do not clash with rows
      // still pending deletion.
      dataContext.SaveChanges();
    }

    /// <summary>
    /// True only for a stored, managed machine that is a component or whose type is not
    /// ScvmmTemplate; null gives false.
    /// </summary>
    private static bool DoPropertyReconcilation(VirtualMachine machine)
    {
      return machine != null && (machine.IsComponent || machine.MachineType != (byte)VirtualMachineType.ScvmmTemplate) && machine.IsManaged;
    }
    #endregion 
  }
}
