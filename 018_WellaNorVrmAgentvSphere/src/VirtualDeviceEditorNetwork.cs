/*
 * Works out the vSphere ethernet card adds and edits that bring a VM's network adapters in line
 * with machine.NetworkInterfaceCards. Initialize records the VM's current cards.
 * GetDeviceConfigSpecs then pairs desired NICs with existing cards by position: it adds new cards
 * for desired NICs past the end of the existing list and edits paired cards whose network or MAC
 * settings differ. Each backing comes from the host's ConfigTarget: a distributed port group match
 * wins, then an opaque network match, and otherwise a standard network addressed by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WellaNor.Vrm.Agent.Common;
using WellaNor.Repository.Tracking;
using EvteTo.vSphere;

namespace WellaNor.Vrm.Agent.vSphere
{
	internal class VirtualDeviceEditorNetwork : VirtualDeviceEditor
	{
		/// <summary>
		/// Values written to a card's addressType: manual carries a fixed MAC, and generated lets
		/// vSphere assign one.
		/// </summary>
		public const string ADDRESS_TYPE_MANUAL = "manual";
		public const string ADDRESS_TYPE_GENERATED = "generated";

		public const Int32 STARTING_KEY = -4000;

		/// <summary>
		/// The host's description of available networks; its distributed port group and opaque
		/// network lists may be null and are checked before use.
		/// </summary>
		private readonly ConfigTarget configTarget;

		private readonly List<VirtualDeviceConfigSpec> virtualDeviceConfigSpecs;
		private readonly List<VirtualEthernetCard> preExistingDevices;

		public VirtualDeviceEditorNetwork(VSphereVirtualMachine machine, ConfigTarget configTarget) : base(machine)
		{
			this.configTarget = configTarget;
			virtualDeviceConfigSpecs = new List<VirtualDeviceConfigSpec>();
			preExistingDevices = new List<VirtualEthernetCard>();
		}

		/// <summary>
		/// Specifies which identifier to generate device if device does not exist
		/// </summary>
		protected override int GetStartingDeviceKey()
		{
			return STARTING_KEY;
		}

		#region Virtual Device backing info creation
		private VirtualDeviceBackingInfo CreateVirtualEthernetCardNetworkBackingInfo(VSphereNetworkInterfaceCard networkInterfaceCard)
		{
			VirtualEthernetCardNetworkBackingInfo info = new VirtualEthernetCardNetworkBackingInfo();

			info.deviceName = networkInterfaceCard.NetworkName;

			return info;
		}

		private VirtualDeviceBackingInfo CreateVirtualOpaqueCardNetworkBackingInfo(VSphereNetworkInterfaceCard networkInterfaceCard)
		{
			var opaqueNetworkInfo = GetOpaqueNetworkInfoFromNic(networkInterfaceCard);
			if (opaqueNetworkInfo == null)
			{
				throw new ArgumentException(
					string.Format(Resource.ErrorCannotDetermineOpaqueNetworkInfo,
					              networkInterfaceCard.NetworkName));
			}

			var backingInfo =
				new VirtualEthernetCardOpaqueNetworkBackingInfo
					{
						opaqueNetworkId = opaqueNetworkInfo.opaqueNetworkId,
						opaqueNetworkType = opaqueNetworkInfo.opaqueNetworkType
					};

			return backingInfo;
		}

		private VirtualDeviceBackingInfo CreateDistributedVirtualPortBackingInfo(VSphereNetworkInterfaceCard networkInterfaceCard)
		{
			DistributedVirtualPortgroupInfo portgroup = null;
			portgroup = GetDistributedVirtualPortgroupInfoFromNic(networkInterfaceCard);

			if (portgroup == null)
			{
 	            // The message names the network and lists the port group IDs joined by commas, or
 	            // nothing when the IDs are null.
 	            throw new ArgumentException(
					string.Format(Resource.ErrorCannotDetermineDistributedVirtualPortgroupInfo, networkInterfaceCard.NetworkName, networkInterfaceCard.PortgroupIDs == null ? string.Empty : string.Join(",", networkInterfaceCard.PortgroupIDs)));
			}

			var portConnection = new DistributedVirtualSwitchPortConnection {switchUuid = portgroup.switchUuid, portgroupKey = portgroup.portgroupKey};
			// Without a port ID only the switch and port group are set; a given ID pins the card
			// to that port.
			if (!String.IsNullOrEmpty(networkInterfaceCard.PortID))
				portConnection.portKey = networkInterfaceCard.PortID;
			
			return new VirtualEthernetCardDistributedVirtualPortBackingInfo { port = portConnection };
		}

		private VirtualDeviceBackingInfo CreateVirtualEthernetDeviceBackingInfo(VSphereNetworkInterfaceCard networkInterfaceCard)
		{
			// Order matters: a name found both as a distributed port group and as an opaque
			// network is backed as a distributed port.
			if (IsDistributedVirtualPort(networkInterfaceCard))
			{
				return CreateDistributedVirtualPortBackingInfo(networkInterfaceCard);
			}
			else if (IsOpaqueNetwork(networkInterfaceCard))
			{
				return CreateVirtualOpaqueCardNetworkBackingInfo(networkInterfaceCard);
			}
			else
			{
				// Fallback when neither lookup matches, including names the host does not list;
				// the card is then backed by network name alone.
				return CreateVirtualEthernetCardNetworkBackingInfo(networkInterfaceCard);
			}
		}

		#endregion

		#region Virtual PortGroup involved helper methods

		private bool IsDistributedVirtualPort(VSphereNetworkInterfaceCard networkInterfaceCard)
		{
			if (configTarget.distributedVirtualPortgroup == null)
			{
				return false;
			}

			return null != GetDistributedVirtualPortgroupInfoFromNic(networkInterfaceCard);
		}

		private bool IsOpaqueNetwork(VSphereNetworkInterfaceCard networkInterfaceCard)
		{
			return null != GetOpaqueNetworkInfoFromNic(networkInterfaceCard);
		}

		
		#endregion

		#region Create Virtual Network Interface Card
		private VirtualEthernetCard CreateVirtualEthernetCard()
		{
			// Flexible and Vlance both map to VirtualPCNet32; any other adapter type throws
			// ArgumentException with no message.
			switch (Machine.NetworkAdapterType)
			{
				case EvteToNetworkAdapterType.E1000:
					return new VirtualE1000();
				case EvteToNetworkAdapterType.VMXNET:
					return new VirtualVmxnet();
				case EvteToNetworkAdapterType.VMXNET2:
					return new VirtualVmxnet2();
				case EvteToNetworkAdapterType.VMXNET3:
					return new VirtualVmxnet3();
				case EvteToNetworkAdapterType.Flexible:
				case EvteToNetworkAdapterType.Vlance:
					return new VirtualPCNet32();
				default:
					throw new ArgumentException();
			}
		}

		private void ConfigureMacAddress(VSphereNetworkInterfaceCard networkInterfaceCard, VirtualEthernetCard device)
		{
			// Automatic leaves the device's address settings untouched, so callers must reset them
			// first when a card switches away from a manual MAC.
			if (networkInterfaceCard.MacAddress.MacAddressType == MacAddressType.Automatic)
				return;

			device.addressType = ADDRESS_TYPE_MANUAL;
			device.macAddress = networkInterfaceCard.MacAddress.Address;
		}

		private VirtualEthernetCard CreateNetworkInterfaceCard(VSphereNetworkInterfaceCard networkInterfaceCard)
		{
			var backingInfo = CreateVirtualEthernetDeviceBackingInfo(networkInterfaceCard);

			var connectInfo = new VirtualDeviceConnectInfo {
				allowGuestControl = true,
				connected = true,
				startConnected = true
			};

			var device = CreateVirtualEthernetCard();
			device.backing = backingInfo;
			device.connectable = connectInfo;

			ConfigureMacAddress(networkInterfaceCard, device);

			return device;
		}
		#endregion

		#region Edit Virtual Machine Network Interfaces
		private void AddNetworkInterfaceCards(List<VirtualEthernetCard> devices)
		{
			// Nothing is added when the VM already has as many cards as requested or more; surplus
			// cards are not removed here.
			if (Machine.NetworkInterfaceCards.Count <= devices.Count)
				return;

			var diff = Machine.NetworkInterfaceCards.Count - devices.Count;
			for (int index = 0; index < diff; index++)
			{
				// Example: 3 desired NICs and 1 existing card give diff 2, so the NICs at indices
				// 1 and 2 become new cards.
				int nic = devices.Count + index;
				var device = CreateNetworkInterfaceCard(Machine.NetworkInterfaceCards[nic]);
				virtualDeviceConfigSpecs.Add(new VirtualDeviceConfigSpec {
					device = device,
					operation = VirtualDeviceConfigSpecOperation.add,
					operationSpecified = true
				});
			}
		}

		/// <summary>
		/// Compares by backing kind: a standard backing compares network names, a distributed one
		/// compares port group keys, and an opaque one compares network ids. Any other backing kind
		/// counts as a match, which leaves only the MAC check to trigger an edit.
		/// </summary>
		private bool IsDeviceOnSameNetwork(VirtualEthernetCard card, VSphereNetworkInterfaceCard nic)
		{
			if (card.backing is VirtualEthernetCardNetworkBackingInfo)
			{
				return ((VirtualEthernetCardNetworkBackingInfo)card.backing).deviceName == nic.NetworkName;
			}
			if (card.backing is VirtualEthernetCardDistributedVirtualPortBackingInfo)
			{
				var portGroupBacking = (VirtualEthernetCardDistributedVirtualPortBackingInfo) card.backing;
				var dvPortgroup = GetDistributedVirtualPortgroupInfoFromNic(nic);

				// A card on a distributed switch whose NIC resolves to no port group is logged and
				// reported as different, so the edit rebuilds its backing.
				if (dvPortgroup == null)
				{
					var message = String.Format(Resource.InfoTemplateConnectedToDvSwitchNicConnectedStandard, Machine.Name);
					Logs.WriteInfo(message);

					return false;
				}
				// An empty port group key never counts as a match.
				return !String.IsNullOrEmpty(dvPortgroup.portgroupKey) && (portGroupBacking.port.portgroupKey == dvPortgroup.portgroupKey);
			}

			if (card.backing is VirtualEthernetCardOpaqueNetworkBackingInfo)
			{
				var opaqueBacking = (VirtualEthernetCardOpaqueNetworkBackingInfo)card.backing;
				var opaqueNetworkInfo = GetOpaqueNetworkInfoFromNic(nic);

				if (opaqueNetworkInfo == null)
				{
					var message = String.Format(Resource.InfoTemplateConnectedToOpaqueNicConnectedStandard, Machine.Name);
					Logs.WriteInfo(message);

					return false;
				}

				return opaqueBacking.opaqueNetworkId == opaqueNetworkInfo.opaqueNetworkId;
			}

			return true;
		}

		private void EditNetworkInterfaceCards(List<VirtualEthernetCard> devices)
		{
			// if we have NICs, which have same order number
			// we save pre-existing device and just change its device backing network name
			// if NIC for given order number doesn't exist we create a new one
			// total NIC count == Math.Max(control_NIC_count, NIC_count)
			for (int index = 0;
				 index < Machine.NetworkInterfaceCards.Count && index < devices.Count;
				 index++)
			{
				var nic = Machine.NetworkInterfaceCards[index];
				// A manual MAC forces an edit even on the same network, so the address is written
				// again.
				if (!IsDeviceOnSameNetwork(devices[index], nic) || nic.MacAddress.MacAddressType != MacAddressType.Automatic)
				{
					// Resetting first means a card returning to automatic gets a generated address
					// rather than keeping its old manual one.
					devices[index].addressType = ADDRESS_TYPE_GENERATED;
					devices[index].macAddress = null;

					ConfigureMacAddress(nic, devices[index]);

					var backingInfo = CreateVirtualEthernetDeviceBackingInfo(nic);
					devices[index].backing = backingInfo;

					virtualDeviceConfigSpecs.Add(new VirtualDeviceConfigSpec {
						device = devices[index],
						operation = VirtualDeviceConfigSpecOperation.edit,
						operationSpecified = true
					});
				}
			}
		}
		#endregion

		public override void Initialize(VirtualHardware hardware)
		{
			preExistingDevices.AddRange(CollectDevices<VirtualEthernetCard>(hardware.device));
		}

		public List<VirtualDeviceConfigSpec> GetDeviceConfigSpecs()
		{
			// Adds run before edits and both append to the same list, so calling this twice
			// appends a second set of specs.
			AddNetworkInterfaceCards(preExistingDevices);
			EditNetworkInterfaceCards(preExistingDevices);

			return virtualDeviceConfigSpecs;
		}

		private DistributedVirtualPortgroupInfo GetDistributedVirtualPortgroupInfoFromNic(VSphereNetworkInterfaceCard nic)
		{
			DistributedVirtualPortgroupInfo dvPortgroup = null;
			if (configTarget.distributedVirtualPortgroup != null)
			{
				if (!String.IsNullOrEmpty(nic.NetworkName))
				{
					// A set NetworkName matches by port group name; only an empty name falls back
					// to matching port group keys against PortgroupIDs.
					dvPortgroup = configTarget.distributedVirtualPortgroup.FirstOrDefault(x => x.portgroupName == nic.NetworkName);
				}
				else
				{
					dvPortgroup = configTarget.distributedVirtualPortgroup.FirstOrDefault(x => nic.PortgroupIDs.Contains(x.portgroupKey));
				}
			}

			return dvPortgroup;
		}

		private OpaqueNetworkSummary GetOpaqueNetworkInfoFromNic(VSphereNetworkInterfaceCard nic)
		{
			OpaqueNetworkTargetInfo opaqueNetwork = null;
			if (configTarget.opaqueNetwork != null)
			{
				// Opaque networks match by name only; the summary of the first match is returned,
				// or null when nothing matches or the list is absent.
				opaqueNetwork = configTarget.opaqueNetwork.FirstOrDefault(x => x.name == nic.NetworkName);
			}

			return opaqueNetwork != null ? opaqueNetwork.network : null;
		}
	}
}
