/*
 * Allocates and records static IPv4 addresses for the network changes in a reconfigure request
 * against one virtual machine. Validate walks the request's networks, works out a network card
 * offset for each, takes the lowest-sorting unallocated address from the matching host network
 * profile, and saves it on both the address and the request network. Commit then writes card
 * properties for added and updated networks, refreshes the networks the request did not touch, and
 * expires addresses whose offset matches no network order of the machine. The machine and the
 * request are loaded lazily and cached, and Commit reads the addresses that Validate stored on the
 * request networks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using WellaNor.ManagementModel;
using WellaNor.ManagementModel.Common.Enums;
using WellaNor.EvteToModel.Common;
using System.Globalization;

namespace WellaNor.EvteToModel
{
    /// <summary>
    /// Overrides the base class's VirtualMachine and ReconfigureRequest and uses its two contexts:
    /// addresses and machine data go through Ctx, request networks through EvteToCtx.
    /// </summary>
    public class NetworkOperation : ReconfigureDevice
    {
        /// <summary>
        /// Keys given to the constructor; the entities they identify are fetched on first use of
        /// the properties below and kept in the two cache fields.
        /// </summary>
        private int reconfigureRequestId;
        private Guid virtualMachineId;
        private ReconfigureRequest reconfigureRequest;
        private VirtualMachine virtualMachine;

        internal override VirtualMachine VirtualMachine
        {
            get
            {
                // FirstOrDefault yields null when no machine has the id, and because the cache is
                // only tested for null, the query then runs again on every access.
                if (virtualMachine == null)
                {
                    // Properties, host, reservation, addresses and network links are expanded so
                    // the helpers below can read VirtualMachineProperties and HostReservation from
                    // the loaded machine.
                    virtualMachine = (from vm in Ctx.VirtualMachines.Expand(vm => vm.VirtualMachineProperties).
                                    Expand(vm => vm.Host).
                                    Expand(vm => vm.HostReservation).
                                    Expand(vm => vm.StaticIPv4Addresses).
                                    Expand(vm => vm.VMToNetworks)
                                      where vm.VirtualMachineID == virtualMachineId
                                      select vm).FirstOrDefault();
                }

                return virtualMachine;
            }
        }

        internal override ReconfigureRequest ReconfigureRequest
        {
            get
            {
                if (reconfigureRequest == null)
                {
                    // Cached like VirtualMachine; the request networks come from the EvteTo
                    // context, while addresses are saved through Ctx.
                    reconfigureRequest = (from r in EvteToCtx.ReconfigureRequests.Expand(r => r.ReconfigureRequestNetworks)
                                 where r.Id == reconfigureRequestId select r).FirstOrDefault();
                }
                return reconfigureRequest;
            }
        }

        /// <summary>
        /// Only stores the ids; nothing is queried until one of the properties is read.
        /// </summary>
        public NetworkOperation(Guid machineId, int reconfigureRequestId, EvteToModelEntities datacontext)
            : base(datacontext)
        {
            this.virtualMachineId = machineId;
            this.reconfigureRequestId = reconfigureRequestId;
        }

        /// <summary>
        /// Returns true when every network is handled; on any failure the catch releases addresses
        /// and rethrows, so false is never returned to the caller.
        /// </summary>
        public override bool Validate()
        {
            //  Loop through the network operations.  For a network to pass validation the network
            //  must have a static address available.
            bool isValid = true;
            // index is the card offset given to the current network, and currentIndex counts the
            // adds handled so far. Example: if GetNextNetworkIndex returns 2 and the request holds
            // an add, a modify and an add, the two adds get offsets 2 and 3.
            int index = 0;
            int currentIndex = 0;
 
            try
            {
                ReconfigureRequest.ReconfigureRequestNetworks.ToList().ForEach(action =>
                {
                    string networkName = action.RequestedNetworkName;
                    // Entries with no requested network name are skipped and get no address.
                    if (!string.IsNullOrEmpty(networkName))
                    {
                        if (action.Operation == (int)ReconfigureDeviceOperation.Add)
                        {
                            // The next index is read from the machine properties, which this loop
                            // does not change, so each add takes it plus the number of adds
                            // already handled.
                            index = GetNextNetworkIndex() + currentIndex;
                            currentIndex++;
                        }
                        else
                        {
                            // For a modify, the offset is the index of the machine property whose
                            // name matches the original network.
                            index = GetNetworkIndexOnCurrentRequest(VirtualMachine.VirtualMachineProperties, action.OriginalNetworkName);
                        }
                        // The profile comes from the host NIC with this network name on the
                        // machine's host reservation; when there is none, no address is taken and
                        // the entry still passes.
                        StaticIPv4NetworkProfile networkProfile = GetNetworkProfileOnHost(networkName);

                        if (networkProfile != null)
                        {
                            IQueryable<StaticIPv4Address> addresses =
                                (from a in Ctx.StaticIPv4Addresses
                                 where a.StaticIPv4NetworkProfile.ID == networkProfile.ID
                                       && a.StaticIPv4AddressState == (int)StaticIPv4AddressState.Unallocated
                                 select a);

                            // Lowest IPSortValue first, so addresses are handed out in sort order.
                            StaticIPv4Address address = addresses.OrderBy(a => a.IPSortValue).FirstOrDefault();

                            if (address == null)
                            {
                                throw new NetworkOperationException(
                                    String.Format(CultureInfo.InvariantCulture, "There is no static ip address available for network profile '{0}'", networkProfile.StaticIPv4NetworkProfileName));
                            }

                            // Marks the address as taken at this card offset and links it to the
                            // machine before saving.
                            address.StaticIPv4AddressState = (int)StaticIPv4AddressState.Allocated;
                            address.NetworkInterfaceCardOffset = index;
                            address.LastModifiedDate = DateTime.UtcNow;

                            Ctx.UpdateObject(address);
                            Ctx.SetLink(address, a => a.VirtualMachine, VirtualMachine);

                            action.StaticIPv4Address = address.IPv4Address;
                            // The request entry keeps the address text, which AddOrUpdateNetwork
                            // later matches during Commit. Each network is saved at once, request
                            // context first, so earlier allocations are already stored if a later
                            // one fails.
                            EvteToCtx.UpdateObject(action);
                            EvteToCtx.SaveChanges();
                            Ctx.SaveChanges();
                        }
                    }
                });
            }
            catch (Exception)
            {
                isValid = false;

                // Release static IP addresses which may have been allocated.
                ReconfigureRequest.ReconfigureRequestNetworks.ToList().ForEach(req =>
                {
                    // The index is found by each requested network name as it currently appears
                    // among the machine's properties.
                    int networkIndex = GetNetworkIndexOnCurrentRequest(VirtualMachine.VirtualMachineProperties, req.RequestedNetworkName);
                    ReleaseStaticIPAddress(networkIndex);
                });

                throw;
            }

            return isValid;
        }

        public override void Commit(bool success)
        {
            try
            {
                List<string> modifiedNetworks = new List<string>();

                // Ordering by the numeric Operation value fixes the processing order; when success
                // is true, every entry has its requested name recorded as modified, whatever its
                // operation.
                ReconfigureRequest.ReconfigureRequestNetworks.OrderBy(i => i.Operation).ToList().ForEach(n =>
                {
                    // Index of the card property that currently carries the original network name;
                    // only the update case uses it.
                    int currentIndex = GetNetworkIndexOnCurrentRequest(VirtualMachine.VirtualMachineProperties, n.OriginalNetworkName);
                    if (success)
                    {
                        switch ((ReconfigureDeviceOperation)n.Operation)
                        {
                            case ReconfigureDeviceOperation.Add:
                                // For an add, the card is found by the requested name among the
                                // machine properties instead.
                                int addIndex = GetNetworkIndexOnCurrentRequest(VirtualMachine.VirtualMachineProperties, n.RequestedNetworkName);
                                AddOrUpdateNetwork(n, addIndex);
                                break;
                            case ReconfigureDeviceOperation.Update:
                                AddOrUpdateNetwork(n, currentIndex);
                                break;
                        }

                        modifiedNetworks.Add(n.RequestedNetworkName);
                    }
                });


                // Returns every network order of the machine; when success is false, no card
                // properties are rewritten and the orders are only collected.
                List<int?> indices = ReconcileNetworkProfile(success, modifiedNetworks);

                // Addresses whose offset is outside those orders are expired and unlinked.
                ReconcileStaticIp(indices);
            }
            catch (Exception)
            {
                // Saving hardware changes failed.
                // throw the exception to up level.
                throw;
            }
        }

        #region Helper functions

        /// <summary>
        /// Thrown by Validate when a profile has no unallocated address; the catch there releases
        /// addresses and rethrows it.
        /// </summary>
        public class NetworkOperationException : Exception
        {

            public NetworkOperationException(string message)
                : base(message)
            {

            }

        }

        /// <summary>
        /// Passed to the base GetIndex and GetNextIndex together with the "Name" argument to locate
        /// network card properties.
        /// </summary>
        private const string NetworkPropertyPrefix = "^VirtualMachine.Network";

        /// <summary>
        /// Delegates to the base GetIndex; being static, it can be called with any property list.
        /// </summary>
        public static int GetNetworkIndexOnCurrentRequest(IEnumerable<VirtualMachineProperty> machineProperties, string networkName)
        {
            return GetIndex(machineProperties, NetworkPropertyPrefix, "Name", networkName);
        }

        /// <summary>
        /// Writes the card properties at networkIndex from the profile and the address stored on
        /// the request, then re-marks that address allocated and linked, matching it by profile,
        /// address text and offset. SaveChanges runs even when no profile is found.
        /// </summary>
        private void AddOrUpdateNetwork(ReconfigureRequestNetwork networkRequest, int networkIndex)
        {
            try
            {
                StaticIPv4NetworkProfile networkProfile = GetNetworkProfileOnHost(networkRequest.RequestedNetworkName);

                if (networkProfile != null)
                {
                    ApplyNetworkPropertiesToVirtualMachine(networkProfile, networkRequest.StaticIPv4Address, 
                        networkRequest.RequestedNetworkName, networkIndex);

                    StaticIPv4Address address = Ctx.StaticIPv4Addresses.Where(
                                    a => a.StaticIPv4NetworkProfile.ID == networkProfile.ID
                                    && a.IPv4Address == networkRequest.StaticIPv4Address
                                    && a.NetworkInterfaceCardOffset == networkIndex
                                ).FirstOrDefault();

                    if (address != null)
                    {
                        address.StaticIPv4AddressState = (int)StaticIPv4AddressState.Allocated;
                        address.LastModifiedDate = DateTime.UtcNow;
                        Ctx.UpdateObject(address);
                        Ctx.SetLink(address, a => a.VirtualMachine, VirtualMachine);
                    }
                }

                Ctx.SaveChanges();
            }
            catch (Exception)
            {
                // Add or update network failed.
                // throw the error to up level to handle.
                throw;
            }
        }

        /// <summary>
        /// Re-applies card properties for a network the request left alone, using the address
        /// already linked to this machine for that profile.
        /// </summary>
        private void UpdateUnModifiedNetwork(string networkName, int? networkIndex)
        {
            // Set network index as zero if it is null.
            // Null index may happened when add first network to a VM. 
            if (!networkIndex.HasValue)
            {
                networkIndex = 0;
            }

            StaticIPv4NetworkProfile networkProfile = GetNetworkProfileOnHost(networkName);

            if (networkProfile != null)
            {
                // An address with no offset also matches, and the first match wins.
                StaticIPv4Address address = Ctx.StaticIPv4Addresses.Expand(s => s.VirtualMachine).Where(a =>
                                            a.StaticIPv4NetworkProfile.ID == networkProfile.ID
                                            && a.VirtualMachine.VirtualMachineID == this.VirtualMachine.VirtualMachineID
                                            && (a.NetworkInterfaceCardOffset == networkIndex || a.NetworkInterfaceCardOffset == null)
                                           ).FirstOrDefault();

                if (address != null)
                {
                    ApplyNetworkPropertiesToVirtualMachine(networkProfile, address.IPv4Address, networkName,
                        networkIndex.Value);
                    address.StaticIPv4AddressState = (int)StaticIPv4AddressState.Allocated;
                    address.LastModifiedDate = DateTime.UtcNow;
                    Ctx.UpdateObject(address);
                    Ctx.SetLink(address, a => a.VirtualMachine, VirtualMachine);
                    Ctx.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Matches the host NIC's NetworkName on the machine's host reservation and returns null
        /// when there is none, which every caller answers by skipping the address work.
        /// </summary>
        private StaticIPv4NetworkProfile GetNetworkProfileOnHost(string networkName)
        {
            HostNicToReservation hostNetwork = Ctx.HostNicToReservations.Expand(hr => hr.HostNic).Expand(hr => hr.StaticIPv4NetworkProfile).
                Where(hr => hr.HostNic.NetworkName == networkName 
                    && hr.HostReservationID == VirtualMachine.HostReservation.HostReservationID).FirstOrDefault();

            return hostNetwork == null ? null : hostNetwork.StaticIPv4NetworkProfile;
        }

        /// <summary>
        /// Expires the machine's first address at the given offset, clears its offset and removes
        /// it from the machine's address links.
        /// </summary>
        private void ReleaseStaticIPAddress(int? networkIndex)
        {
            // An index of 0 is looked up as a null offset, so it matches an address with no offset
            // recorded.
            if (networkIndex == 0)
            {
                networkIndex = null;
            }
            StaticIPv4Address address = Ctx.StaticIPv4Addresses
                                         .Where(sip => sip.VirtualMachine.VirtualMachineID == VirtualMachine.VirtualMachineID
                                             && sip.NetworkInterfaceCardOffset == networkIndex)
                                         .FirstOrDefault();

            if (address != null)
            {
                address.StaticIPv4AddressState = (int)StaticIPv4AddressState.Expired;
                address.NetworkInterfaceCardOffset = null;
                address.LastModifiedDate = DateTime.UtcNow;
                Ctx.UpdateObject(address);
                Ctx.DeleteLink(VirtualMachine, m => m.StaticIPv4Addresses, address);
                Ctx.SaveChanges();
            }
        }

        private int GetNextNetworkIndex()
        {
            // GetNextIndex gives 1 also when there is no card, but cards count from 0, so a
            // machine with no network yet gets 0.
            int next = GetNextIndex(NetworkPropertyPrefix, "Name");
            // Example: a next value of 1 with no property named like card 0 gives 0; with card 0
            // present it stays 1; a next value of 3 is returned as 3.
            string firstCardName = ReconfigurePropertyBag.FormNetworkInterfaceCardNameKey(0);
            return next == 1 && !VirtualMachine.VirtualMachineProperties.Any(p => firstCardName.Equals(p.PropertyName, StringComparison.OrdinalIgnoreCase)) ? 0 : next;
        }

        /// <summary>
        /// Sets each card property for deviceNumber through SetPropertyIfNotNull; without a
        /// profile, only the address and the name are written.
        /// </summary>
        private void ApplyNetworkPropertiesToVirtualMachine(StaticIPv4NetworkProfile networkProfile, string address, 
            string networkName, int deviceNumber)
        {
            SetPropertyIfNotNull(ReconfigurePropertyBag.FormNetworkInterfaceCardAddressKey(deviceNumber), address);
            SetPropertyIfNotNull(ReconfigurePropertyBag.FormNetworkInterfaceCardNameKey(deviceNumber), networkName);
            if (networkProfile != null)
            {
                SetPropertyIfNotNull(ReconfigurePropertyBag.FormNetworkInterfaceCardSubnetMaskKey(deviceNumber), networkProfile.SubnetMaskIPv4);
                SetPropertyIfNotNull(ReconfigurePropertyBag.FormNetworkInterfaceCardGatewayKey(deviceNumber), networkProfile.GatewayIPv4Address);
                SetPropertyIfNotNull(ReconfigurePropertyBag.FormNetworkInterfaceCardPrimaryDnsKey(deviceNumber), networkProfile.PrimaryDNSIPv4Address);
                SetPropertyIfNotNull(ReconfigurePropertyBag.FormNetworkInterfaceCardSecondaryDnsKey(deviceNumber), networkProfile.SecondaryDNSIPv4Address);
                SetPropertyIfNotNull(ReconfigurePropertyBag.FormNetworkInterfaceCardDnsSuffixKey(deviceNumber), networkProfile.DnsSuffix);
                SetPropertyIfNotNull(ReconfigurePropertyBag.FormNetworkInterfaceCardDnsSearchSuffixesKey(deviceNumber), networkProfile.DnsSearchSuffix);
                SetPropertyIfNotNull(ReconfigurePropertyBag.FormNetworkInterfaceCardPrimaryWinsKey(deviceNumber), networkProfile.PrimaryWinsIPv4Address);
                SetPropertyIfNotNull(ReconfigurePropertyBag.FormNetworkInterfaceCardSecondaryWinsKey(deviceNumber), networkProfile.SecondaryWinsIPv4Address);
            }
        }

        /// <summary>
        /// Reads the machine's VMToNetwork rows with their host NICs; the host NIC name is compared
        /// with the requested names collected in Commit.
        /// </summary>
        private List<int?> ReconcileNetworkProfile(bool success, List<string> modifiedNetworks)
        {
            List<int?> postReconfigureIndices = new List<int?>();

            Ctx.VMToNetwork.Expand(n => n.HostNic).Where(vmn => vmn.VirtualMachine.VirtualMachineID == VirtualMachine.VirtualMachineID).ToList().ForEach(network =>
            {
                postReconfigureIndices.Add(network.NetworkOrder);

                // If success but the host network not modified, update them accordingly.
                if (success && !modifiedNetworks.Contains(network.HostNic.HostNicName))
                {
                    UpdateUnModifiedNetwork(network.HostNic.HostNicName, network.NetworkOrder);
                }
            });
            return postReconfigureIndices;
        }

        /// <summary>
        /// Offsets without a value are left alone, and a null entry in indices does not keep any
        /// offset.
        /// </summary>
        private void ReconcileStaticIp(List<int?> indices)
        {
            Ctx.StaticIPv4Addresses.Where(s => s.VirtualMachine.VirtualMachineID == VirtualMachine.VirtualMachineID)
                .ToList().ForEach(a =>
                {
                    if (a.NetworkInterfaceCardOffset.HasValue && !indices.Contains(a.NetworkInterfaceCardOffset))
                    {
                        ReleaseStaticIPAddress(a.NetworkInterfaceCardOffset);
                    }
                });
        }

        #endregion
    }
}
