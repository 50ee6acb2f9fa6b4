/*
 * Builds a VSphereVirtualMachine from the provisioning property bag. CreateMachine starts from the
 * base machine and then applies a fixed chain of setters for memory, OS type, SCSI, network
 * adapter, host placement, custom attributes, guest NICs and storage DRS lease. The order matters
 * because the default network adapter depends on the OS type that is set just before it.
 * CreateMinimalMachine sets only the folder, custom attributes and disks, and it tolerates disk
 * failures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WellaNor.Common.WorkItems;
using WellaNor.Vrm.Agent.Common.Model;
using WellaNor.Vrm.Agent.Common.Utils;

namespace WellaNor.Vrm.Agent.vSphere
{
  public class VSphereVirtualMachineFactory : MachineFactory<VSphereVirtualMachine, VSphereDisk, VSphereNetworkInterfaceCard>
  {
    protected override void CreateNetworkInterfaceCards(VSphereVirtualMachine machine)
    {
      // The two key builders, one for the NIC name and one for the portgroup IDs, are passed with
      // CreateNetworkInterfaceCard as the per-device callback.
      base.CreateDevice(machine, new List<Func<int, string>>
      {
        PropertyBagKeys.FormNetworkInterfaceCardNameKey, 
        PropertyBagKeys.FormNetworkInterfaceCardPortgroupIDsKey,
      }, CreateNetworkInterfaceCard);
    }

    protected override void CreateNetworkInterfaceCard(VSphereVirtualMachine machine, int networkNumber)
    {
      VSphereNetworkInterfaceCard nic = NetworkInterfaceCardFactory.CreateNetworkInterfaceCard(networkNumber);
      nic.PortgroupIDs = GetNetworkInterfaceCardPortgroupIDs(networkNumber);
      // A NIC needs either a network name or at least one portgroup ID. An empty portgroup list
      // counts as none.
      if (string.IsNullOrEmpty(nic.NetworkName)
        && (nic.PortgroupIDs == null || nic.PortgroupIDs.Count == 0))
      {
        throw new ArgumentNullException(Messages.NetworkNameOrPortgroupIDsEmpty);
      }
      machine.NetworkInterfaceCards.Add(nic);
    }

    private List<string> GetNetworkInterfaceCardPortgroupIDs(int networkNumber)
    {
      var portgroupIDs = new List<string>();
      var entry = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.FormNetworkInterfaceCardPortgroupIDsKey(networkNumber));

      if (!string.IsNullOrEmpty(entry))
      {
        // "pg-1,pg-2" gives ["pg-1", "pg-2"]. Entries are not trimmed, so "a, b" yields " b".
        portgroupIDs = entry.Split(',').ToList();
      }

      return portgroupIDs;
    }

    private void SetMemoryReservation(VSphereVirtualMachine machine)
    {
      // The value is in megabytes: 512 becomes 536870912 bytes. ulong.Parse throws on text that is
      // negative or not numeric.
      Action<string> action = s => machine.MemoryReservationBytes = ulong.Parse(s) * 1024 * 1024;
      ApplyPropertyValueToAction("EvteTo.Memory.Reservation", action);
    }

    private void SetVirtualCenterFolder(VSphereVirtualMachine machine)
    {
      Action<string> action = s => machine.VirtualCenterFolder = s;
      ApplyPropertyValueToAction("EvteTo.VirtualCenter.Folder", action);
    }

    private void SetOperatingSystem(VSphereVirtualMachine machine)
    {
      if (PropertyBagHelper.KeyExists("EvteTo.VirtualCenter.OperatingSystem") == false)
      {
        // "Error" contains no "64" and starts with neither Windows prefix, so with no OS key the
        // network adapter gets no OS-based default.
        machine.OperatingSystemType = "Error";
        return;
      }

      Action<string> action = s =>
        {
          string osType = s;
          
          // EvteTo may not be consistent with operating system naming conventions so cater for this.
          osType = osType.Replace("-", "");
          
          if (osType.EndsWith("guest", StringComparison.InvariantCultureIgnoreCase) == false)
            osType += "Guest";
          
          machine.OperatingSystemType = osType;
        };
      ApplyPropertyValueToAction("EvteTo.VirtualCenter.OperatingSystem", action);
    }

    private void SetVirtualScsiSharing(VSphereVirtualMachine machine)
    {
      // The parse ignores case; an unknown name throws ArgumentException.
      Action<string> action = s => machine.ScsiSharing = (VirtualScsiSharing)Enum.Parse(typeof(VirtualScsiSharing), s, true);
      ApplyPropertyValueToAction("EvteTo.SCSI.Sharing", action);
    }

    private void SetEvteToScsiAdapterType(VSphereVirtualMachine machine)
    {
      Action<string> action = s =>
      {
        string adapterType;
        // EvteTo shortens the values used, so if a shortened type  is found extend it.
        switch (s.ToLower())
        {
          case "bus":
            {
              adapterType = "busLogic";
              break;
            }
          case "lsi":
            {
              adapterType = "lsiLogic";
              break;
            }
          case "lsisas":
            {
              adapterType = "lsiLogicSas";
              break;
            }
          default:
            {
              adapterType = s;
              break;
            }
        }
        machine.VirtualDiskAdapterType = (VirtualDiskAdapterType)Enum.Parse(typeof(VirtualDiskAdapterType), adapterType, true);
      };
      ApplyPropertyValueToAction("EvteTo.SCSI.Type", action);
    }

    private void SetHardwareVersion(VSphereVirtualMachine machine)
    {
      if (!PropertyBagHelper.KeyExists("EvteTo.Hardware.Version"))
        return;  // no version specified, exit.

      machine.HardwareVersion = PropertyBagHelper.GetPropertyValue("EvteTo.Hardware.Version");
    }

    private void SetCustomProperties(VSphereVirtualMachine machine)
    {
      int i = 0;
      
      while (true)
      {
        // Attribute pairs are read at indexes 0, 1, 2 and so on until the first missing name key.
        // A gap, such as index 1 missing, stops the loop, so index 2 and later are never read.
        var attrName = PropertyBagKeys.FormEvteToAttributeName(i);
        var attrValue = PropertyBagKeys.FormEvteToAttributeValue(i);
        
        if (PropertyBagHelper.KeyExists(attrName) == false)
          break;
        
        machine.CustomProperties.Add(PropertyBagHelper.GetPropertyValue(attrName), PropertyBagHelper.GetPropertyValue(attrValue));

        i++;
      }
    }

    private void SetEvteToNetworkAdapterType(VSphereVirtualMachine machine)
    {
      Action<string> action = s =>
      {
        var networkType = s;

        // "Virtual E1000" becomes "VIRTUALE1000" and then "E1000", and "PCNet32" becomes "VLANCE",
        // before the case-insensitive parse.
        networkType = networkType.Replace(" ", "");
        networkType = networkType.ToUpper().Replace("VIRTUAL", "");  // incase parsing from the Network Type name
        networkType = networkType.ToUpper().Replace("PCNET32", "VLANCE");  // incase parsing from the Network Type name

        try
        {
          // The user-set flag is raised before parsing, so it is already true when an invalid type
          // is rethrown as ArgumentException.
          machine.NetworkAdapterTypeUserSet = true;
          machine.NetworkAdapterType = (EvteToNetworkAdapterType)Enum.Parse(typeof(EvteToNetworkAdapterType), networkType, true);
        }
        catch (Exception ex)
        {
          throw new ArgumentException(string.Format(Resource.ErrorParsingNetworkType, networkType), ex);
        }
      };

      // Set E1000 adapters as default for 64-bit operating systems and Windows 7 and 8.
      if (PropertyBagHelper.KeyExists("EvteTo.Network.Type") == false)
      {
        // The prefix checks are ordinal and case-sensitive, so "Windows7Guest" with a capital W
        // does not get the E1000 default, while any OS name containing "64" does.
        if (machine.OperatingSystemType.ToString().Contains("64") ||
          machine.OperatingSystemType.ToString().StartsWith("windows7", StringComparison.Ordinal) ||
          machine.OperatingSystemType.ToString().StartsWith("windows8", StringComparison.Ordinal))
        {
          machine.NetworkAdapterType = EvteToNetworkAdapterType.E1000;
          return;
        }
      }
      ApplyPropertyValueToAction("EvteTo.Network.Type", action);
    }

    private void SetForceHost(VSphereVirtualMachine machine)
    {
      if (!PropertyBagHelper.KeyExists("VirtualMachine.Admin.ForceHost"))
        return;  // no forced host specified, exit.

      machine.ForceHost = PropertyBagHelper.GetPropertyValue("VirtualMachine.Admin.ForceHost");
    }

    private void SetHostSelectionPolicy(VSphereVirtualMachine machine)
    {
      //default policy is exact match
      machine.HostSelectionPolicy = VSphereHostSelectionPolicy.EXACT_MATCH;
      // A missing or empty value keeps EXACT_MATCH. The value is uppercased because Enum.Parse
      // here is case-sensitive, so "exact_match" parses, and bad values are rethrown with the raw
      // text.
      if (PropertyBagHelper.KeyExists("VirtualMachine.Admin.HostSelectionPolicy") && 
        !string.IsNullOrEmpty(PropertyBagHelper.GetPropertyValue("VirtualMachine.Admin.HostSelectionPolicy")))
      {
        try
        {
          machine.HostSelectionPolicy = (VSphereHostSelectionPolicy)Enum.Parse(typeof(VSphereHostSelectionPolicy), 
            PropertyBagHelper.GetPropertyValue("VirtualMachine.Admin.HostSelectionPolicy").ToUpper());
        }
        catch (Exception ex)
        {
          throw new ArgumentException(string.Format("Invalid Host Selection Policy: {0}", PropertyBagHelper.GetPropertyValue("VirtualMachine.Admin.HostSelectionPolicy")), ex);
        }
      }
    }

    private void SetGuestNics(VSphereVirtualMachine machine)
    {
      machine.GuestNics = CommonUtilities.GenerateGuestNics(PropertyBagHelper.workitem);
      // A null result is replaced with an empty list, so GuestNics is never null after
      // CreateMachine.
      if (machine.GuestNics == null)
      {
        machine.GuestNics = new List<GuestNic>();
      }
    }

    private void setResourceLeaseDurationSec(VSphereVirtualMachine machine)
    {
      machine.ResourceLeaseDurationSec = 0; // Default is set to 0 to disable SDRS based on rule set on cluster.
      if(PropertyBagHelper.KeyExists("VirtualMachine.Admin.Datastore.Cluster.ResourceLeaseDurationSec") &&
        !string.IsNullOrEmpty(PropertyBagHelper.GetPropertyValue("VirtualMachine.Admin.Datastore.Cluster.ResourceLeaseDurationSec")))
      {
        int durationSeconds = 0;
        string val = PropertyBagHelper.GetPropertyValue("VirtualMachine.Admin.Datastore.Cluster.ResourceLeaseDurationSec");
        // Text that is not an integer is ignored and leaves the lease at 0. The VMotion request
        // treats only values above 0 as specified.
        if (Int32.TryParse(val, out durationSeconds))
        {
          machine.ResourceLeaseDurationSec = durationSeconds;
        }
      }
    }

    protected override string GetResourcePoolName()
    {
      string resourcePoolName = base.GetResourcePoolName();

      // A null or empty pool name from the base class falls back to "Resources".
      if (string.IsNullOrEmpty(resourcePoolName))
        resourcePoolName = "Resources";

      return resourcePoolName;
    }

    
    protected override DiskFactory<VSphereDisk> CreateDiskFactory()
    {
      return new VSphereDiskFactory(PropertyBagHelper);
    }

    private void RoundDownTo4MBMachineMemory(VSphereVirtualMachine machine)
    {
      // Memory is rounded down to a multiple of 4MB.
      var fourMB = (ulong)4 << 20;
      // With 4 MB = 4194304 bytes, 1030 MB loses its remainder of 2 MB and becomes 1028 MB. This
      // must run after base.CreateMachine has set MemoryInBytes.
      machine.MemoryInBytes = machine.MemoryInBytes - machine.MemoryInBytes % fourMB;
    }

    public override VSphereVirtualMachine CreateMachine()
    {
      VSphereVirtualMachine machine = base.CreateMachine();
      SetMemoryReservation(machine);
      SetOperatingSystem(machine);
      SetVirtualScsiSharing(machine);
      SetVirtualCenterFolder(machine);
      SetEvteToNetworkAdapterType(machine);
      SetEvteToScsiAdapterType(machine);
      SetHardwareVersion(machine);
      SetForceHost(machine);
      SetHostSelectionPolicy(machine);
      SetCustomProperties(machine);
      SetGuestNics(machine);
      setResourceLeaseDurationSec(machine);
      RoundDownTo4MBMachineMemory(machine);
      // These datastore cluster fields are read last. The VMotion request later compares
      // DatastoreClusterExternalReferenceId against its target.
      machine.DatastoreClusterName = PropertyBagHelper.GetPropertyValue("VirtualMachine.Storage.Cluster.Name");
      machine.DatastoreClusterExternalReferenceId = PropertyBagHelper.GetPropertyValue("VirtualMachine.Storage.Cluster.ExternalReferenceId");
      return machine;
    }

    public override VSphereVirtualMachine CreateMinimalMachine()
    {
      // Only the folder, custom attributes and disks are set. Memory, OS type, adapters and host
      // policy keep whatever the base minimal machine gives them.
      VSphereVirtualMachine machine = base.CreateMinimalMachine();
      SetVirtualCenterFolder(machine);
      SetCustomProperties(machine);

      try
      {
        base.CreateDisks(machine);
      }
      catch (Exception)
      {
        // VMID may be unavailable and therefore disks may throw an exception.
        // Do nothing as the disks will not be required for deprovisioning.
      }

      return machine;
    }
    public VSphereVirtualMachineFactory(PropertyBagHelper propertyBagHelper) : base(propertyBagHelper)
    {
    }
  }
}
