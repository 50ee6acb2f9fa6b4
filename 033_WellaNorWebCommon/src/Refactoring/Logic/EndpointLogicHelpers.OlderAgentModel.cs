/*
 * Performs the data access for management endpoints on an agent-based model. It builds
 * eager-loading queries, loads a single endpoint with its related entities, and saves endpoints
 * together with their properties. Every method works inside a unit of work the caller supplies and
 * never commits, so the caller owns the transaction. Create and Update resolve the agent assembly,
 * credential and host endpoint type by id from that same unit of work before handing the endpoint
 * to the repository. Convert and ConvertProperties produce the entity and property list those two
 * methods take.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Repository;
using WellaNor.Web.Common.Refactoring.Models;
using WellaNor.Web.Common.Refactoring.Repositories;

namespace WellaNor.Web.Common.Refactoring.Logic
{
    public static class EndpointLogicHelpers
    {

        /// <summary>
        /// Returns the query without running it. It expands the properties with their task property
        /// and property type, the related lookups and the log entries, and it must be enumerated
        /// before the unit of work is disposed.
        /// </summary>
        public static RepositoryServiceQuery<ManagementEndpoint> GetAll(IUnitOfWork uow)
        {
            var endpointRepo = uow.GetRepository<ManagementEndpoint>();

            var endpointQuery = endpointRepo
                .GetQueryable()
                .Expand(me => me.ManagementEndpointProperties)
                .Expand(me => me.ManagementEndpointProperties.Select(mep => mep.TaskProperty))
                .Expand(me => me.ManagementEndpointProperties.Select(mep => mep.TaskProperty).Select(tp=>tp.PropertyType))
                .Expand(me => me.HostEndpointType)
                .Expand(me => me.Credential)
                .Expand(me => me.AgentAssembly)
                .Expand(me => me.AgentAssembly.Agent)
                .Expand(me => me.HostType)
                .Expand(me => me.BackupProfile)
                .Expand(me => me.UpgradePolicy)
                .Expand(me => me.ApprovalPolicy)
                .Expand(me => me.CostProfile)
                .Expand(me => me.ManagementEndpointLogEntries);

            return endpointQuery;
        }

        /// <summary>
        /// Loads each navigation explicitly. AgentAssembly must be loaded before its Agent, because
        /// the next step reads endpoint.AgentAssembly.
        /// </summary>
        public static ManagementEndpoint GetById(IUnitOfWork uow, object id)
        {
            var endpointRepo = uow.GetRepository<ManagementEndpoint>();
            var context = uow.GetContext<ManagementModelEntities>();

            var endpoint = endpointRepo.GetById(id);
            context.LoadProperty(endpoint, me => me.ManagementEndpointProperties);
            context.LoadProperty(endpoint, me => me.HostEndpointType);
            context.LoadProperty(endpoint, me => me.Credential);
            context.LoadProperty(endpoint, me => me.AgentAssembly);
            context.LoadProperty(endpoint.AgentAssembly, aa => aa.Agent);
            context.LoadProperty(endpoint, me => me.HostType);
            context.LoadProperty(endpoint, me => me.BackupProfile);
            context.LoadProperty(endpoint, me => me.UpgradePolicy);
            context.LoadProperty(endpoint, me => me.ApprovalPolicy);
            context.LoadProperty(endpoint, me => me.CostProfile);
            context.LoadProperty(endpoint, me => me.ManagementEndpointLogEntries);
            return endpoint;
        }

        public static void Create(IUnitOfWork uow, 
                                  ManagementEndpoint endpoint, 
                                  IList<ManagementEndpointProperty> properties)
        {
            var repo = uow.GetRepository<ManagementEndpoint>();
            // Keeps a caller-supplied id and generates a new one only when the id is Guid.Empty.
            endpoint.ManagementEndpointID = endpoint.ManagementEndpointID == default(Guid)
                                                ? Guid.NewGuid()
                                                : endpoint.ManagementEndpointID;

            // Related entities are fetched by id from the same unit of work, so the new endpoint
            // points at instances that unit of work tracks.
            endpoint.AgentAssembly = uow.GetRepository<AgentAssembly>().GetById(endpoint.AgentAssemblyID);
            endpoint.Credential = uow.GetRepository<ConnectionCredential>().GetById(endpoint.CredentialID);
            endpoint.HostEndpointType = uow.GetRepository<HostEndpointType>().GetById(endpoint.HostEndpointTypeID);
            endpoint.ManagementEndpointProperties = properties;

            repo.Create(endpoint);
        }

        /// <summary>
        /// Resolves related entities the same way as Create, but never regenerates the id, so the
        /// input must carry the stored id.
        /// </summary>
        public static void Update(IUnitOfWork uow, 
                                  ManagementEndpoint endpoint, 
                                  IList<ManagementEndpointProperty > properties)
        {
            var repo = uow.GetRepository<ManagementEndpoint>();
            endpoint.AgentAssembly = uow.GetRepository<AgentAssembly>().GetById(endpoint.AgentAssemblyID);
            endpoint.Credential = uow.GetRepository<ConnectionCredential>().GetById(endpoint.CredentialID);
            endpoint.HostEndpointType = uow.GetRepository<HostEndpointType>().GetById(endpoint.HostEndpointTypeID);
            endpoint.ManagementEndpointProperties = properties;

            repo.Update(endpoint);
        }

        public static void Delete(IUnitOfWork uow, ManagementEndpoint item)
        {
            var endpointRepo = uow.GetRepository<ManagementEndpoint>();
            endpointRepo.Delete(item);
        }

        /// <summary>
        /// Copies only the scalar fields and foreign-key ids. The navigation properties are filled
        /// in later by Create or Update.
        /// </summary>
        public static ManagementEndpoint Convert(EndpointInputModel item)
        {
            
            return new ManagementEndpoint
                       {
                           ManagementEndpointID = item.Id,
                           MachineName = item.Name,
                           HostName = item.HostName,
                           MachineDescription = item.Description,
                           AgentAssemblyID = item.AgentAssemblyId,
                           CredentialID = item.CredentialId,
                           HostTypeID = item.HostTypeId,
                           HostEndpointTypeID = item.HostEndpointTypeId,
                           IsPublicFacing = item.IsPublicFacing,
                           CostProfileID = item.CostProfileId,
                           UpgradePolicyID = item.UpgradePolicyId,
                           BackupProfileID = item.BackupProfileId,
                           ApprovalPolicyID = item.ApprovalPolicyId,
                           EnableTaskProgress = item.EnableTaskProgress
                       };
        }

        public static IList<ManagementEndpointProperty> ConvertProperties(EndpointInputModel item)
        {
            // Each input property keeps only its PropertyID and Value. Because Select is called on
            // item.Properties directly, that collection must not be null.
            return item.Properties.Select(prop => new ManagementEndpointProperty
                                                {
                                                    PropertyID = prop.PropertyID,
                                                    Value = prop.Value
                                                }).ToList();
        }
    }
}
