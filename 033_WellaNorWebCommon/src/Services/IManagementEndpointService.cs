/*
 * Manages management endpoint views: a listing that takes a virtual datacenter skill flag, a new
 * view built from an interface type string, and loading, creating, updating and deleting by id,
 * with a flag to delete credentials too. It can also force data collection for an endpoint, list
 * available virtual datacenter skills and list an endpoint's physical machines as VirtualMachine
 * items.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using WellaNor.Repository.RepositoryModel;
using WellaNor.Web.Common.Models;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Services
{
    public interface IManagementEndpointService
    {
        IServerBackedCollection<ManagementEndpointView> GetAllManagementEndpoints(bool isVirtualDatacenterSkillEnabled);
        ManagementEndpointView GetNewManagementEndpoint(string interfaceType);
        ManagementEndpointView GetExistingManagementEndpoint(Guid endpointId);
        void CreateManagementEndpoint(ManagementEndpointView endpointView);
        void UpdateManagementEndpoint(ManagementEndpointView endpointView);
        void DeleteManagementEndpoint(Guid endpointId, bool deleteCredentials);
        void ForceManagementEndpointDataCollection(ManagementEndpointView endpointView);

        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This method perfrom a Great deal of work, so a function is more appropriate")]
        IEnumerable<Skill> GetAvailableVirtualDatacenterSkills();
        IServerBackedCollection<VirtualMachine> GetPhysicalMachinesForEndpoint(ManagementEndpointView endpointView);
    }
}
