/*
 * Creates and deletes Hyper-V virtual switch ports and attaches network adapters to virtual
 * machines through the virtual switch management WMI object. Attaching a NIC creates a new port on
 * the chosen switch, builds emulated or synthetic Ethernet settings whose Connection is that port,
 * and adds them to the VM. Removal walks the VM's emulated and synthetic adapters and deletes the
 * switch port each one is connected to. Dispose releases the base before the switch management
 * object.
 */
namespace WellaNor.Vrm.Agent.HyperV 
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Management;

    using ROOT.VIRTUALIZATION;

    public class WmiVirtualNetworkManagerService : WmiVirtualSystemManagementService, IDisposable
    {
        /// <summary>
        /// ElementName given to emulated adapters; synthetic adapters get the shorter name below.
        /// </summary>
        private const string EMULATED_ELEMENT_NAME = "Legacy Network Adapter";
        private const string SYNTHETIC_ELEMENT_NAME = "Network Adapter";

        private readonly ManagementObject _virtualSwitchManagementService;

        public ManagementObject VirtualSwitchManagementService
        {
            get { return _virtualSwitchManagementService; }
        }

        public WmiVirtualNetworkManagerService(ManagementScope managementScope)
            : base(managementScope)
        {
            _virtualSwitchManagementService = CreateVirtualSwitchmManagementService();
        }

        public override void Dispose()
        {
            base.Dispose();
            _virtualSwitchManagementService.Dispose();
        }

        private ManagementObject CreateVirtualSwitchmManagementService()
        {
            return CreateWmiObjectByName(WmiClasses.VirtualSwitchManagementService);
        }

        /// <summary>
        /// Returns a SwitchPort bound to the CreatedSwitchPort path from the call's output. The
        /// output object is disposed before returning, and the caller owns the SwitchPort.
        /// </summary>
        public SwitchPort CreateSwitchPort(VirtualSwitch virtualSwitch, string  name, string friendlyName, string scopeOfResidence)
        {
            var arguments = new Dictionary<string, object>
                                {
                                    { "VirtualSwitch", virtualSwitch.Path.Path },
                                    { "Name", name},
                                    { "FriendlyName", friendlyName},
                                    { "ScopeOfResidence", scopeOfResidence}
                                };
            using (var result = ExecuteWmiCallAndWaitForCompletion(VirtualSwitchManagementService, "CreateSwitchPort", arguments))
            {
                return new SwitchPort(ManagementScope, new ManagementPath((string)result["CreatedSwitchPort"]));
            }
        }


        /// <summary>
        /// switchPortPath is the port's WMI path string, in the form stored as an adapter's
        /// Connection entry.
        /// </summary>
        public void DeleteSwitchPort(string switchPortPath)
        {
            var arguments = new Dictionary<string, object>
                                {
                                    { "SwitchPort", switchPortPath }
                                };
            using (ExecuteWmiCallAndWaitForCompletion(VirtualSwitchManagementService, "DeleteSwitchPort", arguments))
            {
              
            }
        }

        /// <summary>
        /// Wraps each VirtualSwitch instance in the scope and returns an empty array when there are
        /// none.
        /// </summary>
        public VirtualSwitch[] GetVirtualSwitches()
        {
            var result = new List<VirtualSwitch>();
            using (var virtualSwitches = CreateWmiObjects(WmiClasses.VirtualSwitch, null))
            {
  
                foreach (var virtualSwitch in virtualSwitches)
                {
                    var switchType = new VirtualSwitch(virtualSwitch);
                    result.Add(switchType);
                }
            }
            return result.ToArray();
        }

        public void AttachNicToVirtualMachine(ComputerSystem computerSystem, VirtualSwitch virtualSwitch, NetworkInterfaceCard virtualMachineNic, HyperVNetworkInterfaceCardType networkInterfaceCardType)
        {
            // A new hyphenated GUID without braces names each port, so every attach gets a
            // distinct port name. The friendly name carries the VM's ElementName.
            var switchPortName = Guid.NewGuid().ToString("D");
            var switchPortFriendlyName = string.Format("SwitchPort for {0}", computerSystem.ElementName);

            // scopeOfResidence is passed as null. The port wrapper and the added adapter resource
            // are both disposed after the attach, while the port remains on the switch.
            using( var switchPort = CreateSwitchPort( virtualSwitch, switchPortName, switchPortFriendlyName, null ) )
            using( AttachEthernetPortToComputerSystem(computerSystem, switchPort, virtualMachineNic, networkInterfaceCardType ) )
            {

            }
        
        }

        /// <summary>
        /// Legacy maps to the emulated port subtype; every other value, including Synthetic, maps
        /// to the synthetic one.
        /// </summary>
        private string GetWmiResourceSubTypeFromInterface(HyperVNetworkInterfaceCardType networkInterfaceCardType)
        {
            switch (networkInterfaceCardType)
            {
                case HyperVNetworkInterfaceCardType.Legacy :
                    return  "Microsoft Emulated Ethernet Port";
            }
            return "Microsoft Synthetic Ethernet Port";
        }

        private void SetNicSettingData(ManagementObject nicSettingData, SwitchPort switchPort,NetworkInterfaceCard virtualMachineNic, HyperVNetworkInterfaceCardType networkInterfaceCardType)
        {
            string macAddress;
            // A specified MAC is normalized by removing colons and upper-casing, so
            // aa:bb:cc:01:02:03 becomes AABBCC010203; otherwise StaticMacAddress is false and no
            // address is set.
            if (virtualMachineNic.MacAddress.MacAddressType == MacAddressType.Specified)
            {
                macAddress = virtualMachineNic.MacAddress.Address.Replace(":", "");
                macAddress = macAddress.ToUpper();
                nicSettingData.SetPropertyValue("StaticMacAddress", true);
                nicSettingData.SetPropertyValue("Address", macAddress);
            }
            else
            {
                nicSettingData.SetPropertyValue("StaticMacAddress", false);
            }

            // Here the test runs the other way from the subtype mapping: every value other than
            // Synthetic gets the legacy name.
            string elementName = networkInterfaceCardType == HyperVNetworkInterfaceCardType.Synthetic ? SYNTHETIC_ELEMENT_NAME : EMULATED_ELEMENT_NAME;

            nicSettingData.SetPropertyValue("Connection", new[] { switchPort.Path.Path });
            nicSettingData.SetPropertyValue("ElementName", elementName);

            if (networkInterfaceCardType == HyperVNetworkInterfaceCardType.Synthetic)
            {
                // Only synthetic adapters get this identifier, a new GUID wrapped in literal
                // braces produced by the doubled braces in the format.
                nicSettingData.SetPropertyValue("VirtualSystemIdentifiers", new[] { string.Format("{{{0}}}", Guid.NewGuid()) });
            }
        }

        /// <summary>
        /// Fills default Ethernet adapter capability settings for the chosen subtype and adds them
        /// to the VM; the caller disposes the resource that comes back.
        /// </summary>
        private ManagementObject AttachEthernetPortToComputerSystem(ComputerSystem computerSystem, SwitchPort switchPort, NetworkInterfaceCard virtualMachineNic, HyperVNetworkInterfaceCardType networkInterfaceCardType)
        {
            var wmiResourceSubType = GetWmiResourceSubTypeFromInterface(networkInterfaceCardType);

            using( var managementObject = CreateDefaultSettingsDefineCapabilities(WmiResourceType.EthernetAdapter,wmiResourceSubType))
            {
                SetNicSettingData(managementObject, switchPort, virtualMachineNic, networkInterfaceCardType);

                return AddVirtualSystemResource(computerSystem, managementObject.GetText(TextFormat.WmiDtd20));
            }

          
        }

        public EmulatedEthernetPortSettingData[] EnumerateEmulatedEthernetPortsAttachedToVirtualMachine(ComputerSystem computerSystem)
        {
            return CreateEmulatedEthernetPortSettingDataObjects(computerSystem);
        }

        public SyntheticEthernetPortSettingData[] EnumerateSyntheticEthernetPortsAttachedToVirtualMachine(ComputerSystem computerSystem)
        {
            return CreateSyntheticEthernetPortSettingDataObjects(computerSystem);
        }

        /// <summary>
        /// Emulated adapters are handled before synthetic ones. The first Connection entry of each
        /// adapter is taken as the path of the switch port to delete.
        /// </summary>
        public void DeleteAllInterfacesAttachedToVirtualMachine(ComputerSystem computerSystem)
        {
            var emulatedPorts = EnumerateEmulatedEthernetPortsAttachedToVirtualMachine(computerSystem);
            foreach (var emulatedEthernetPortSettingData in emulatedPorts)
            {
                var path = emulatedEthernetPortSettingData.Connection[0];
                DeleteSwitchPort(path);
                emulatedEthernetPortSettingData.Dispose();
            }

            var syntheticPorts = EnumerateSyntheticEthernetPortsAttachedToVirtualMachine(computerSystem);
            foreach (var syntheticEthernetPortSettingData in syntheticPorts)
            {
                var path = syntheticEthernetPortSettingData.Connection[0];
                DeleteSwitchPort(path);
                syntheticEthernetPortSettingData.Dispose();
            }
        }
    }
    
}
