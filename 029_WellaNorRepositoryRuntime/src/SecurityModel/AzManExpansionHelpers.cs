/*
 * Loads navigation properties of security-model objects on demand from an AzMan authorization
 * store, following WCF Data Services expand paths. Expand copies the resources into a list and
 * walks each path over it. ExpandSegment reads the property named by the first segment and, only
 * while it is null, calls the loader found in expandFunctionLookup by the item's runtime type and
 * segment name. Each loader reopens the application, and where needed the scope, role or task, by
 * names stored on the object. Loaded values are written back onto the objects, so later paths
 * reuse them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Web;
using System.ServiceModel;
using System.ServiceModel.Web;
using Microsoft.CSharp.RuntimeBinder;
using System.Security.Principal;
using System.Data.Services;

namespace WellaNor.Repository.Runtime.SecurityModel
{
    /// <summary>
    /// Holds no state besides the read-only lookup table; the store is passed into every call.
    /// </summary>
    internal static class AzManExpansionHelpers
    {
        /// <summary>
        /// Maps runtime type, then property name, to the loader for that property. A segment whose
        /// type or name has no entry makes the indexers throw KeyNotFoundException, so a new
        /// expandable property needs an entry here with a loader of the same signature.
        /// </summary>
        private static readonly Dictionary<Type, Dictionary<string, Func<AZROLESLib.IAzAuthorizationStore, object, object>>> expandFunctionLookup = new Dictionary<Type, Dictionary<string, Func<AZROLESLib.IAzAuthorizationStore, object, object>>> 
        {
            { typeof(Application),      new Dictionary<string, Func<AZROLESLib.IAzAuthorizationStore, object, object>> 
                                            { 
                                                { "Scopes",                 ExpandApplicationScopes }, 
                                                { "RoleDefinitions",        ExpandApplicationRoleDefinitions }, 
                                                { "TaskDefinitions",        ExpandApplicationTaskDefinitions }, 
                                            } 
                                        },
            { typeof(Scope),            new Dictionary<string, Func<AZROLESLib.IAzAuthorizationStore, object, object>> 
                                            { 
                                                { "RoleAssignments",        ExpandScopeRoleAssignments }, 
                                            } 
                                        },
            { typeof(RoleAssignment),   new Dictionary<string, Func<AZROLESLib.IAzAuthorizationStore, object, object>> 
                                            { 
                                                { "Identities",             ExpandRoleAssignmentIdentities }, 
                                                { "RoleDefinition",         ExpandRoleAssignmentRoleDefinition }, 
                                            } 
                                        },
            { typeof(RoleDefinition),   new Dictionary<string, Func<AZROLESLib.IAzAuthorizationStore, object, object>> 
                                            { 
                                                { "TaskDefinitions",        ExpandRoleDefinitionTaskDefinition }, 
                                            } 
                                        },
            { typeof(IdentityTask),     new Dictionary<string, Func<AZROLESLib.IAzAuthorizationStore, object, object>>
                                            {
                                                { "Identity",               ExpandIdentityTaskIdentity }
                                            }
                                        },
        };

        /// <summary>
        /// Returns the same objects it was given, now with the requested properties filled in. For
        /// paths Scopes and Scopes/RoleAssignments on one Application, the first path loads Scopes.
        /// The second finds Scopes already set, skips reloading it and only loads RoleAssignments
        /// on each scope.
        /// </summary>
        public static IEnumerable Expand(
            AZROLESLib.IAzAuthorizationStore store,
            IEnumerable resources,
            ICollection<ExpandSegmentCollection> expandPaths)
        {
            // Materializing once means every path works on the same object instances, so values
            // set by one path are visible to the next.
            IEnumerable expandables = resources.OfType<object>().ToList();
            foreach (ExpandSegmentCollection path in expandPaths)
            {
                // ExpandSegment returns its sender unchanged, so expandables stays the same list
                // across iterations.
                expandables = (IEnumerable)ExpandSegment(store, expandables, path);
            }
            return expandables;
        }

        /// <summary>
        /// Applies the first segment to the sender and hands the rest of the path to the value it
        /// produced. An empty path or a null sender leaves the sender as it is and returns it.
        /// </summary>
        private static object ExpandSegment(AZROLESLib.IAzAuthorizationStore store, object sender, IEnumerable<ExpandSegment> segment)
        {
            ExpandSegment expandSegment = segment.FirstOrDefault();
            if (expandSegment != null)
            {
                // Skip is lazy, so each recursion level peels one more segment off the same path.
                IEnumerable<ExpandSegment> remainingExpandSegments = segment.Skip(1);

                // A collection such as a list of scopes applies the segment to each element; a
                // single object such as the RoleDefinition loaded for a role assignment takes it
                // directly.
                if (sender is IEnumerable)
                {
                    foreach (object item in (IEnumerable)sender)
                    {
                        Type itemType = item.GetType();
                        // The segment name must match a public property of the item's type; the
                        // same PropertyInfo is used to read and later to write the value.
                        PropertyInfo propertyInfo = itemType.GetProperty(expandSegment.Name);
                        object expandedItem = propertyInfo.GetValue(item, null);

                        // A value already present is kept, so nothing is fetched twice for
                        // overlapping paths.
                        if (expandedItem == null)
                        {
                            expandedItem = expandFunctionLookup[itemType][expandSegment.Name](store, item);
                        }

                        // Recursing on the loaded value lets a path such as
                        // Scopes/RoleAssignments/Identities reach each level; the returned value
                        // is the same object, now itself expanded.
                        expandedItem = ExpandSegment(store, expandedItem, remainingExpandSegments);
                        // Writing back is what makes the expansion visible to the caller, since
                        // the function returns only the original sender.
                        propertyInfo.SetValue(item, expandedItem, null);
                    }
                }
                else if (sender != null)
                {
                    Type senderType = sender.GetType();
                    PropertyInfo propertyInfo = senderType.GetProperty(expandSegment.Name);
                    object expandedItem = propertyInfo.GetValue(sender, null);

                    if (expandedItem == null)
                    {
                        // Same lookup as in the collection branch, keyed by the sender's own type.
                        expandedItem = expandFunctionLookup[senderType][expandSegment.Name](store, sender);
                    }

                    expandedItem = ExpandSegment(store, expandedItem, remainingExpandSegments);
                    propertyInfo.SetValue(sender, expandedItem, null);
                }
            }

            return sender;
        }

        /// <summary>
        /// Builds one Scope per AzMan scope of the application; each carries the application name
        /// so its role assignments can be opened later.
        /// </summary>
        private static object ExpandApplicationScopes(AZROLESLib.IAzAuthorizationStore store, object sender)
        {
            Application application = (Application)sender;
            // Type.Missing fills the optional reserved argument of the COM call, and OfType keeps
            // only scope entries from the COM collection.
            return store.OpenApplication(application.Name, System.Type.Missing).Scopes
                                       .OfType<AZROLESLib.IAzScope>()
                                       .Select(scope => new Scope
                                                            {
                                                                Name = scope.Name,
                                                                ApplicationName = application.Name
                                                            })
                                       .ToList();
        }

        /// <summary>
        /// Roles and tasks are read from the same Tasks collection; entries with IsRoleDefinition
        /// equal to 1 are taken as role definitions.
        /// </summary>
        private static object ExpandApplicationRoleDefinitions(AZROLESLib.IAzAuthorizationStore store, object sender)
        {
            Application application = (Application)sender;
            return store.OpenApplication(application.Name, System.Type.Missing).Tasks
                                       .OfType<AZROLESLib.IAzTask>()
                                       .Where(role => role.IsRoleDefinition == 1)
                                       .Select(role => new RoleDefinition
                                                            {
                                                                Name = role.Name,
                                                                ApplicationName = application.Name
                                                            })
                                       .ToList();
        }

        /// <summary>
        /// Counterpart of ExpandApplicationRoleDefinitions: entries whose IsRoleDefinition is 0
        /// become task definitions.
        /// </summary>
        private static object ExpandApplicationTaskDefinitions(AZROLESLib.IAzAuthorizationStore store, object sender)
        {
            Application application = (Application)sender;
            return store.OpenApplication(application.Name, System.Type.Missing).Tasks
                                       .OfType<AZROLESLib.IAzTask>()
                                       .Where(task => task.IsRoleDefinition == 0)
                                       .Select(task => new TaskDefinition
                                                            {
                                                                Name = task.Name,
                                                                ApplicationName = application.Name
                                                            })
                                       .ToList();
        }

        /// <summary>
        /// Opens the scope through its application and turns each AzMan role in it into a
        /// RoleAssignment. The role's description is copied into TaskData, and the scope and
        /// application names are kept so identities and the role definition can be resolved from
        /// it.
        /// </summary>
        private static object ExpandScopeRoleAssignments(AZROLESLib.IAzAuthorizationStore store, object sender)
        {
            Scope scope = (Scope)sender;
            return store.OpenApplication(scope.ApplicationName, System.Type.Missing)
                            .OpenScope(scope.Name, System.Type.Missing).Roles
                                .OfType<AZROLESLib.IAzRole>()
                                .Select(roleAssignment => new RoleAssignment
                                                        {
                                                            Name = roleAssignment.Name,
                                                            ScopeName = scope.Name,
                                                            ApplicationName = scope.ApplicationName,
                                                            TaskData = roleAssignment.Description
                                                        })
                                .ToList();
        }

        /// <summary>
        /// Reopens the application, scope and role by the names stored on the assignment and
        /// returns one Identity per member SID.
        /// </summary>
        private static object ExpandRoleAssignmentIdentities(AZROLESLib.IAzAuthorizationStore store, object sender)
        {
            RoleAssignment roleAssignment = (RoleAssignment)sender;
            AZROLESLib.IAzApplication application = store.OpenApplication(roleAssignment.ApplicationName, System.Type.Missing);
            AZROLESLib.IAzScope scope = application.OpenScope(roleAssignment.ScopeName, System.Type.Missing);
            AZROLESLib.IAzRole role = scope.OpenRole(roleAssignment.Name, System.Type.Missing);
            // Members is read through dynamic and enumerated as is; each element's string form is
            // used as the SID.
            dynamic memberSids = role.Members;
            List<Identity> identities = new List<Identity>();

            foreach (dynamic sid in memberSids)
            {
                // Sid holds the raw string, while Name is whatever
                // IdentityIdentifierCache.TryResolveAccountName returns for it.
                identities.Add(new Identity
                                {
                                    Name = IdentityIdentifierCache.TryResolveAccountName(sid.ToString()),
                                    Sid = sid.ToString(),
                                });
            }

            return identities;
        }

        /// <summary>
        /// The role definition of an assignment is taken from the first name in the AzMan role's
        /// Tasks array. For Tasks holding "Reader" and "Audit", the result is a RoleDefinition
        /// named "Reader", and later names are ignored.
        /// </summary>
        private static object ExpandRoleAssignmentRoleDefinition(AZROLESLib.IAzAuthorizationStore store, object sender)
        {
            RoleAssignment roleAssignment = (RoleAssignment)sender;
            AZROLESLib.IAzApplication application = store.OpenApplication(roleAssignment.ApplicationName, System.Type.Missing);
            AZROLESLib.IAzScope scope = application.OpenScope(roleAssignment.ScopeName, System.Type.Missing);
            AZROLESLib.IAzRole role = scope.OpenRole(roleAssignment.Name, System.Type.Missing);
            // The as cast yields null when Tasks is not an object array, which falls to the null
            // branch below.
            object[] tasks = role.Tasks as object[];

            if (tasks != null && tasks.Length > 0)
            {
                return new RoleDefinition
                {
                    Name = (string)tasks[0],
                    ApplicationName = roleAssignment.ApplicationName
                };
            }
            else
            {
                // A null result is passed back through ExpandSegment unchanged and written to the
                // RoleDefinition property.
                return null;
            }
        }

        /// <summary>
        /// Lists the tasks nested in a role definition by opening it as an AzMan task by name; each
        /// element's string form becomes a TaskDefinition name.
        /// </summary>
        private static object ExpandRoleDefinitionTaskDefinition(AZROLESLib.IAzAuthorizationStore store, object sender)
        {
            RoleDefinition roleDefinition = (RoleDefinition)sender;
            dynamic tasks = store.OpenApplication(roleDefinition.ApplicationName, System.Type.Missing)
                                    .OpenTask(roleDefinition.Name, System.Type.Missing).Tasks;
            // The explicit cast expects Tasks to be an object array and throws
            // InvalidCastException otherwise.
            return ((object[])tasks)
                    .Select(task => new TaskDefinition
                                        {
                                            Name = task.ToString(),
                                            ApplicationName = roleDefinition.ApplicationName
                                        })
                    .ToList();
        }

        /// <summary>
        /// Builds the Identity for an identity task from its stored SID alone; the store is not
        /// consulted.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "store", Justification = "IAzAuthorizationStore is required for the expand function lookup.")]
        private static object ExpandIdentityTaskIdentity(AZROLESLib.IAzAuthorizationStore store, object sender)
        {
            IdentityTask identityTask = (IdentityTask)sender;
            return new Identity
                    {
                        Sid = identityTask.Sid,
                        Name = IdentityIdentifierCache.TryResolveAccountName(identityTask.Sid)
                    };
        }
    }
}
