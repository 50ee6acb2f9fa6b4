using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Repository.RepositoryModel;
using WellaNor.Web.Common.Models;
using WellaNor.Web.Common.Repositories;
using WellaNor.Web.Common.Resources;
using WellaNor.Web.Common.Utilities;

namespace WellaNor.Web.Common.Services
{
    /// <summary>
    /// Provides methods for using and managing endpoints.
    /// </summary>
    public class ManagementEndpointService : IManagementEndpointService
    {
        /// <summary>
        /// Initializes a new instance of the ManagementEndpointService class.
        /// </summary>
        /// <param name="sessionFactory">Business session factory.</param>
        /// <param name="credentialService">The connection service.</param>
        public ManagementEndpointService(IBusinessSessionFactory sessionFactory, IConnectionCredentialService credentialService)
        {
            SessionFactory = sessionFactory;
            CredentialService = credentialService;
        }

        /// <summary>
        /// Gets or sets the session factory.
        /// </summary>
        protected IBusinessSessionFactory SessionFactory { get; set; }
        
        /// <summary>
        /// Gets or sets the connection service.
        /// </summary>
        protected IConnectionCredentialService CredentialService { get; set; }

        /// <summary>
        /// Gets a collection with all management endpoints in the system.
        /// </summary>
        /// <param name="isVirtualDatacenterSkillEnabled">Indicates whether the virtual datacenter skill should be loaded.</param>
        /// <returns>A collection with all management endpoints in the system.</returns>
        public IServerBackedCollection<ManagementEndpointView> GetAllManagementEndpoints(bool isVirtualDatacenterSkillEnabled)
        {
            var session = SessionFactory.CreateSession();

            // Skills are loaded once into memory, so the projection below matches them without a
            // query per endpoint. A null list leaves VirtualDatacenterSkill null on every view.
            var skills = isVirtualDatacenterSkillEnabled ? session.GetRepository<Skill>().GetAll().ToList() : null;
           
            
            return session.GetRepository<ManagementEndpoint>().GetAll()
                    .Expand(me => me.InterfaceTypeInfo)
                    .Expand(me => me.PhysicalController)
                    .Expand(me => me.Credential)
                    .Expand(me => me.Storages)
                    .Expand(me => me.Hosts.First().ClusterHost)
                    .Project(me =>
                    {

                        // An endpoint whose skill id matches no loaded skill gets a null skill
                        // rather than an error.
                        var skill = skills != null ? skills.FirstOrDefault(s => s.Id == me.VirtualDataCentreSkillId) : null;
                        return new ManagementEndpointView { ManagementEndpoint = me, VirtualDatacenterSkill = skill };
                    });
        }

        /// <summary>
        /// Returns a new management endpoint view of the specified interface type.
        /// </summary>
        /// <param name="interfaceType">Specifies the interface type of the endpoint to return.</param>
        /// <returns>The new management endpoint view.</returns>
        public virtual ManagementEndpointView GetNewManagementEndpoint(string interfaceType)
        {
            var session = SessionFactory.CreateSession();
            var endpoint = new ManagementEndpoint
                {
                    ManagementEndpointID = Guid.NewGuid(), 
                    InterfaceType = interfaceType,                     
                    InterfaceTypeInfo = session.GetRepository<InterfaceType>().GetAll().Filter(it => it.InterfaceTypeId == interfaceType).FirstOrDefault(),
                };
                     

            var endpointView = new ManagementEndpointView { ManagementEndpoint = endpoint };
            // EndpointType is read from the view after the endpoint is assigned. Only UCS
            // endpoints get a physical controller, and the controller points back at its endpoint.
            if (endpointView.EndpointType == EndpointTypeT.Physical)
            {
                endpoint.PhysicalController = new PhysicalController { PhysicalControllerID = Guid.NewGuid(), ManagementEndpoint = endpoint };
            }
            return endpointView;
        }

