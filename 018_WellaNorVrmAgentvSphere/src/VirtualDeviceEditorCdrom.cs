/*
 * Builds the vSphere device change that loads an ISO image into a virtual machine's existing
 * CD-ROM drive. GetDeviceConfigSpecs gathers the VM's current VirtualCdrom devices. It returns a
 * single edit spec only when the VM has such a drive and the first entry of machine.CdRoms asks
 * for an inserted disc with both datastore and image named; otherwise the list is empty. Before
 * building the spec, MountCD checks through the injected IDataStoreFileExists that the image
 * exists.
 */
using System;
using System.Collections.Generic;
using WellaNor.Vrm.Agent.Common;
using EvteTo.vSphere;

namespace WellaNor.Vrm.Agent.vSphere
{
	internal class VirtualDeviceEditorCdrom
	{

		private VSphereVirtualMachine machine;
		private IDataStoreFileExists dataStoreFileExists;

		public VirtualDeviceEditorCdrom(VSphereVirtualMachine machine, IDataStoreFileExists dataStoreFileExists)
		{
			this.machine = machine;
			this.dataStoreFileExists = dataStoreFileExists;
		}

		/// <summary>
		/// Keeps devices of type TDevice, subclasses included, in the order the hardware lists
		/// them; an empty array gives an empty list.
		/// </summary>
		private List<TDevice> CollectDevices<TDevice>(VirtualDevice[] virtualDevices) where TDevice: VirtualDevice
		{
			List<TDevice> list = new List<TDevice>();
			foreach (VirtualDevice virtualDevice in virtualDevices)
			{
				if (virtualDevice is TDevice)
				{
					list.Add((TDevice) virtualDevice);
				}
			}
			return list;
		}

		private String FormFullyQualifiedIsoFileName()
		{
			var cdrom = machine.CdRoms[0];
			// Joins the canonical datastore name and the image name with one space: canonical name
			// X and image Y give "X Y".
			return String.Format("{0} {1}", VirtualMachineConfigSpecCreator.GetCanonicalDataStoreName(cdrom.StoragePoolName), cdrom.IsoImageName);
		}

		private VirtualCdromIsoBackingInfo CreateVirtualCdromBacking(CdRom cdrom)
		{
			return new VirtualCdromIsoBackingInfo {
				fileName = cdrom.IsCdInserted ? FormFullyQualifiedIsoFileName() : String.Empty
			};
		}

		private VirtualDeviceConfigSpec MountCD(CdRom cdrom, VirtualCdrom virtualCdrom)
		{
			// A missing image throws ArgumentException with the full datastore path in its
			// message, so no spec is produced for it.
			if(!dataStoreFileExists.FileExists(VirtualMachineConfigSpecCreator.GetCanonicalDataStoreName(cdrom.StoragePoolName), cdrom.IsoImageName))
			{
				var msg = String.Format(Resource.DataStoreFileDoesNotExistTemplate, FormFullyQualifiedIsoFileName());
				throw new ArgumentException(msg);
			}

			var connectInfo = new VirtualDeviceConnectInfo {
				allowGuestControl = true, 
				connected = true,
				startConnected = true
			};

			// Copies key, controller and unit number from the existing drive so the edit targets
			// that device in place; only backing and connection state change.
			var cdromDevice = new VirtualCdrom {
				backing = CreateVirtualCdromBacking(cdrom),
				connectable = connectInfo,
				controllerKey = virtualCdrom.controllerKey,
				controllerKeySpecified = virtualCdrom.controllerKeySpecified,
				key = virtualCdrom.key,
				unitNumber = virtualCdrom.unitNumber,
				unitNumberSpecified = true
			};
				
			return new VirtualDeviceConfigSpec {
				device = cdromDevice,
				operation = VirtualDeviceConfigSpecOperation.edit,
				operationSpecified = true
			};
		}

		private bool IsMountCD(List<VirtualCdrom> existingCdroms)
		{
			// Assumes machine.CdRoms holds at least one entry, since only its first entry is read;
			// the existing drive is needed because the spec is an edit, not an add.
			return existingCdroms.Count > 0
				&& machine.CdRoms[0].IsCdInserted
				&& !String.IsNullOrEmpty(machine.CdRoms[0].StoragePoolName)
				&& !String.IsNullOrEmpty(machine.CdRoms[0].IsoImageName);
		}

		public List<VirtualDeviceConfigSpec> GetDeviceConfigSpecs(VirtualHardware hardware)
		{
			var virtualDeviceConfigSpecs = new List<VirtualDeviceConfigSpec>();

			List<VirtualCdrom> existingCdroms = CollectDevices<VirtualCdrom>(hardware.device);

			if(IsMountCD(existingCdroms))
			{
				virtualDeviceConfigSpecs.Add(MountCD(machine.CdRoms[0], existingCdroms[0]));
			}

			return virtualDeviceConfigSpecs;
		}

	}
}
