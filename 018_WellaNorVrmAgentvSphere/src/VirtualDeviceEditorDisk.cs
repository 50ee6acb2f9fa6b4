/*
 * Produces the vSphere device specs that add virtual disks to a VM, either as new disk files sized
 * from a VSphereDisk or as existing vmdk files attached by path. Initialize must run first: it
 * records the VM's existing disks and creates the controller editor, which hands out a controller
 * key and unit number for each disk. Each add call appends one spec to the base editor's list. The
 * VirtualDeviceConfigSpecs property returns the controller editor's specs ahead of these disk
 * specs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WellaNor.Vrm.Agent.Common;
using EvteTo.vSphere;

namespace WellaNor.Vrm.Agent.vSphere
{
	internal class VirtualDeviceEditorDisk: VirtualDeviceEditor
	{
		/// <summary>
		/// Counts disks added through AddDisk; together with the pre-existing count it numbers
		/// generated file names.
		/// </summary>
		private int allocatedDisks;
		private VirtualDeviceEditorController controllerEditor;
		private readonly List<VirtualDisk> preExistingDisks;
		public const Int32 STARTING_KEY = -2000;
	
		public const Int32 CdromDeviceKey = -3000;

		public VirtualDeviceEditorDisk(VSphereVirtualMachine machine): base(machine)
		{
			preExistingDisks = new List<VirtualDisk>();
			allocatedDisks = 0;
		}

		override public List<VirtualDeviceConfigSpec> VirtualDeviceConfigSpecs
		{
			get
			{
				return controllerEditor.VirtualDeviceConfigSpecs.Concat(base.VirtualDeviceConfigSpecs).ToList();
			}
		}



		override public void Initialize(VirtualHardware hardware)
		{
			SetDeviceKeys(hardware);
			preExistingDisks.AddRange( CollectDevices<VirtualDisk>(hardware.device) );

			controllerEditor = new VirtualDeviceEditorController(this.Machine);
			controllerEditor.Initialize(hardware);
		}

		public void AddDisk(VSphereDisk disk)
		{
			VirtualDeviceDiskSlot diskSlot = controllerEditor.AllocateDiskSlot();

			// Example: with 2 pre-existing disks, the first AddDisk call gets id 102 and the
			// second 103, so numbering continues after the disks the VM already has.
			int diskOffset = 100 + preExistingDisks.Count;
			int diskId = diskOffset + allocatedDisks++;

			if(disk.ClusterPlacement == VSphereDisk.ClusterPlacementType.Automatic)
			{
				disk.Path = GetRelativeDiskPath(disk, diskId);
			}
			else
			{
				// Non-automatic placement stores only the datastore name as the path;
				// CreateVirtualDisk then attaches an SdrsDiskLocator to this disk.
				disk.Path = VirtualMachineConfigSpecCreator.GetCanonicalDataStoreName(disk.StoragePoolName);
			}

			VirtualDeviceConfigSpec deviceConfigSpec = CreateVirtualDiskConfigSpec(disk, diskSlot);

			base.VirtualDeviceConfigSpecs.Add(deviceConfigSpec);
		}

		public void AddVmdkFile(String path)
		{
			VSphereDisk disk = new VSphereDisk {Path = path};
			VirtualDeviceDiskSlot diskSlot = controllerEditor.AllocateDiskSlot();

			// Adds the file as an existing disk, with no fileOperation and no capacity, so vSphere
			// attaches the vmdk at the given path instead of creating one.
			VirtualDeviceConfigSpec deviceConfigSpec = new VirtualDeviceConfigSpec {
				device = new VirtualDisk {
					backing = new VirtualDiskFlatVer2BackingInfo {
						fileName = disk.Path,
						diskMode = disk.VirtualDiskMode.ToString()
					},
					controllerKey = diskSlot.ControllerKey,
					controllerKeySpecified = true,
					key = GetNextDeviceKey(),
					unitNumber = diskSlot.UnitNumber,
					unitNumberSpecified = true
				},
				operation = VirtualDeviceConfigSpecOperation.add,
				operationSpecified = true
			};

			base.VirtualDeviceConfigSpecs.Add(deviceConfigSpec);
		}

		protected override int GetStartingDeviceKey()
		{
			return STARTING_KEY;
		}

		private VirtualDiskFlatVer2BackingInfo CreateVirtualDiskBacking(VSphereDisk disk)
		{
			var vmBacking = new VirtualDiskFlatVer2BackingInfo {
				diskMode = disk.VirtualDiskMode.ToString(),
				fileName = disk.Path
			};

			// Thin and eager-zero flags are sent only when the machine sets them; while the
			// Specified flag stays false the serializer leaves the field out.
			if(Machine.IsThinProvision != null)
			{
				vmBacking.thinProvisioned = Machine.IsThinProvision.Value;
				vmBacking.thinProvisionedSpecified = true;
			}

			if(Machine.IsEagerZero != null)
			{
				vmBacking.eagerlyScrub = Machine.IsEagerZero.Value;
				vmBacking.eagerlyScrubSpecified = true;
			}
			
			return vmBacking;
		}

		private VirtualDisk CreateVirtualDisk(VSphereDisk disk,  VirtualDeviceDiskSlot diskSlot)
		{
			// Capacity uses long division and truncates: 1,048,576 bytes gives 1024 KB, and 1,500
			// bytes gives 1 KB.
			var vmDisk = new VirtualDisk {
				backing = CreateVirtualDiskBacking(disk),
				capacityInKB = (long)disk.SizeInBytes / 1024,
				controllerKey = diskSlot.ControllerKey,
				controllerKeySpecified = true,
				key = GetNextDeviceKey(),
				unitNumber = diskSlot.UnitNumber,
				unitNumberSpecified = true
			};

			if(disk.ClusterPlacement != VSphereDisk.ClusterPlacementType.Automatic)
			{
				// Records the disk's key and backing on the VSphereDisk, for callers that place
				// the disk through a datastore cluster.
				disk.SdrsDiskLocator = new PodDiskLocator(){
					diskId = vmDisk.key,
					diskBackingInfo = vmDisk.backing
				};
			}

			return vmDisk;
		}

		private VirtualDeviceConfigSpec CreateVirtualDiskConfigSpec(VSphereDisk disk, VirtualDeviceDiskSlot diskSlot)
		{
			// The create file operation makes vSphere write a new disk file at the backing's
			// fileName as well as adding the device.
			return new VirtualDeviceConfigSpec {
				device = CreateVirtualDisk(disk, diskSlot),
				fileOperation = VirtualDeviceConfigSpecFileOperation.create,
				fileOperationSpecified = true,
				operation = VirtualDeviceConfigSpecOperation.add,
				operationSpecified = true,
				};
		}

		private string GetRelativeDiskPath(VSphereDisk disk, int diskOffset)
		{
			// Example: machine "web" with id 7 and no disk name gives "web-007.vmdk"; a disk named
			// "data" gives "data.vmdk".
			string vmdkFile = String.IsNullOrEmpty(disk.Name)
				? String.Format("{0}-{1:000}.vmdk", Machine.Name, diskOffset)
				: disk.Name;
	
			// The check is case-sensitive, so a name ending in ".VMDK" gets a second extension.
			if(!vmdkFile.EndsWith(".vmdk")){
				vmdkFile = vmdkFile + ".vmdk";
			}
		
			// The path is relative to the datastore and uses a folder named after the machine,
			// e.g. "web/web-007.vmdk".
			return String.Format("{0}/{1}", Machine.Name, vmdkFile);
		}

		private string GetFullyQualifiedDiskPath(VSphereDisk disk, int diskOffset)
		{
			var fileName = GetRelativeDiskPath(disk, diskOffset);
			return VirtualMachineConfigSpecCreator.GetCanonicalDataStorePath(VirtualMachineConfigSpecCreator.GetCanonicalDataStoreName(disk.StoragePoolName), fileName);
		}
	}
}
