/*
 * Defines the base for security providers that expose applications, identities, role assignments,
 * role definitions, scopes and task definitions as queryables and handle data-service style
 * resource edits. Derived classes implement the abstract query and edit members. The base keeps a
 * queue of deferred actions in ResourceActions, which SaveChanges runs and ClearChanges discards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Services;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace WellaNor.Repository.Runtime.SecurityModel
{
    public abstract class AbstractSecurityProvider
    {
        public bool RunningInHAMode {get;set;}
        public abstract IQueryable<Application> Applications { get; }
        public abstract IQueryable<Identity> Identities { get; }
        public abstract IQueryable<RoleAssignment> RoleAssignments { get; }
        public abstract IQueryable<RoleDefinition> RoleDefinitions { get; }
        public abstract IQueryable<Scope> Scopes { get; }
        public abstract IQueryable<TaskDefinition> TaskDefinitions { get; }
        public abstract void AddReferenceToCollection(object targetResource, string propertyName, object resourceToBeAdded);
        public abstract IEnumerable ApplyExpansions(IQueryable queryable, ICollection<ExpandSegmentCollection> expandPaths);
        public abstract object AddResource(object targetResource);
        public abstract object CreateResource(string containerName, string fullTypeName);
        public abstract void DeleteResource(object targetResource);
        public abstract void Initialize();
        public abstract bool IsInitialized(string connectionString, string applicationName);
        public abstract void RemoveReferenceFromCollection(object targetResource, string propertyName, object resourceToBeRemoved);
        public abstract IQueryable<IdentityTask> LoadSecurityInformation(UserIdentity userIdentity);
        public abstract void SetValue(object targetResource, string propertyName, object propertyValue);
        public abstract void UpdateCache();

        // clears resource actions without executing them
        public void ClearChanges()
        {
            ResourceActions.Clear();
        }

        /// <summary>
        /// Queue of deferred edits shared by SaveChanges and ClearChanges; derived classes supply
        /// or replace the collection through this virtual setter.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        protected virtual ICollection<Action> ResourceActions { get; set; }

        // Executes the queued resource actions and clears them.
        public void SaveChanges()
        {
            // Actions run in the collection's enumeration order; if one throws, the loop stops and
            // the Clear below is skipped, so every queued action, including those already run,
            // stays queued.
            foreach(Action a in ResourceActions)
            {
                a.Invoke();
            }
            ResourceActions.Clear();
        }
    }
}
