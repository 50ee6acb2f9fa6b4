/*
 * Performs endpoint data access on a model where an endpoint refers to an InterfaceType and an
 * optional ConnectionCredential. The caller supplies the unit of work and commits; these methods
 * only stage changes on its repository and ManagementModelEntities context. Convert builds a
 * detached endpoint whose InterfaceTypeInfo and Credential are stubs that hold only their ids.
 * Create and Update attach those stubs and set the links, so existing rows are referenced rather
 * than inserted. ConvertProperties produces the property rows that Create adds and that Update
 * uses to replace the stored set.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Refactoring.Repositories;
using WellaNor.Web.Common.Refactoring.Models;
using WellaNor.Repository;

namespace WellaNor.Web.Common.Refactoring.Logic
{
    internal static class EndpointLogicHelpers
    {
        /// <summary>
        /// Returns a query that is not yet run and that expands each endpoint's interface type and
        /// credential.
        /// </summary>
        internal static RepositoryServiceQuery<ManagementEndpoint> GetAll(IUnitOfWork unitOfWork)
        {
            var linq = unitOfWork.GetRepository<ManagementEndpoint>().GetQueryable();
            return linq.Expand(me => me.InterfaceTypeInfo)
                    .Expand(me => me.Credential);
        }

        internal static ManagementEndpoint GetById(IUnitOfWork unitOfWork, object id)
        {
            var endpoint = unitOfWork.GetRepository<ManagementEndpoint>().GetById(id);
            if (endpoint == null)
            {
                return null;
            }
            // LoadProperty needs the endpoint to be tracked by this context.
            unitOfWork.GetContext<WellaNor.ManagementModel.ManagementModelEntities>()
                      .LoadProperty(endpoint, ep => ep.InterfaceTypeInfo);
            unitOfWork.GetContext<WellaNor.ManagementModel.ManagementModelEntities>()
                      .LoadProperty(endpoint, ep => ep.Credential);
            unitOfWork.GetContext<WellaNor.ManagementModel.ManagementModelEntities>()
                      .LoadProperty(endpoint, ep => ep.ManagementEndpointProperties);
            return endpoint;
        }

        internal static void Create(IUnitOfWork unitOfWork, ManagementEndpoint endpoint, IList<ManagementEndpointProperty> properties)
        {
            // The endpoint is registered with the repository first, so SetLink has a tracked
            // source entity to link from.
            unitOfWork.GetRepository<ManagementEndpoint>().Create(endpoint);
            var context = unitOfWork.GetContext<WellaNor.ManagementModel.ManagementModelEntities>();
            var interfaceType = endpoint.InterfaceTypeInfo;
            // this is to set relationship between 'existing' InterfaceType and 'new' added ManagementEndpoint
            if (interfaceType != null)
            {
                // AttachIfNeeded registers the stub under the InterfaceTypes set, so the link
                // refers to an existing row instead of a new one.
                context.AttachIfNeeded("InterfaceTypes", interfaceType);
                context.SetLink(endpoint, ep => ep.InterfaceTypeInfo, interfaceType);
            }

            var credential = endpoint.Credential;
            // this is to set relationship between 'existing' ConnectionCredential and 'new' added ManagementEndpoint
            if (credential != null)
            {
                context.AttachIfNeeded("ConnectionCredentials", credential);
                context.SetLink(endpoint, ep => ep.Credential, credential);
            }

            // Each property is added as a new row and linked back to the endpoint. An empty list
            // adds nothing.
            foreach (var property in properties)
            {
                context.AddToManagementEndpointProperties(property);
                context.SetLink(property, prop => prop.ManagementEndpoint, endpoint);
            }
        }

        /// <summary>
        /// Fixes up the links, loads the current properties, deletes them and then adds the new
        /// ones, in that order.
        /// </summary>
        internal static void Update(IUnitOfWork unitOfWork, ManagementEndpoint endpoint, IList<ManagementEndpointProperty> properties)
        {
            unitOfWork.GetRepository<ManagementEndpoint>().Update(endpoint);
            var context = unitOfWork.GetContext<WellaNor.ManagementModel.ManagementModelEntities>();
            var interfaceType = endpoint.InterfaceTypeInfo;
            // this is to set relationship between 'existing' InterfaceType and 'modified' ManagementEndpoint
            if (interfaceType != null)
            {
                context.AttachIfNeeded("InterfaceTypes", interfaceType);
            }
            // SetLink runs even when the interface type is null, which clears the existing link.
            // The credential link below works the same way.
            context.SetLink(endpoint, ep => ep.InterfaceTypeInfo, interfaceType);

            var credential = endpoint.Credential;
            // this is to set relationship between 'existing' ConnectionCredential and 'modified' ManagementEndpoint
            if (credential != null)
            {
                context.AttachIfNeeded("ConnectionCredentials", credential);
            }
            context.SetLink(endpoint, ep => ep.Credential, credential);

            // The current properties must be loaded before the loop; otherwise the collection
            // holds nothing to delete.
            context.LoadProperty(endpoint, e => e.ManagementEndpointProperties);

            foreach (var property in endpoint.ManagementEndpointProperties)
            {
                context.DeleteObject(property);
            }
            foreach (var property in properties)
            {
                context.AddToManagementEndpointProperties(property);
                context.SetLink(property, prop => prop.ManagementEndpoint, endpoint);
            }
        }

        internal static void Delete(IUnitOfWork unitOfWork, ManagementEndpoint endpoint)
        {
            unitOfWork.GetRepository<ManagementEndpoint>().Delete(endpoint);
        }

        /// <summary>
        /// An empty or null InterfaceTypeId gives no InterfaceTypeInfo, and a CredentialId without
        /// a value gives no Credential, which Update then turns into cleared links. A CredentialId
        /// with a value gives a stub credential that carries only that id.
        /// </summary>
        internal static ManagementEndpoint Convert(EndpointInputModel item)
        {
            // copy to a new ManagementEndpoint to avoid lazy loading of an already loaded InterfaceType/ConnectionCrednetial, which causes problems
            return new ManagementEndpoint()
            {
                ManagementEndpointID = item.Id,
                ManagementEndpointName = item.Name,
                ManagementEndpointDescription = item.Description,
                ManagementUri = item.Address,

                InterfaceType = item.InterfaceTypeId,
                InterfaceTypeInfo = !string.IsNullOrEmpty(item.InterfaceTypeId) ? new InterfaceType { InterfaceTypeId = item.InterfaceTypeId } : null,

                Credential = !item.CredentialId.HasValue ? null : new ConnectionCredential() { CredentialID = item.CredentialId.Value },
            };
        }

        internal static IList<ManagementEndpointProperty> ConvertProperties(EndpointInputModel item)
        {
            // Dehydrate runs on the input first, so the mapping reads item.Properties as that call
            // leaves them.
            CustomPropertyMapper.Dehydrate(item);
            return item.Properties.Select(prop => new ManagementEndpointProperty() 
            {   
                Id = prop.Id,
                ManagementEndpointPropertyID = prop.UniqueId,
                Name = prop.Name, 
                Value = prop.Value, 
                IsEncrypted = prop.IsEncrypted, 
                IsRuntime = prop.IsRuntime 
            }).ToList();
        }
    }
}
