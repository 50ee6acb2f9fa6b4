namespace WellaNor.Web.Common.Repositories
{
    using System;
    using System.Linq;

    using WellaNor.ManagementModel;
    using WellaNor.Repository;
    using WellaNor.Web.Common.Models;

    /// <summary>
    /// A repository for retrieving Management Endpoint objects and any related objects (credentials, physical controllers, etc...). This repository
    /// also handles adding, updating, and removing Management Endpoint objects and related objects.
    /// </summary>
    /// <remarks>
    /// The reason that we need querying, addition, update, and removal in the same class is that there are relationships that cross repository
    /// boundaries, and the current infrastructure does not have a generic way of handling these boundary crossings.
    /// </remarks>
    public class ManagementEndpointRepository : BaseRepository<ManagementEndpoint, ManagementModelEntities>, IManagementEndpointRepository, IRepository<ManagementEndpoint>
    {
        public ManagementEndpointRepository(IBusinessSession session)
            : base(session)
        {
        }

        /// <summary>
        /// Retrieves a management endpoint with the specified Id.
        /// </summary>
        /// <param name="id">Id of the management endpoint to retrieve.</param>
        /// <returns>A management endpoint that has the specified Id.</returns>
        public override ManagementEndpoint GetById(object id)
        {
            var guidId = id as Guid?;
            if (guidId == null)
            {
                return null;
            }

            // Expanding Hosts.First().ClusterHost asks the service to expand ClusterHost under
            // every host, not just the first; the call only names the navigation path.
            return GetAll().Expand(me => me.InterfaceTypeInfo)
                           .Expand(me => me.Hosts.First().ClusterHost)
                           .Expand(me => me.PhysicalController)
                           .Expand(me => me.Credential)
                           .Expand(me => me.Storages)
                           .Expand(me => me.ManagementEndpointProperties)
                           .Filter(me => me.ManagementEndpointID == guidId.Value)
                           .FirstOrDefault();
        }

        /// <summary>
        /// Adds an endpoint to the context.
        /// </summary>
        /// <param name="item">Endpoint to add to the context.</param>
        public override void Add(ManagementEndpoint item)
        {
            // The endpoint must be in the context before UpdateEndpointLinks runs, because SetLink
            // and AddLink calls need a tracked source entity.
            Context.AddToManagementEndpoints(item);
            this.UpdateEndpointLinks(item, true);
        }

        /// <summary>
        /// Updates the endpoint in the context.
        /// </summary>
        /// <param name="item">Endpoint to update in the context.</param>
        public override void Update(ManagementEndpoint item)
        {
            // Attaching first lets a detached endpoint from a posted form be updated; UpdateObject
            // on an untracked entity would fail.
            this.Context.AttachIfNeeded("ManagementEndpoints", item);
            Context.UpdateObject(item);

            this.UpdateEndpointLinks(item, false);
        }

        /// <summary>
        /// Deletes the endpoint from the context.
        /// </summary>
        /// <param name="endpoint">Endpoint to delete from the context.</param>
        /// <param name="deleteCredentials">Indicates whether credentials should be deleted as well.</param>
        public void Delete(ManagementEndpoint endpoint, bool deleteCredentials)
        {
            // The endpoint has to be tracked before anything is deleted, because base.Delete marks
            // it for removal in this same context.
            this.Context.AttachIfNeeded("ManagementEndpoints", endpoint);

            // Management endpoint deletion also deletes the connection credentials and the physical controller.
            // Probably bad design, but that's what we have for the time being. Otherwise we can get foreign key violations.
            if (deleteCredentials)
            {
                var credential = endpoint.Credential;
                if (credential != null)
                {
                    this.Context.AttachIfNeeded("ConnectionCredentials", credential);
                    Context.DeleteObject(credential);
                }
            }

            var controller = endpoint.PhysicalController;
            if (controller != null)
            {
                this.Context.AttachIfNeeded("PhysicalControllers", controller);
                
                // Machines are found by controller id from the service, so the loop issues a
                // query; each one must be removed before the controller to avoid foreign key
                // violations.
                var physicalMachines = Context.PhysicalMachines.Expand("VirtualMachine").Where(pm => pm.PhysicalController.PhysicalControllerID == controller.PhysicalControllerID);
                
                foreach (var physicalMachine in physicalMachines)
                {
                    this.Context.AttachIfNeeded("PhysicalMachines", physicalMachine);
                    
                    // A virtual machine is deleted before its physical machine so the delete order
                    // follows the references.
                    var virtualMachine = physicalMachine.VirtualMachine;
                    if (virtualMachine != null)
                    {
                        this.Context.AttachIfNeeded("VirtualMachines", virtualMachine);
                        Context.DeleteObject(virtualMachine);
                    }
                    
                    Context.DeleteObject(physicalMachine);
                }

                // The controller is always deleted with the endpoint, whatever deleteCredentials
                // says; only the credential is optional.
                Context.DeleteObject(controller);
            }

            // Deleting the endpoint last keeps all dependent rows marked for removal ahead of it
            // in the pending changes.
            base.Delete(endpoint);
        }

        /// <summary>
        /// Updates endpoint links in the context.
        /// </summary>
        /// <param name="endpoint">Endpoint to update linked objects for.</param>
        /// <param name="isNew">Indicates whether the endpoint and its related objects are new (i.e., they were just added to the context) or not.</param>
        private void UpdateEndpointLinks(ManagementEndpoint endpoint, bool isNew)
        {
            // With isNew true the credential is handled as a new object; with false it is treated
            // as an existing one that is relinked.
            this.UpdateLink<ManagementEndpoint>(endpoint, e => e.Credential, endpoint.Credential, "ConnectionCredentials", isNew);

            var controller = endpoint.PhysicalController;
            if (controller != null)
            {
                if (isNew)
                {
                    // A new controller is added and then linked; an existing one is only attached
                    // and marked updated, and its link is left as is.
                    Context.AddToPhysicalControllers(controller);

                    this.UpdateLink<ManagementEndpoint>(endpoint, e => e.PhysicalController, controller, "PhysicalControllers", isNew);
                }
                else
                {
                    this.Context.AttachIfNeeded("PhysicalControllers", controller);
                    Context.UpdateObject(controller);
                }
            }

            // New properties get Id reset to 0 so the service assigns keys; p.Id identifies
            // existing rows when the list is compared.
            this.UpdateChildList(endpoint, e => e.ManagementEndpointProperties, endpoint.ManagementEndpointProperties, p => (object)p.Id, p => p.Id = 0, p => p.ManagementEndpoint, "ManagementEndpointProperties", isNew);
        }
    }
}