        /// <summary>
        /// Returns a management endpoint view of an existing management endpoint.
        /// </summary>
        /// <param name="endpointId">Specifies the identifier of the endpoint to be returned.</param>
        /// <returns>The management endpoint view, or null if there is no such management endpoint.</returns>
        public virtual ManagementEndpointView GetExistingManagementEndpoint(Guid endpointId)
        {
            var session = SessionFactory.CreateSession();
            var endpoint = session.GetRepository<ManagementEndpoint>().GetById(endpointId);

            if (endpoint != null)
            {
                // The skill is looked up only when the endpoint has a skill id; otherwise it stays
                // null.
                var skill = endpoint.VirtualDataCentreSkillId != null ? session.GetRepository<Skill>().GetById(endpoint.VirtualDataCentreSkillId) : null;
                
                var endpointView = new ManagementEndpointView { ManagementEndpoint = endpoint, VirtualDatacenterSkill = skill };

                if (endpointView.EndpointType == EndpointTypeT.Cloud)
                {
                    // Load proxy stuff in to the view
                    endpointView.ProxyAddress = GetPropertyValue(endpointView, "__Proxy.Address");
                    endpointView.ProxyPort = GetPropertyValue(endpointView, "__Proxy.Port");
                    // The proxy counts as used only when both the address and the port are
                    // non-blank. An address without a port reads as no proxy.
                    endpointView.IsProxyServerUsed = !(string.IsNullOrWhiteSpace(endpointView.ProxyAddress) || string.IsNullOrWhiteSpace(endpointView.ProxyPort));

                    var proxyCredentialId = GetPropertyValue(endpointView, "__Proxy.CredentialId");
                    // The credential lookup happens only when a credential id was stored. The
                    // stored string must convert through ToGuid.
                    if (!string.IsNullOrEmpty(proxyCredentialId))
                    {
                        var proxyCredential = CredentialService.GetConnectionCredential(proxyCredentialId.ToGuid());
                        endpointView.ProxyCredential = proxyCredential;
                    }
                }

                return endpointView;
            }

            // An unknown identifier returns null rather than throwing.
            return null;
        }

        /// <summary>
        /// Gets a collection of avilable virtual datacenter skills.
        /// </summary>
        /// <returns>Collection of virtual datacenter skill.</returns>
        public virtual IEnumerable<Skill> GetAvailableVirtualDatacenterSkills()
        {
            var session = SessionFactory.CreateSession();
            return session.GetRepository<Skill>().GetAll().ToList();
        }
        
        /// <summary>
        /// Gets a collection with all physical machines associated with a management endpoint.
        /// </summary>
        /// <param name="endpointView">The endpoint.</param>
        /// <returns>A collection of physical machines</returns>
        public virtual IServerBackedCollection<VirtualMachine> GetPhysicalMachinesForEndpoint(ManagementEndpointView endpointView)
        {
            var session = SessionFactory.CreateSession();
            // This returns null, not an empty collection, when there is no view, endpoint or
            // physical controller. Callers must check for null.
            if (endpointView != null && endpointView.ManagementEndpoint != null && endpointView.ManagementEndpoint.PhysicalController != null)
            {
                return session.GetRepository<VirtualMachine>().GetAll()
                              .Expand(vm => vm.PhysicalMachine)
                              .Filter(vm => vm.PhysicalMachine.PhysicalController.PhysicalControllerID == endpointView.ManagementEndpoint.PhysicalController.PhysicalControllerID);
            }

            return null;
        }

        /// <summary>
        /// Creates a management endpoint.
        /// </summary>
        /// <param name="endpointView">The management endpoint.</param>
        public virtual void CreateManagementEndpoint(ManagementEndpointView endpointView)
        {
            ValidateAndPrepareEndpoint(endpointView);

            var session = SessionFactory.CreateSession();
            var endpoints = session.GetRepository<ManagementEndpoint>();
            endpoints.Add(endpointView.ManagementEndpoint);

            session.Save();
        }

