/*
 * Base class for vSphere agent requests: it binds to a validated VSphereServer and gives
 * subclasses helpers to read managed object properties, walk the inventory tree, find objects by
 * name, path or UUID, and turn a VM's virtual ethernet cards into network interface card records.
 * The constructor must succeed before any helper is used, because every helper goes through the
 * stored server. Subclasses put their work in ExecuteImpl, which Execute calls. Network names and
 * opaque network summaries are cached per request instance, so repeated NICs on the same network
 * cost one server query.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Serialization;
using WellaNor.Common;
using WellaNor.Common.Client;
using WellaNor.Common.Exceptions;
using WellaNor.Repository.Tracking;
using Evteto.VSphereInterface;
using EvteTo.Cafe;
using EvteTo.vSphere;

namespace WellaNor.Vrm.Agent.vSphere
{
    abstract class VSphereRequest<TRequestData> : GenericRequest<TRequestData, VSphereHypervisorData>, IDisposable
    {
        /// <summary>
        /// Set only after the connection has been validated in the constructor, and left null when
        /// no server is passed in.
        /// </summary>
        private VSphereServer _vsphereServer;

        protected VSphereRequest(TRequestData requestData, VSphereHypervisorData hypervisorData, VSphereServer vsphereServer) :
            base(requestData, hypervisorData)
        {
            // With no server the constructor returns before any validation, so _vsphereServer
            // stays null.
            if (vsphereServer == null)
            {
                return;
            }

            if (hypervisorData != null)
            {
                // When the given server points at another endpoint, a new server for the
                // hypervisor's endpoint replaces it. Credentials and validation below then apply
                // to that new instance.
                if (vsphereServer.Endpoint != hypervisorData.EndpointUri)
                {
                    vsphereServer = new VSphereServer(hypervisorData.EndpointUri);
                }
                
                // Credentials are applied only when a user name is present; otherwise the server
                // keeps whatever connection parameters it already has.
                if (!String.IsNullOrEmpty(hypervisorData.UserName))
                {
                    vsphereServer.SetConnectionParameters(hypervisorData.UserName, hypervisorData.Password);
                }

            }

            // Validation happens before the field is assigned, so a failed connection leaves no
            // half-usable request behind.
            try
            {
                vsphereServer.ValidateConnection();
            }
            catch (WebException ex)
            {
                // Only certificate trust failures are translated into the domain exception. Any
                // other WebException is rethrown unchanged with its original stack.
                var untrustedEx = ex.InnerException as UntrustedCertificateException;
                if (untrustedEx != null)
                {
                    throw new EndpointUntrustedCertificateException(untrustedEx);
                }
                throw;
            }

            _vsphereServer = vsphereServer;
        }

        protected VSphereServer VSphereServer
        {
            get { return _vsphereServer; }
        }

        protected ServiceContent ServiceContent
        {
            // Each access calls GetServiceInstanceContentAsync and blocks the calling thread until
            // it completes. Callers that use ServiceContent several times pay for the call each
            // time unless the server caches it.
            get { return _vsphereServer.GetServiceInstanceContentAsync().GetAwaiter().GetResult(); }
        }

        protected VimService VimService
        {
            get { return _vsphereServer.VimService; }
        }

        protected bool IsApiVersionSupported(String version)
        {
            return _vsphereServer.IsApiVersionSupported(version);
        }

        /// <summary>
        /// The traversal starts at the given object and reads properties through the server's
        /// PropertyFetcher.
        /// </summary>
        protected Traverser CreateTraverser(ManagedObjectReference folder)
        {
            return new Traverser(VSphereServer.PropertyFetcher, folder);
        }

        protected Traverser CreateTraverser()
        {
            // With no starting point, traversal begins at the inventory root folder.
            return CreateTraverser(ServiceContent.rootFolder);
        }

        /// <summary>
        /// Traverses from the root folder along the datacenter path and collects objects of type
        /// "Datacenter" with the requested properties.
        /// </summary>
        protected DynamicPropertyCollection GetDataCenters(params String[] properties)
        {
            Traverser traverser = CreateTraverser();
            TraversalPath path = new TraversalPathDataCenters();
            return traverser.Traverse(path, "Datacenter", properties);
        }
          
        /// <summary>
        /// Takes the first item of the property collection and casts the named property to TResult.
        /// A NullReferenceException, for example from a null moRef or an empty result, is rethrown
        /// with the property name and the object's Value (or "(null)") in the message. Cast
        /// failures are not caught.
        /// </summary>
        public TResult GetManagedObjectReferenceProperty<TResult>(ManagedObjectReference moRef, string propertyName)
        {
            string errorFormat = "Error getting property '{0}' from managed object {1}";
            string errorMessage;
            try
            {
                return (TResult)GetManagedObjectReferencePropertyCollection(moRef, propertyName).GetFirstItem()[propertyName];

            }
            catch (NullReferenceException ex)
            {
                errorMessage = String.Format(errorFormat, propertyName, moRef == null ? "(null)" : moRef.Value);
                throw new NullReferenceException(errorMessage, ex);
            }

        }

        public TResult GetManagedObjectReferencePropertyOrDefault<TResult>(ManagedObjectReference moRef, string propertyName)
        {
           
            // Unlike the method above, a missing first item or a missing key yields
            // default(TResult) instead of an exception.
            var result = GetManagedObjectReferencePropertyCollection(moRef, propertyName).GetFirstItem();

            if (result != null && result.ContainsKey(propertyName))
            {
                return (TResult) result[propertyName];
            }

            return default(TResult);

        }

        /// <summary>
        /// Uses a default TraversalPath and the object's own type as the type filter, so the result
        /// describes moRef itself.
        /// </summary>
        protected DynamicPropertyCollection GetManagedObjectReferencePropertyCollection(ManagedObjectReference moRef, params String[] propertyNames)
        {
            Traverser traverser = CreateTraverser(moRef);
            return traverser.Traverse(new TraversalPath(), moRef.type, propertyNames);
        }

        protected string GetInventoryPathOfManagedObjectReference(ManagedObjectReference moRef, string name = null)
        {
            return VSphereServer.GetManagedEntityInventoryPath(moRef, name);
        }

        /// <summary>
        /// Walks up the parent chain and returns the Value of the first Datacenter found, starting
        /// with moRef itself. Example: for VM → vm folder → Datacenter, the third fetch sees type
        /// "Datacenter" and returns that object's Value.
        /// </summary>
        protected string GetInventoryDatacenterExternalReferenceId(ManagedObjectReference moRef)
        {
            Dictionary<string, object> properties;

            do
            {
                properties = this.GetManagedObjectReferencePropertyCollection(moRef, "name", "parent").GetFirstItem();

                // "__object__" holds the reference of the object whose properties were fetched.
                if (((ManagedObjectReference)properties["__object__"]).type == "Datacenter")
                {
                    return ((ManagedObjectReference)properties["__object__"]).Value;
                }

                moRef = (ManagedObjectReference)properties["parent"];

            } while (properties.ContainsKey("parent"));

            return null;
        }

        /// <summary>
        /// Checking starts at moRef's parent, so moRef itself is never returned. The first ancestor
        /// whose type equals objectType1, or objectType2 when that is non-empty, is returned.
        /// </summary>
        protected ManagedObjectReference WalkParentsUntilType(ManagedObjectReference moRef, String objectType1, String objectType2 = null)
        {
            Dictionary<string, object> properties;

            do
            {
                properties = this.GetManagedObjectReferencePropertyCollection(moRef, "parent").GetFirstItem();

                moRef = (ManagedObjectReference)properties["parent"];

                if (moRef.type == objectType1 || (!string.IsNullOrEmpty(objectType2) && moRef.type == objectType2))
                    return moRef;

            } while (properties.ContainsKey("parent"));

            // Reached when the loop ends without finding an ancestor of either type.
            throw new ArgumentException();
        }

        protected ManagedObjectReference FindMoRefByName(ManagedObjectReference startingMoRef, string name)
        {
            // Searches directly under startingMoRef.
            return RetryRequestWrapper.Execute(() => VimService.FindChild(ServiceContent.searchIndex, startingMoRef, name));
        }

        protected ManagedObjectReference FindMoRefByInventoryPath(String inventoryPath)
        {
            // Drops everything up to and including the first '/'. For example, "dc1/vm/web01"
            // becomes "vm/web01". A path without '/' gives IndexOf -1, so Substring(0) keeps the
            // whole string.
            string inventoryPathStripped = inventoryPath.Substring(inventoryPath.IndexOf("/")+1);
            return RetryRequestWrapper.Execute(() => VimService.FindByInventoryPath(ServiceContent.searchIndex, inventoryPathStripped));
        }

        protected ManagedObjectReference FindHostMoRefByUuid(String hostUuid)
        {
            // Passes a null datacenter, so the whole inventory is searched, and false for
            // vmSearch, so the UUID is matched against hosts.
            return RetryRequestWrapper.Execute(() => VimService.FindByUuid(ServiceContent.searchIndex, null, hostUuid, false, false, false));
        }
      
        protected ManagedObjectReference FindVirtualMachineMoRefByUuid(VSphereVirtualMachine machine)
        {
            // The first lookup sets vmSearch and the trailing flags to true. The second lookup,
            // which runs only when the first returns null, passes false for the trailing flags.
            // Either UUID form stored in machine.Identity can then be resolved.
            var mor = RetryRequestWrapper.Execute(
                () => VimService.FindByUuid(ServiceContent.searchIndex, null, machine.Identity, true, true, true));

            if (mor == null)
            {
                mor = RetryRequestWrapper.Execute(
                    () => VimService.FindByUuid(ServiceContent.searchIndex, null, machine.Identity, true, false, false));
            }

            return mor;
        }

        /// <summary>
        /// Depth-first search of childEntity. An object whose type is in types is added and its
        /// children are not explored. Any other object is expanded and each child is recursed into.
        /// Results are appended to the caller's list in traversal order.
        /// </summary>
        protected void GetDescendantItemsOfTypes(ManagedObjectReference parentMor, String[] types, ref List<ManagedObjectReference> items)
        {
            if (types.Contains(parentMor.type))
            {
                items.Add(parentMor);
                return;
            }

            foreach (var props in GetManagedObjectReferencePropertyCollection(parentMor, "childEntity"))
            {
                foreach (ManagedObjectReference obj in (ManagedObjectReference[])props["childEntity"])
                {
                    GetDescendantItemsOfTypes(obj, types, ref items);
                }
            }
        }

        #region GenericRequest<TRequestData> members

        /// <summary>
        /// All request work runs through the subclass's ExecuteImpl.
        /// </summary>
        public override void Execute()
        {
            ExecuteImpl();
        }

        protected abstract void ExecuteImpl();
        /// <summary>
        /// Caches network names by network moRef Value for the life of this request. Both the
        /// distributed port branch and the opaque network branch fill it.
        /// </summary>
        private Dictionary<string, string> networkNames = new Dictionary<string, string>();
        /// <summary>
        /// Caches opaque network summaries by moRef Value. Null results are stored too, so a
        /// network without an opaque summary is queried only once.
        /// </summary>
        private Dictionary<string, OpaqueNetworkSummary> networkSummaries = new Dictionary<string, OpaqueNetworkSummary>();


        #endregion

        #region IDisposable Members

        /// <summary>
        /// Holds nothing to release. It is virtual so subclasses can add cleanup.
        /// </summary>
        public virtual void Dispose()
        {
        }

        #endregion


        /// <summary>
        /// Filters by runtime type, so subclasses of TDevice are included. The input order is kept.
        /// </summary>
        protected List<TDevice> CollectDevices<TDevice>(VirtualDevice[] virtualDevices) where TDevice : VirtualDevice
        {
            var tDevices = new List<TDevice>();

            foreach (VirtualDevice virtualDevice in virtualDevices)
            {
                if (virtualDevice is TDevice)
                {
                    tDevices.Add((TDevice)virtualDevice);
                }
            }
            return tDevices;
        }

        protected ManagedObjectReference[] GetNetworksMoRefs(Dictionary<string, object> properties)
        {
            // Requires that the VM's "network" property was part of the fetched properties.
            return (ManagedObjectReference[])properties["network"];
        }
        
        #region Device, NIC & Network CreateMethods

        private MacAddress CreateMacAddress(VirtualEthernetCard virtualEthernetCard)
        {
            // Only an addressType of "manual" counts as Static. Any other value keeps
            // MacAddressType.Evteto.
            MacAddressType macAddressType = MacAddressType.Evteto;
            if (virtualEthernetCard.addressType == "manual")
            {
                macAddressType = MacAddressType.Static;
            }
            MacAddress macAddress = new MacAddress(virtualEthernetCard.macAddress, macAddressType);
            return macAddress;
        }

        private string CreatePortKey(VirtualEthernetCard virtualEthernetCard)
        {
            // Only distributed port backings have a port key. Every other backing yields null.
            if (virtualEthernetCard.backing is VirtualEthernetCardDistributedVirtualPortBackingInfo)
            {
                VirtualEthernetCardDistributedVirtualPortBackingInfo virtualDvPortBacking
                    = (VirtualEthernetCardDistributedVirtualPortBackingInfo)virtualEthernetCard.backing;
                DistributedVirtualSwitchPortConnection portConnection = new DistributedVirtualSwitchPortConnection();
                return portConnection.portKey = virtualDvPortBacking.port.portKey;
            }
            return null;
        }

        /// <summary>
        /// Ethernet cards are matched to the machine's NICs by position. Example: a machine with
        /// one NIC and hardware with two cards has NIC 0 updated from card 0, and a new NIC
        /// appended for card 1. NICs beyond the card count are left as they are.
        /// </summary>
        protected void SetVirtualNetworkInterfaceCards(VSphereVirtualMachine machine, 
            VirtualHardware hardware,
            ManagedObjectReference[] networksMoRefs)
        {
            int nicCount = 0;

            foreach (VirtualEthernetCard virtualEthernetCard in CollectDevices<VirtualEthernetCard>(hardware.device))
            {
                VSphereNetworkInterfaceCard nic;

                if ((machine.NetworkInterfaceCards.Count == 0) || (machine.NetworkInterfaceCards.Count <= nicCount))
                {
                    //Machine has no nics so add a new one.
                    nic = new VSphereNetworkInterfaceCard(null, null,  NetworkInterfaceCardType.Standard, CreateMacAddress(virtualEthernetCard), CreatePortKey(virtualEthernetCard));
                    machine.NetworkInterfaceCards.Add(nic);
                }
                else
                {
                    //THIS HAS REPERCUSSIONS MAKES NIC OUTPUTS NOT IDEMPOTENT
                    //Machine has lost or changed nics.
                    nic = machine.NetworkInterfaceCards[nicCount];
                    nic.MacAddress = CreateMacAddress(virtualEthernetCard);
                    nic.PortID = CreatePortKey(virtualEthernetCard);
                }

                nicCount++;
                // Network details are set after the NIC is created or updated, so both paths get
                // them.
                SetNetworkInterfaceCardProperties(nic, virtualEthernetCard, networksMoRefs);
            }
        }

        /// <summary>
        /// Handles three backing kinds: distributed port, standard network and opaque network. A
        /// NIC with any other backing keeps its previous ParentIdentity and NetworkName.
        /// </summary>
        private void SetNetworkInterfaceCardProperties(VSphereNetworkInterfaceCard nic, VirtualEthernetCard device, ManagedObjectReference[] networkMoRefs)
        {
            if (device.backing is VirtualEthernetCardDistributedVirtualPortBackingInfo)
            {
                VirtualEthernetCardDistributedVirtualPortBackingInfo virtualDvPortBacking
                    = device.backing as VirtualEthernetCardDistributedVirtualPortBackingInfo;

                var netMoRef = determineNetworkMorefForVirtualEthernetCardDistributedVirtualPortBackingInfo(virtualDvPortBacking, networkMoRefs);
                if (netMoRef != null)
                {
                    nic.ParentIdentity = netMoRef.Value;
                    string name;
                    // The server is queried for a network's name only on the first NIC that uses
                    // it; later NICs read it from the cache.
                    if (!networkNames.TryGetValue(netMoRef.Value, out name))
                    {
                        name = this.GetManagedObjectReferencePropertyOrDefault<string>(netMoRef, ManagedObjectProperty.Network.Name.Path);
                        networkNames.Add(netMoRef.Value, name);
                    }
                    nic.NetworkName = name;
                }
                else
                {
                    Logs.WriteDebugFormatted("Did not find matching network moref for VM nic with backing portgroupKey [{0}].", virtualDvPortBacking.port.portgroupKey);
                }
            }
            else if (device.backing is VirtualEthernetCardNetworkBackingInfo)
            {
                var networkDeviceBackingInfo = device.backing as VirtualEthernetCardNetworkBackingInfo;

                // A standard backing already carries the network reference and the device name, so
                // no server query is needed.
                nic.ParentIdentity = networkDeviceBackingInfo.network.Value;
                nic.NetworkName = networkDeviceBackingInfo.deviceName;
            }
            else if (device.backing is VirtualEthernetCardOpaqueNetworkBackingInfo)
            {
                var virtualOpaqueNetworkBackingInfo = device.backing as VirtualEthernetCardOpaqueNetworkBackingInfo;
                // Scans the VM's networks for one whose opaque network id equals the card's. The
                // loop stops at the first match and leaves the NIC unchanged if none matches.
                foreach (var networkMoRef in networkMoRefs)
                {
                    OpaqueNetworkSummary networkSummary = null;
                    if (!networkSummaries.TryGetValue(networkMoRef.Value, out networkSummary))
                    {
                        // The summary is read as object and then cast, so networks whose summary
                        // has another type become null here.
                        networkSummary = this.GetManagedObjectReferencePropertyOrDefault<object>(networkMoRef, ManagedObjectProperty.Network.Summary.Path) as EvteTo.vSphere.OpaqueNetworkSummary;
                        networkSummaries.Add(networkMoRef.Value, networkSummary);
                    }
                    // Networks whose summary is missing or not an opaque network summary are
                    // skipped.
                    if (networkSummary == null)
                        continue;
                    var name = networkSummary.name;
                    // Names of every scanned opaque network are cached as a side effect, even when
                    // they don't match this card.
                    if (!networkNames.ContainsKey(networkMoRef.Value))
                        networkNames.Add(networkMoRef.Value, name);
                    if (virtualOpaqueNetworkBackingInfo.opaqueNetworkId == networkSummary.opaqueNetworkId)
                    {
                        nic.NetworkName = name;
                        nic.ParentIdentity = networkMoRef.Value;
                        break;
                    }
                }
            }
        }

        /*
         * For distributed networking the VM NIC portgroupKey stored in {VirtualEthernetCardDistributedVirtualPortBackingInfo object}.port.portgroupKey
         * matches the DVPortgroup value of the Network.Config.DistributedVirtualPortgroupKey property.
         */
        private ManagedObjectReference determineNetworkMorefForVirtualEthernetCardDistributedVirtualPortBackingInfo(VirtualEthernetCardDistributedVirtualPortBackingInfo backingInfo, ManagedObjectReference[] networkMoRefs)
        {
            // The fast path compares each network's moRef Value directly with the port group key.
            // If nothing matches, each network's DistributedVirtualPortgroupKey property is
            // queried in turn, and null is returned when none matches.
            var vmNetworkMoRef = networkMoRefs.Where(netMoRef => netMoRef.Value == backingInfo.port.portgroupKey).FirstOrDefault();

            if (vmNetworkMoRef == null)
            {
                Logs.WriteDebugFormatted("Did not find matching network moref for VM nic with backing portgroupKey [{0}]. Will scan VM's networks' morefs for matching portgroupKey.", backingInfo.port.portgroupKey);

                foreach (var networkMoRef in networkMoRefs)
                {
                    var networkObjectConfigDistributedVirtualPortgroupKey = this.GetManagedObjectReferencePropertyOrDefault<string>(networkMoRef, ManagedObjectProperty.Network.DistributedVirtualPortgroupKey.Path);

                    if (networkObjectConfigDistributedVirtualPortgroupKey == backingInfo.port.portgroupKey)
                    {
                        vmNetworkMoRef = networkMoRef;
                        break;
                    }
                }

            }

            return vmNetworkMoRef;
        }
        #endregion
    }
}
