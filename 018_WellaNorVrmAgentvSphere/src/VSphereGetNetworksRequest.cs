/*
 * Lists the networks of every datacenter on the vSphere server. ExecuteImpl traverses from the
 * root folder to each datacenter and, inside that callback, calls CollectNetworksFromDatacenter.
 * That method fetches the datacenter's network names and appends one Network per result to
 * Networks. The nested fetch is awaited inside the outer callback, so each datacenter's networks
 * are added before that callback returns.
 */
using EvteTo.vSphere;
using WellaNor.Vrm.Agent.Common;
using System.Linq;
using ManagedObjectProperty = Evteto.VSphereInterface.ManagedObjectProperty;

namespace WellaNor.Vrm.Agent.vSphere
{
    /// <summary>
    /// Returns all the networks on the vSphere server. 
    /// </summary>
    internal class VSphereGetNetworksRequest : VSphereQueryRequest<VSphereGetNetworksRequestData>
    {
        public ManagementObjectCollection<Network> Networks
        {
            get { return _networks; }
        }
        private readonly ManagementObjectCollection<Network> _networks = new ManagementObjectCollection<Network>();

        public VSphereGetNetworksRequest(VSphereGetNetworksRequestData requestData, VSphereHypervisorData hypervisorData, Evteto.VSphereInterface.VSphereServer vsphereServer)
            : base(requestData, hypervisorData, vsphereServer)
        {

        }

        /// <summary>
        /// Given a datacenter, find all it's networks and add them to the network collection. 
        /// </summary>
        private void CollectNetworksFromDatacenter(ManagedObjectReference datacenterRef)
        {
            VSphereServer.PropertyFetcher.GetPropertiesAsync(VSphereServer.PropertyFetcher.TraverseDatacenterToNetworks(datacenterRef, true),
                Evteto.VSphereInterface.PropertyFetcher.Properties(
                    ManagedObjectProperty.Network.Name),
                    (objectContent =>
                    {
                        var properties = objectContent.propSet.ToDictionary(prop => prop.name, prop => prop.val);
                        var moRef = objectContent.obj;
                        var name = (string)properties[ManagedObjectProperty.Network.Name.Path];
                        // The identity is the network's managed object reference value and the
                        // parent is the datacenter's reference value, not an inventory path.
                        var network = new Network(name, null)
                        {
                            Identity = moRef.Value,
                            ParentIdentity = datacenterRef.Value
                        };

                        Networks.Add(network);
                    })).Wait();
        }
        protected override void ExecuteImpl()
        {
            // Only the datacenter's object reference is used here; the fetched Name property is
            // not read.
            VSphereServer.PropertyFetcher.GetPropertiesAsync(Evteto.VSphereInterface.PropertyFetcher.TraverseRootToDatacenters(ServiceContent.rootFolder,true),
                Evteto.VSphereInterface.PropertyFetcher.Properties(
                    ManagedObjectProperty.Datacenter.Name),
                    (objectContent =>
                     {
                         CollectNetworksFromDatacenter(objectContent.obj);
                     })).Wait();
        }
    }
}