        /// <summary>
        /// Updates the management endpoint.
        /// </summary>
        /// <param name="endpointView">The management endpoint that should be updated.</param>
        public virtual void UpdateManagementEndpoint(ManagementEndpointView endpointView)
        {
            ValidateAndPrepareEndpoint(endpointView);

            var session = SessionFactory.CreateSession();
            var endpoints = session.GetRepository<ManagementEndpoint>();
            endpoints.Update(endpointView.ManagementEndpoint);

            session.Save();
        }

        /// <summary>
        /// Deletes the management endpoint by identifier.
        /// </summary>
        /// <param name="endpointId">The identifier of the endpoint that should be deleted.</param>
        /// <param name="deleteCredentials">if set to <c>true</c> [delete credentials].</param>
        /// <exception cref="ServiceValidationException">Thrown if the management endpoint cannot be found or there are active machines in the system.</exception>
        public virtual void DeleteManagementEndpoint(Guid endpointId, bool deleteCredentials)
        {
            // This returns null for an unknown identifier, and ValidateDeleteEndpoint then throws
            // CannotFindEndpoint. Loading through this method also fills the proxy fields of a
            // vCloud view.
            var endpoint = GetExistingManagementEndpoint(endpointId);
            // Every check runs before anything is deleted. A remaining managed machine, host,
            // storage or reservation throws here, so nothing is removed or saved.
            ValidateDeleteEndpoint(endpoint);

            // This session is separate from the one that loaded the endpoint. The deletes are
            // queued on it and committed together by the single Save below.
            var session = SessionFactory.CreateSession();

            // Do this before deleting the endpoint because cascade might not work as expected
            DeleteEndpointHosts(session, endpoint);

            // The overload that takes deleteCredentials exists only on
            // IManagementEndpointRepository. When the repository does not implement it, the
            // endpoint row is not deleted, but the host deletions queued above are still saved.
            var repository = session.GetRepository<ManagementEndpoint>() as IManagementEndpointRepository;
            if (repository != null)
            {
                repository.Delete(endpoint.ManagementEndpoint, deleteCredentials);
            }

            session.Save();
        }

        /// <summary>
        /// Forces the re-gathering of data for an endpoint, clearing its DataCollectionStatus
        /// </summary>
        /// <param name="endpointView">The endpoint being updated</param>
        /// <exception cref="ServiceValidationException">Thrown if the management endpoint cannot be found or there are active machines in the system.</exception>
        public virtual void ForceManagementEndpointDataCollection(ManagementEndpointView endpointView)
        {
            ValidateEndpointExistence(endpointView);

            var endpoint = endpointView.ManagementEndpoint;

            // Clearing DataCollectionStatus to null is what marks the endpoint for collection
            // again. The rest of the endpoint is saved as the caller passed it.
            endpoint.DataCollectionStatus = null;

            var session = SessionFactory.CreateSession();
            var endpoints = session.GetRepository<ManagementEndpoint>();
            endpoints.Update(endpoint);

            session.Save();
        }

        #region Protected and private methods

