using System.Collections.Generic;
using WellaNor.Repository.Tracking;
using EvteTo.vSphere;
using Evteto.VSphereInterface;

namespace WellaNor.Vrm.Agent.vSphere
{
    /// <summary>
    /// Base for requests that read from the part of an endpoint (a host or cluster) that the
    /// request data names by inventory path.
    /// </summary>
    internal abstract class VSphereQueryRequest<TRequestData> : VSphereRequest<TRequestData>
        where TRequestData : HypervisorQueryRequestData
    {
        protected VSphereQueryRequest(TRequestData requestData, VSphereHypervisorData hypervisorData, VSphereServer vsphereServer)
            : base(requestData, hypervisorData, vsphereServer)
        {
        }

        /// <summary>
        /// When the inventory path found nothing (a renamed or moved host), the host is looked up by
        /// the UUIDs among the endpoint's addresses; moRef stays null when none matches.
        /// </summary>
        protected void FindHostByUuid(ref ManagedObjectReference moRef)
        {
            if (moRef != null)
            {
                return;
            }

            foreach (var endpoint in RequestData.ManagementEndpoint.Endpoints)
            {
                moRef = FindHostMoRefByUuid(endpoint);
                if (moRef != null)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// The object's reference value becomes its external reference id; without a given
        /// reference the one the properties were read from is used.
        /// </summary>
        protected void SetExternalReferenceId(BaseManagementAgentObject managementObject, Dictionary<string, object> properties, ManagedObjectReference moRef)
        {
            object readFrom;
            var reference = moRef ?? (properties.TryGetValue("__object__", out readFrom) ? (ManagedObjectReference)readFrom : null);
            if (reference == null || string.IsNullOrEmpty(reference.Value))
            {
                Logs.WriteWarning(Resource.NullOrEmptyExternalReferenceId);
                return;
            }

            managementObject.ExternalReferenceId = reference.Value;
        }
    }
}
