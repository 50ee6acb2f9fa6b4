/*
 * Builds a new Hyper-V virtual machine through WMI from a HyperVVirtualMachine description.
 * ExecuteImpl checks the disk and DVD limits and defines an empty virtual system. It then sets
 * processors, memory, network adapters, host identity, MAC addresses, disks, the DVD drive and the
 * BIOS GUID, in that order. Results go back onto RequestData.Machine: its identity, parent, MAC
 * addresses, disk paths and identities, and BIOS GUID. Any failure after the system is defined is
 * rethrown as a PostBuildFailureException. Subclasses change how disks are produced by overriding
 * the two virtual disk methods.
 */
using System;
using System.IO;
using WellaNor.Repository.Tracking;
using WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION;
using System.Management;

namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVCreateRequest : HyperVActionRequest<HyperVCreateRequestData>
    {
        // Disk controller offset for the DVD drive
        private int _cdromIdeOffset = 3;
        /// <summary>
        /// Kept so the power-on and power-off sub-requests in SetMacAddress can be built with the
        /// same hypervisor data as this request.
        /// </summary>
        private HyperVHypervisorData hypervisorData;

        public HyperVCreateRequest(HyperVCreateRequestData requestData, HyperVHypervisorData hypervisorData)
            : base(requestData, hypervisorData)
        {
            this.hypervisorData = hypervisorData;
        }

        private WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION.ComputerSystem CreateVirtualMachineSkeleton(HyperVVirtualMachine machine)
        {
            // The system is defined from global settings derived from the machine. Its setting
            // data is then read back, Notes is set to the description, and the data is written
            // back as WMI DTD 2.0 text.
            WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION.ComputerSystem computerSystem = VirtualSystemService.DefineVirtualSystem(null, null, VirtualSystemService.GetVirtualSystemGlobalSettingDataInstance(machine));
            using (WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION.VirtualSystemSettingData virtualSystemSettingData = VirtualSystemService.CreateVirtualSystemSettingData(computerSystem))
            {
                virtualSystemSettingData.Notes = machine.Description;
                VirtualSystemService.ModifyVirtualSystem(computerSystem, virtualSystemSettingData.LateBoundObject.GetText(TextFormat.WmiDtd20));
            }
            return computerSystem;
        }
        
        private void AttachProcessorsToVirtualMachine(HyperVVirtualMachine machine, WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION.ComputerSystem computerSystem)
        {
            using (WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION.VirtualSystemSettingData virtualSystemSettingData = ManagerService.CreateVirtualSystemSettingData(computerSystem))
            {
                using (ManagementObject processorSettingData = ManagerService.CreateRelatedWmiObject((ManagementObject)virtualSystemSettingData.LateBoundObject, WmiClasses.ProcessorSettingData, WmiClasses.VirtualSystemSettingDataComponent, "PartComponent", "GroupComponent"))
                {
                    // VirtualQuantity on the processor settings carries the machine's processor
                    // count.
                    processorSettingData.SetPropertyValue("VirtualQuantity", machine.NumberOfProcessors);
                    VirtualSystemService.ModifyVirtualSystemResource(computerSystem, processorSettingData.GetText(TextFormat.WmiDtd20));
                }
            }
        }

        private void AttachMemoryToVirtualMachine(HyperVVirtualMachine machine, WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION.ComputerSystem computerSystem)
        {
            // Converts bytes to megabytes by integer division; for example 2147483648 bytes gives
            // 2048, and any remainder under 1048576 bytes is dropped.
            ulong memory = machine.MemoryInBytes / 1048576;
            using (WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION.VirtualSystemSettingData virtualSystemSettingData = ManagerService.CreateVirtualSystemSettingData(computerSystem))
            {
                using (ManagementObject memorySettingData = ManagerService.CreateRelatedWmiObject((ManagementObject)virtualSystemSettingData.LateBoundObject, WmiClasses.MemorySettingData, WmiClasses.VirtualSystemSettingDataComponent, "PartComponent", "GroupComponent"))
                {
                    // VirtualQuantity, Reservation and Limit all get the same value, so the
                    // machine is given one fixed amount of memory.
                    memorySettingData.SetPropertyValue("VirtualQuantity", memory);
                    memorySettingData.SetPropertyValue("Reservation", memory);
                    memorySettingData.SetPropertyValue("Limit", memory);
                    VirtualSystemService.ModifyVirtualSystemResource(computerSystem, memorySettingData.GetText(TextFormat.WmiDtd20));
                }
            }
        }

        private void AttachInterfacesToVirtualMachine(HyperVVirtualMachine machine, WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION.ComputerSystem computerSystem)
        {
            // Each adapter's switch is looked up in the network cache by NetworkName, so every
            // name must be cached. The switch object is disposed right after its attach.
            foreach (HyperVNetworkInterfaceCard networkInterfaceCard in machine.NetworkInterfaceCards)
            {
                using (WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION.VirtualSwitch virtualSwitch = new WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION.VirtualSwitch(ManagementScope, WmiClasses.VirtualSwitch, RequestData.NetworkIdentityCache[networkInterfaceCard.NetworkName]))
                {
                    VirtualNetworkService.AttachNicToVirtualMachine(computerSystem, virtualSwitch, networkInterfaceCard, machine.HyperVNetworkInterfaceCardType);
                }
            }
        }

        private void AttachCdRomToVirtualMachine(HyperVVirtualMachine machine, WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION.ComputerSystem computerSystem)
        {
            // With no CdRoms entries no drive is added; otherwise only the first entry is
            // attached, at the DVD offset.
            if (machine.CdRoms.Count == 0)
            {
                return;
            }
            ImageService.AttachDvdDriveToVirtualMachine(computerSystem, machine.CdRoms[0], _cdromIdeOffset);
        }
        
        protected string GetDiskPath(HyperVVirtualMachine machine, string storagePoolName, int offset)
        {
            // Example: machine "db", offset 0 and pool "default" give "db.disk0.vhd" joined to
            // that pool's VHD directory from the cache.
            string vhdFile = string.Format("{0}.disk{1}.vhd", machine.Name, offset);
            return Path.Combine(RequestData.StoragePoolIdentityCache.GetStoragePoolVhdDirectory(storagePoolName), vhdFile);
        }

        protected virtual void AttachDiskToVirtualMachine(WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION.ComputerSystem computerSystem, Disk disk, int offset, bool isThinProvision)
        {
            ImageService.AttachDiskToVirtualMachine(computerSystem, disk, offset, isThinProvision);
        }
        
        /// <summary>
        /// Offsets count from 0 in list order and serve as the slot passed to the attach. Each
        /// disk's storage name, parent identity and path are filled in before it is attached.
        /// </summary>
        protected virtual void AttachDisksToVirtualMachine(HyperVVirtualMachine machine, WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION.ComputerSystem computerSystem)
        {
            bool isThinProvisioned = machine.IsThinProvision != null && machine.IsThinProvision.Value;
            int offset = 0;
            foreach (HyperVDisk disk in machine.Disks)
            {
                disk.StorageName = disk.StoragePoolName;
                disk.ParentIdentity = RequestData.StoragePoolIdentityCache[disk.StoragePoolName];
                disk.Path = GetDiskPath(machine, disk.StoragePoolName, offset);
                AttachDiskToVirtualMachine(computerSystem, disk, offset, isThinProvisioned);
                offset++;
            }
            // Runs after every attach, so the WMI query can find all the new disks.
            UpdateExternalDiskID(computerSystem, machine);
        }
        
        private void UpdateExternalDiskID(WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION.ComputerSystem computerSystem, HyperVVirtualMachine machine)
        {
            // Selects allocation settings of the given virtual hard disk type and subtype whose
            // InstanceID contains this system's name.
            string wqlQuery = string.Format("InstanceID LIKE '%Microsoft:{0}%' AND ResourceType='{1}' AND ResourceSubType='{2}'", computerSystem.Name, 21, "Microsoft Virtual Hard Disk");
            using (ManagementObjectCollection disks = ImageService.CreateWmiObjects(WmiClasses.ResourceAllocationSettingData, wqlQuery))
            {
                int offset = 0;
                foreach (ManagementBaseObject disk in disks)
                {
                    WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION.ResourceAllocationSettingData resourceAllocationSettingData = new WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION.ResourceAllocationSettingData(disk);
                    // The nth result is assigned to the nth entry of machine.Disks. If WMI returns
                    // more results than there are disks, the index throws.
                    machine.Disks[offset].Identity = resourceAllocationSettingData.InstanceID;
                    WmiManagerService.DumpManagementObject(disk);
                    offset++;
                }
            }
        }
        
        private void SetBiosGuid(HyperVVirtualMachine machine, WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION.ComputerSystem computerSystem)
        {
            using (WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION.VirtualSystemSettingData virtualSystemSettingData = VirtualSystemService.CreateVirtualSystemSettingData(computerSystem))
            {
                // The BIOSGUID string is parsed with the Guid constructor, which throws on a
                // malformed value.
                machine.BiosGuid = new Guid(virtualSystemSettingData.BIOSGUID);
            }
        }

        private void SetVirtualMachineParentIdentity(HyperVVirtualMachine machine)
        {
            // The parent identity is the host's hardware UUID, read over CIMV2 from the first
            // endpoint.
            string hostIdentity = GetHostIdentity(RequestData.Machine.ManagementEndpoint);
            machine.ParentIdentity = hostIdentity;        
        }


        private void PowerOff(HyperVVirtualMachine machine)
        {
            HyperVPowerOffRequestData requestData = new HyperVPowerOffRequestData(machine);
            using (HyperVPowerOffRequest request = new HyperVPowerOffRequest(requestData, hypervisorData))
            {
                request.Execute();
            }
        }

        private void PowerOn(HyperVVirtualMachine machine)
        {
            HyperVPowerOnRequestData requestData = new HyperVPowerOnRequestData(machine);
            using (HyperVPowerOnRequest request = new HyperVPowerOnRequest(requestData, hypervisorData))
            {
                request.Execute();
            }
        }
        
        /// <summary>
        /// Cycles the machine on and off once, then reads each adapter's MAC address back from the
        /// port setting data. The address is stored on the matching entry of NetworkInterfaceCards.
        /// </summary>
        private void SetMacAddress()
        {
            int nicOffset = 0;
            // Matches settings whose InstanceID contains the machine identity, which ExecuteImpl
            // sets before calling this method.
            string queryString = string.Format("InstanceID LIKE '%Microsoft:{0}%'", RequestData.Machine.Identity);

            PowerOn(RequestData.Machine);
            PowerOff(RequestData.Machine);
                        
            // Legacy Networkcard
            using (var emulatedEthernetPortSettingDatas = ManagerService.CreateWmiObjects(WmiClasses.EmulatedEthernetPortSettingData, queryString))
            {
                foreach (ManagementBaseObject emulatedEthernetPortSettingData in emulatedEthernetPortSettingDatas)
                {
                    using (EmulatedEthernetPortSettingData emulatedEthernetPortSettingDataManager = new EmulatedEthernetPortSettingData(emulatedEthernetPortSettingData))
                    {
                        // The WMI address is formatted by HyperVGetMachinesRequest before
                        // wrapping. The entry's existing MacAddress must not be null, because its
                        // MacAddressType is kept.
                        RequestData.Machine.NetworkInterfaceCards[nicOffset].MacAddress = new MacAddress(HyperVGetMachinesRequest.GetFormattedMacAddressFromString(emulatedEthernetPortSettingDataManager.Address), RequestData.Machine.NetworkInterfaceCards[nicOffset].MacAddress.MacAddressType);
                        Logs.WriteInfo(string.Format("{0}: found legacy emulated MacAddress[{1}] = {2}", RequestData.Machine.Name, nicOffset, RequestData.Machine.NetworkInterfaceCards[nicOffset].MacAddress.Address));
                        nicOffset++;
                    }
                }
            }
            // Synthetic NetworkCard
            using (var syntheticEthernetPortSettingDatas = ManagerService.CreateWmiObjects(WmiClasses.SyntheticEthernetPortSettingData, queryString))
            {
                // nicOffset carries on from the legacy loop. For example, one legacy and two
                // synthetic adapters land at indices 0, 1 and 2.
                foreach (ManagementBaseObject syntheticEthernetPortSettingData in syntheticEthernetPortSettingDatas)
                {
                    using (SyntheticEthernetPortSettingData syntheticEthernetPortSettingDataManager = new SyntheticEthernetPortSettingData(syntheticEthernetPortSettingData))
                    {
                        RequestData.Machine.NetworkInterfaceCards[nicOffset].MacAddress = new MacAddress(HyperVGetMachinesRequest.GetFormattedMacAddressFromString(syntheticEthernetPortSettingDataManager.Address), RequestData.Machine.NetworkInterfaceCards[nicOffset].MacAddress.MacAddressType);
                        Logs.WriteInfo(string.Format("{0}: found synthetic MacAddress[{1}] = {2}", RequestData.Machine.Name, nicOffset, RequestData.Machine.NetworkInterfaceCards[nicOffset].MacAddress.Address));
                        nicOffset++;
                    }
                }
            }
        }
            
        protected override void ExecuteImpl()
        {
            // Requests with more than four disks, or with a DVD entry and a disk in the DVD slot,
            // are rejected before anything is created on the host.
            const int MAXIMUM_DISKS = 4;
            // With _cdromIdeOffset at 3, five disks fail the first test, and four disks with any
            // CD entry fail the second. Three disks with a CD pass.
            if (RequestData.Machine.Disks.Count > MAXIMUM_DISKS || (RequestData.Machine.CdRoms.Count > 0 && RequestData.Machine.Disks.Count > _cdromIdeOffset))
            {
                throw new ArgumentOutOfRangeException();
            }
            // Created outside the try, so a failure while defining the system is not wrapped as a
            // PostBuildFailureException.
            WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION.ComputerSystem computerSystem = CreateVirtualMachineSkeleton(RequestData.Machine);
            try
            {
                // Identity has to be set first, because SetMacAddress, its power requests and the
                // disk identity query all locate the machine by it.
                RequestData.Machine.Identity = computerSystem.Name;
                AttachProcessorsToVirtualMachine(RequestData.Machine, computerSystem);
                AttachMemoryToVirtualMachine(RequestData.Machine, computerSystem);
                AttachInterfacesToVirtualMachine(RequestData.Machine, computerSystem);
                SetVirtualMachineParentIdentity(RequestData.Machine);
                // Runs before the disks and the DVD are attached, so the power cycle happens on a
                // machine that has adapters but no disks yet.
                SetMacAddress();
                AttachDisksToVirtualMachine(RequestData.Machine, computerSystem);
                AttachCdRomToVirtualMachine(RequestData.Machine, computerSystem);
                SetBiosGuid(RequestData.Machine, computerSystem);
            }
            catch (Exception ex)
            {
                // Keeps the original message and passes the original exception as the inner
                // exception.
                throw new PostBuildFailureException(ex.Message, ex);
            }
        }
    }
}