        /// <summary>
        /// Gets a property value
        /// </summary>
        /// <param name="endpoint">The endpoint.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>Property value</returns>
        protected static string GetPropertyValue(ManagementEndpointView endpoint, string propertyName)
        {
            if (endpoint != null && endpoint.ManagementEndpoint != null)
            {
                var properties = endpoint.ManagementEndpoint.ManagementEndpointProperties;
                if (properties != null)
                {
                    // Property names match without regard to case, and only the first match is
                    // used. For example, "__proxy.port" finds "__Proxy.Port".
                    var proxyAddressProperty = properties.FirstOrDefault(p => string.Equals(p.Name, propertyName, StringComparison.OrdinalIgnoreCase));
                    if (proxyAddressProperty != null)
                    {
                        return proxyAddressProperty.Value;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Sets the property value.
        /// </summary>
        /// <param name="endpoint">The endpoint.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="propertyValue">The property value.</param>
        protected static void SetPropertyValue(ManagementEndpointView endpoint, string propertyName, string propertyValue)
        {
            if (endpoint != null && endpoint.ManagementEndpoint != null)
            {
                var properties = endpoint.ManagementEndpoint.ManagementEndpointProperties;
                // The property collection is created on demand, so the first set on an endpoint
                // without properties still succeeds.
                if (properties == null)
                {
                    properties = new System.Collections.ObjectModel.Collection<ManagementEndpointProperty>();
                    endpoint.ManagementEndpoint.ManagementEndpointProperties = properties;
                }

                var property = properties.FirstOrDefault(p => string.Equals(p.Name, propertyName, StringComparison.OrdinalIgnoreCase));
                // A missing property is added and an existing one is overwritten, so repeated sets
                // never add a second property with the same name.
                if (property == null)
                {
                    property = new ManagementEndpointProperty { Name = propertyName };
                    properties.Add(property);
                }

                // A null value is stored as given; the property is kept, not removed.
                property.Value = propertyValue;
            }
        }

        /// <summary>
        /// Removes a property
        /// </summary>
        /// <param name="endpoint">The endpoint.</param>
        /// <param name="propertyName">Name of the property.</param>
        protected static void RemoveProperty(ManagementEndpointView endpoint, string propertyName)
        {
            if (endpoint != null && endpoint.ManagementEndpoint != null)
            {
                var properties = endpoint.ManagementEndpoint.ManagementEndpointProperties;
                if (properties != null)
                {
                    // Only the first property with a matching name is removed.
                    var proxyAddressProperty = properties.FirstOrDefault(p => string.Equals(p.Name, propertyName, StringComparison.OrdinalIgnoreCase));
                    if (proxyAddressProperty != null)
                    {
                        properties.Remove(proxyAddressProperty);
                    }
                }
            }
        }

        /// <summary>
        /// Prepares an endpoint for saving
        /// </summary>
        /// <param name="endpoint">The endpoint view.</param>
        private static void PrepareEndpoint(ManagementEndpointView endpoint)
        {
            if (endpoint.EndpointType == EndpointTypeT.Cloud)
            {
                // Set the proxy values into the properties
                if (endpoint.IsProxyServerUsed)
                {
                    SetPropertyValue(endpoint, "__Proxy.Address", endpoint.ProxyAddress);
                    SetPropertyValue(endpoint, "__Proxy.Port", endpoint.ProxyPort);

                    // Without a proxy credential, any CredentialId property already stored is left
                    // in place.
                    if (endpoint.ProxyCredential != null)
                    {
                        SetPropertyValue(endpoint, "__Proxy.CredentialId", endpoint.ProxyCredential.CredentialID.ToString());
                    }
                }
                else
                {
                    // Turning the proxy off removes all three proxy properties, so reloading the
                    // endpoint reports no proxy.
                    RemoveProperty(endpoint, "__Proxy.Address");
                    RemoveProperty(endpoint, "__Proxy.Port");
                    RemoveProperty(endpoint, "__Proxy.CredentialId");
                }
                //Wipe out any value for URI because the Credential and Proxy configuration are stored as properties of URI instead of correctly as properties on the endpoint
                endpoint.ManagementEndpoint.ManagementUri = String.Empty;
            }

            // Make sure each property has an identifier
            if (endpoint.ManagementEndpoint.ManagementEndpointProperties != null)
            {
                foreach (var property in endpoint.ManagementEndpoint.ManagementEndpointProperties)
                {
                    // Properties added by SetPropertyValue start with Guid.Empty, so each one
                    // receives a new identifier here before saving. Existing identifiers are kept.
                    if (property.ManagementEndpointPropertyID == Guid.Empty)
                    {
                        property.ManagementEndpointPropertyID = Guid.NewGuid();
                    }
                }
            }
        }

        /// <summary>
        /// Validates delete endpoints and throws if they have managed virtual machines or hosts.
        /// </summary>
        /// <param name="session">The business session.</param>
        /// <param name="endpoint">The endpoint view</param>
        private static void ValidateDeleteEndpointMachines(IBusinessSession session, ManagementEndpointView endpoint)
        {
            var controller = endpoint.ManagementEndpoint.PhysicalController;
            if (controller != null)
            {
                // Count managed machines
                var managedMachines = session.GetRepository<VirtualMachine>().GetAll().Filter(vm => vm.PhysicalMachine.PhysicalController.PhysicalControllerID == controller.PhysicalControllerID && vm.IsManaged);
                // TotalCount is read only after RefreshCount, which fetches the count from the
                // server without loading the machines.
                managedMachines.RefreshCount();

                var numberOfItems = managedMachines.TotalCount;
                // Only managed machines block deletion; unmanaged machines on the same controller
                // do not.
                if (numberOfItems > 0)
                {
                    throw new ServiceValidationException
                    {
                        ValidationErrors = new[] { string.Format(CultureInfo.CurrentCulture, ValidationMessages.ErrorDeletingEndpoint, endpoint.ManagementEndpoint.ManagementEndpointName, numberOfItems) }
                    };
                }
            }
        }

        /// <summary>
        /// Validates delete endpoints and throws if they have managed virtual machines or hosts.
        /// </summary>
        /// <param name="session">The business session.</param>
        /// <param name="endpoint">The endpoint view</param>
        private static void ValidateDeleteEndpointHosts(IBusinessSession session, ManagementEndpointView endpoint)
        {
            if (endpoint.EndpointType == EndpointTypeT.Cloud)
            {
                // Count active reservations
                var hostReservations = session.GetRepository<BaseReservation>().GetAll().Filter<HostReservation>(hr => hr.Host.ManagementEndpoint.ManagementEndpointID == endpoint.ManagementEndpoint.ManagementEndpointID);
                // For vCloud endpoints, any host reservation blocks deletion, whatever its state.
                hostReservations.RefreshCount();

                var numberOfItems = hostReservations.TotalCount;
                if (numberOfItems > 0)
                {
                    throw new ServiceValidationException
                    {
                        ValidationErrors = new[] { string.Format(CultureInfo.CurrentCulture, ValidationMessages.CannotDeleteEndpointReservations, numberOfItems) }
                    };
                }
            }
            else
            {
                // Storages and Hosts are read as loaded collections on the view. Hosts without a
                // ClusterHost count as foreign hosts.
                var storageCount = endpoint.ManagementEndpoint.Storages.Count;
                var foreignHostCount = endpoint.ManagementEndpoint.Hosts.Count(h => h.ClusterHost == null);
                // Either one storage or one foreign host is enough to refuse deletion; the message
                // reports both counts.
                if (storageCount > 0 || foreignHostCount > 0)
                {
                    throw new ServiceValidationException
                    {
                        ValidationErrors = new[] { string.Format(CultureInfo.CurrentCulture, ValidationMessages.CannotDeleteEndpoint, foreignHostCount, storageCount) }
                    };
                }
            }
        }

        /// <summary>
        /// Validates that the endpoint exists for delete
        /// </summary>
        /// <param name="endpoint">The endpoint view.</param>
        private static void ValidateEndpointExistence(ManagementEndpointView endpoint)
        {
            // A null view and a view without an endpoint are both reported as a missing endpoint.
            if (endpoint == null || endpoint.ManagementEndpoint == null)
            {
                throw new ServiceValidationException
                {
                    ValidationErrors = new[] { ValidationMessages.CannotFindEndpoint }
                };
            }
        }

        /// <summary>
        /// Deletes the endpoint hosts.
        /// </summary>
        /// <param name="session">The business session.</param>
        /// <param name="endpoint">The endpoint.</param>
        private static void DeleteEndpointHosts(IBusinessSession session, ManagementEndpointView endpoint)
        {
            if (endpoint.EndpointType == EndpointTypeT.Cloud)
            {
                var hosts = endpoint.ManagementEndpoint.Hosts;
                var hostRepository = session.GetRepository<Host>();

                // Only vCloud hosts are deleted explicitly. Their reservations were already
                // confirmed to be zero during validation.
                foreach (var host in hosts)
                {
                    hostRepository.Delete(host);
                }
            }
        }

        /// <summary>
        /// Validates the delete endpoint.
        /// </summary>
        /// <param name="endpoint">The endpoint view.</param>
        /// <exception cref="ServiceValidationException">May be thrown</exception>
        private void ValidateDeleteEndpoint(ManagementEndpointView endpoint)
        {
            ValidateEndpointExistence(endpoint);

            var session = SessionFactory.CreateSession();

            // The managed-machine check runs first. When both checks would fail, only its message
            // is reported.
            ValidateDeleteEndpointMachines(session, endpoint);
            ValidateDeleteEndpointHosts(session, endpoint);
        }

        /// <summary>
        /// Validates an endpoint before it is saved
        /// </summary>
        /// <param name="endpoint">The endpoint to validate.</param>
        /// <exception cref="ServiceValidationException">May be thrown</exception>
        private void ValidateEndpoint(ManagementEndpointView endpoint)
        {
            ValidateEndpointExistence(endpoint);

            var session = SessionFactory.CreateSession();

            var endpointId = endpoint.ManagementEndpoint.ManagementEndpointID;
            // A null address is compared as an empty string, so two endpoints without an address
            // collide in the address check.
            var address = endpoint.ManagementEndpoint.ManagementUri ?? string.Empty;
            
            // Check if endpoint name already exists
            var existingEndpoint = session.GetRepository<ManagementEndpoint>().GetAll()
                .Filter(e => e.ManagementEndpointName == endpoint.ManagementEndpoint.ManagementEndpointName && e.ManagementEndpointID != endpoint.ManagementEndpoint.ManagementEndpointID);

            existingEndpoint.RefreshCount();
            // The name check comes first. A duplicate name stops validation before the address or
            // access key is checked.
            if (existingEndpoint.TotalCount > 0)
            {
                throw new ServiceValidationException
                {
                    ValidationErrors = new[] { ValidationMessages.NameAlreadyInUse }
                };
            }
            else
            {
                if (endpoint.EndpointType == EndpointTypeT.Cloud)
                {
                    // An endpoint without a credential is compared using an empty user name.
                    var credentialUserName = endpoint.ManagementEndpoint.Credential != null ? endpoint.ManagementEndpoint.Credential.UserName : String.Empty;

                    // Check if there is another endpoint with the same access key
                    var existingEndpoints = session.GetRepository<ManagementEndpoint>().GetAll()
                                    .Filter(e => string.Compare(e.ManagementUri, string.Empty, true) == 0 && string.Compare(e.Credential.UserName, credentialUserName ?? string.Empty, true) == 0 && e.ManagementEndpointID != endpointId);

                    existingEndpoints.RefreshCount();
                    if (existingEndpoints.TotalCount > 0)
                    {
                        throw new ServiceValidationException
                        {
                            ValidationErrors = new[] { ValidationMessages.AccessKeyAlreadyInUse }
                        };
                    }
                }
                else
                {
                    // Check if endpoint address already exists
                    var existingEndpoints = session.GetRepository<ManagementEndpoint>().GetAll()
                        .Filter(e => string.Compare(e.ManagementUri, address, true) == 0 && e.ManagementEndpointID != endpoint.ManagementEndpoint.ManagementEndpointID);

                    existingEndpoints.RefreshCount();
                    if (existingEndpoints.TotalCount > 0)
                    {
                        throw new ServiceValidationException
                        {
                            ValidationErrors = new[] { ValidationMessages.AddressAlreadyInUse }
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Validates that an endpoint and prepares it for being saved
        /// </summary>
        /// <param name="endpoint">The endpoint to validate.</param>
        /// <exception cref="ServiceValidationException">May be thrown</exception>
        private void ValidateAndPrepareEndpoint(ManagementEndpointView endpoint)
        {
            // Validation runs before preparation so that a rejected endpoint is left unmodified.
            // The vCloud access key check therefore compares against the empty address that
            // PrepareEndpoint stores in ManagementUri for vCloud endpoints.
            ValidateEndpoint(endpoint);

            PrepareEndpoint(endpoint);
        }

        #endregion Protected and private methods
    }
}
