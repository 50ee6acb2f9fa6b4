/*
 * Reads and writes provisioning groups along with their properties, their host-name prefix link
 * and the role memberships stored in a security model. Each public method opens its own unit of
 * work from the injected factory and disposes it before returning. Reads load group entities and
 * build each view model from the sorted members of three VMPS roles for the group's name. Create,
 * Update and Delete turn the input model into new entities and stage changes in both the
 * management and security contexts. Each of them then commits with one call at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Repository.SecurityModel;
using WellaNor.Web.Common.Refactoring.Models;
using WellaNor.Web.Common.Refactoring.Repositories;

namespace WellaNor.Web.Common.Refactoring.Logic {
	public class ProvisioningGroupLogic : IBaseLogic<ProvisioningGroupViewModel, ProvisioningGroupInputModel> {

		/// <summary>
		/// Only the factory is kept, so no entity or context outlives a single method call.
		/// </summary>
		private readonly IUnitOfWorkFactory unitOfWorkFactory;

		public ProvisioningGroupLogic(IUnitOfWorkFactory unitOfWorkFactory) {
			this.unitOfWorkFactory = unitOfWorkFactory;
		}

		public IEnumerable<ProvisioningGroupViewModel> GetAll(params string[] tasks) {
			// A null tasks array gets the default unit of work; any other array is paired with the
			// ManagementModelEntities type. Calling GetAll() with no arguments passes an empty
			// array, not null, so it takes the second branch.
			using (var unitOfWork = tasks == null
					? unitOfWorkFactory.CreateUnitOfWork()
					: unitOfWorkFactory.CreateUnitOfWork(new Tuple<Type, string[]>(typeof(ManagementModelEntities), tasks))) {
				// Only groups whose GroupType is zero are returned, with host reservation stats
				// expanded for each.
				var query = unitOfWork.GetRepository<ProvisioningGroup>().GetQueryable()
								.Expand(pg => pg.HostReservations.First().HostReservationStats)
								.Where(pg => pg.GroupType == 0);
				// This one security context serves the member lookups for every group in the list.
				var securityContext = unitOfWork.GetContext<SecurityModelContext>();
				// Expanding HostReservations causes some of the HostReservationStats to not be populated with data, so we do the ToList here to avoid that loss of data
				return query.ToList().Select(group => ConstructViewModel(securityContext, group)).ToList();
			}
		}

		/// <summary>
		/// Returns null when no group has this id. Otherwise it loads the prefix and property
		/// navigations through the management context before the view model reads them.
		/// </summary>
		public ProvisioningGroupViewModel GetById(object id) {
			using (var unitOfWork = unitOfWorkFactory.CreateUnitOfWork()) {
				var group = unitOfWork.GetRepository<ProvisioningGroup>().GetById(id);
				if (group == null) return null;
				unitOfWork.GetContext<ManagementModelEntities>().LoadProperty(group, grp => grp.HostNamePrefix);
				unitOfWork.GetContext<ManagementModelEntities>().LoadProperty(group, grp => grp.ProvisioningGroupProperties);
				return ConstructViewModel(unitOfWork.GetContext<SecurityModelContext>(), group);
			}
		}

		/// <summary>
		/// The group is built from the input, not loaded, and the prefix link is set only when a
		/// MachinePrefixId was given. That prefix entity carries only its ID, so it is attached to
		/// HostNamePrefixes rather than added as new.
		/// </summary>
		public void Create(ProvisioningGroupInputModel item) {
			using (var unitOfWork = unitOfWorkFactory.CreateUnitOfWork()) {
				var group = Convert(item);
				var repository = unitOfWork.GetRepository<ProvisioningGroup>();
				repository.Create(group);

				// Update the host naming prefix link
				var context = unitOfWork.GetContext<ManagementModelEntities>();
				var hostNamePrefix = group.HostNamePrefix;
				if (hostNamePrefix != null) {
					context.AttachIfNeeded("HostNamePrefixes", hostNamePrefix);
					context.SetLink(group, grp => grp.HostNamePrefix, hostNamePrefix);
				}

				// Update the provisioning group properties
				var properties = ConvertProperties(item);
				// Each input property becomes a new row linked back to the new group.
				foreach (var property in properties) {
					context.AddToProvisioningGroupProperties(property);
					context.SetLink(property, prop => prop.ProvisioningGroup, group);
				}

				// Security scopes are staged before the one Commit, so both contexts' changes go
				// through that single call.
				CreateInSecurityModel(unitOfWork, item);
				unitOfWork.Commit();
			}
		}

		/// <summary>
		/// The prefix link is set even when the prefix is null, so input without a MachinePrefixId
		/// leaves the group linked to no prefix; Create skips that case.
		/// </summary>
		public void Update(ProvisioningGroupInputModel item) {
			using (var unitOfWork = unitOfWorkFactory.CreateUnitOfWork()) {
				var group = Convert(item);
				var repository = unitOfWork.GetRepository<ProvisioningGroup>();
				repository.Update(group);

				// Update the host naming prefix link
				var context = unitOfWork.GetContext<ManagementModelEntities>();
				var hostNamePrefix = group.HostNamePrefix;
				if (hostNamePrefix != null) {
					context.AttachIfNeeded("HostNamePrefixes", hostNamePrefix);
				}
				context.SetLink(group, grp => grp.HostNamePrefix, hostNamePrefix);
				
				// Update the provisioning group properties
				var properties = ConvertProperties(item);
				// Properties are replaced wholesale rather than matched by Id. Every stored
				// property is loaded and deleted, then each input property is added as a new row.
				context.LoadProperty(group, e => e.ProvisioningGroupProperties);
				foreach (var existingProperty in group.ProvisioningGroupProperties) {
					context.DeleteObject(existingProperty);
				}
				foreach (var property in properties) {
					context.AddToProvisioningGroupProperties(property);
					context.SetLink(property, prop => prop.ProvisioningGroup, group);
				}

				UpdateInSecurityModel(unitOfWork, item);
				unitOfWork.Commit();
			}
		}

		/// <summary>
		/// The group entity and its properties come from the input model, not the store, so
		/// item.Properties alone decides whether a workflow operation is queued.
		/// </summary>
		public void Delete(ProvisioningGroupInputModel item) {
			using (var unitOfWork = unitOfWorkFactory.CreateUnitOfWork()) {
				var group = Convert(item);
				var properties = ConvertProperties(item);

				// When the input holds the generated org DN property, a CiscoUcsDeleteGroup
				// operation is queued. Its OrgDN argument is the value of the first such property,
				// and it is committed together with the group delete.
				if (properties.Any(p => p.PropertyName == "__cisco.Organization.GeneratedOrgDN")) {
					var context = unitOfWork.GetContext<ManagementModelEntities>();
					var operation = new WorkflowOperation { OperationName = "CiscoUcsDeleteGroup" };
					var argument = new WorkflowOperationArgument {
						Name = "OrgDN",
						Value = properties.Where(p => p.PropertyName == "__cisco.Organization.GeneratedOrgDN").First().PropertyValue,
						WorkflowOperation = operation
					};
			
					operation.WorkflowOperationArguments.Add(argument);
					context.AddToWorkflowOperations(operation);
				}

				var repository = unitOfWork.GetRepository<ProvisioningGroup>();
				repository.Delete(group);
				var securityContext = unitOfWork.GetContext<SecurityModelContext>();
				var groupName = item.Name;
				// Removes the scopes under the same five model names that CreateInSecurityModel
				// uses, matched by item.Name.
				securityContext.DeleteScope("VMPS", groupName);
				securityContext.DeleteScope("UcsModel", groupName);
				securityContext.DeleteScope("Amazon", groupName);
				securityContext.DeleteScope("ScvmmModel", groupName);
				securityContext.DeleteScope("VCloudModel", groupName);
				unitOfWork.Commit();
			}
		}

		#region Logic helper methods

		/// <summary>
		/// All three member lists come from the VMPS scope named by the group's GroupName.
		/// </summary>
		private static ProvisioningGroupViewModel ConstructViewModel(SecurityModelContext context, ProvisioningGroup group) {
			var name = group.GroupName;

			var administrators = GetProvisioningGroupMembers(context, name, "Group Administrator");
			var support = GetProvisioningGroupMembers(context, name, "VRM Support");
			var users = GetProvisioningGroupMembers(context, name, "VRM User");

			 return new ProvisioningGroupViewModel(group, administrators, support, users);
		}

		/// <summary>
		/// The list is sorted in place before it is returned, so members ["b", "a"] reach the view
		/// model as ["a", "b"].
		/// </summary>
		private static IList<string> GetProvisioningGroupMembers(SecurityModelContext context, string groupName, string userGroupName) {
			var members = context.GetGroupMembersForRoleAssignment("VMPS", groupName, userGroupName);
			members.Sort();
			return members;
		}

		/// <summary>
		/// GroupType is always set to Group. HostNamePrefix is a stub holding only the ID, or null
		/// when MachinePrefixId has no value.
		/// </summary>
		private static ProvisioningGroup Convert(ProvisioningGroupInputModel item) {
			return new ProvisioningGroup {
				GroupID = item.Id,
				GroupType = (byte) ProvisioningGroupType.Group,
				GroupName = item.Name,
				GroupDescription = item.Description,
				AdministratorEmail = item.AdministratorEmail,
				AdContainer = item.ActiveDirectoryContainer,
				HostNamePrefix = item.MachinePrefixId.HasValue ? new HostNamePrefix { HostnamePrefixID = item.MachinePrefixId.Value } : null,
			};
		}

		/// <summary>
		/// Properties are copied one for one with their Ids. A null Properties collection makes
		/// Select throw ArgumentNullException.
		/// </summary>
		private static IList<ProvisioningGroupProperty> ConvertProperties(ProvisioningGroupInputModel item) {
			return item.Properties.Select(prop => new ProvisioningGroupProperty {
				Id = prop.Id,
				PropertyName = prop.Name,
				PropertyValue = prop.Value,
				IsEncrypted = prop.IsEncrypted,
				IsRuntime = prop.IsRuntime
			}).ToList();
		}

		/// <summary>
		/// Administrators get all three VMPS roles' worth of access plus one role in each of the
		/// other four models. Support and users are assigned only in VMPS.
		/// </summary>
		private static void CreateInSecurityModel(IUnitOfWork unitOfWork, ProvisioningGroupInputModel item) {
			var context = unitOfWork.GetContext<SecurityModelContext>();

			var groupName = item.Name;
			var administrators = GroupLogicHelpers.NormalizeMembers(item.Administrators);
			var support = GroupLogicHelpers.NormalizeMembers(item.Support);
			var users = GroupLogicHelpers.NormalizeMembers(item.Users);

			// Create The Hierarchy Group Scope for VMPS
			var vmpsScope = context.CreateScope("VMPS", groupName);
			var admins = context.CreateRoleAssignment("VMPS", vmpsScope, "Group Administrator");
			var supports = context.CreateRoleAssignment("VMPS", vmpsScope, "VRM Support");
			var mainUsers = context.CreateRoleAssignment("VMPS", vmpsScope, "VRM User");
			// Each role assignment is synchronized to exactly the normalized member list for that
			// role.
			context.SynchronizeUsersInRoleAssignment(admins, administrators);
			context.SynchronizeUsersInRoleAssignment(supports, support);
			context.SynchronizeUsersInRoleAssignment(mainUsers, users);

			// Repeat for Cisco UCS
			var ucsScope = context.CreateScope("UcsModel", groupName);
			var ucsUsers = context.CreateRoleAssignment("UcsModel", ucsScope, "Manage Blueprint");
			context.SynchronizeUsersInRoleAssignment(ucsUsers, administrators);

			// Repeat for AWS
			var awsScope = context.CreateScope("Amazon", groupName);
			var awsUsers = context.CreateRoleAssignment("Amazon", awsScope, "User With UI Access");
			context.SynchronizeUsersInRoleAssignment(awsUsers, administrators);

			// Repeat for SCVMM
			var scvmmScope = context.CreateScope("ScvmmModel", groupName);
			var scvmmUsers = context.CreateRoleAssignment("ScvmmModel", scvmmScope, "Manage Blueprint");
			context.SynchronizeUsersInRoleAssignment(scvmmUsers, administrators);
			
			// Repeat for VCloud
			var vCloudScope = context.CreateScope("VCloudModel", groupName);
			var vCloudUsers = context.CreateRoleAssignment("VCloudModel", vCloudScope, "Manage Blueprint");
			context.SynchronizeUsersInRoleAssignment(vCloudUsers, administrators);
		}

		/// <summary>
		/// Mirrors CreateInSecurityModel but looks up existing scopes and roles by item.Name
		/// instead of creating them.
		/// </summary>
		private static void UpdateInSecurityModel(IUnitOfWork unitOfWork, ProvisioningGroupInputModel item) {
			var context = unitOfWork.GetContext<SecurityModelContext>();

			var groupName = item.Name;
			var administrators = GroupLogicHelpers.NormalizeMembers(item.Administrators);
			var support = GroupLogicHelpers.NormalizeMembers(item.Support);
			var users = GroupLogicHelpers.NormalizeMembers(item.Users);

			// Get the hierarchy Group Scope for VMPS
			var vmpsScope = context.GetScope("VMPS", groupName);
			var admins = context.GetRoleAssignment("VMPS", vmpsScope, "Group Administrator");
			var supports = context.GetRoleAssignment("VMPS", vmpsScope, "VRM Support");
			var mainUsers = context.GetRoleAssignment("VMPS", vmpsScope, "VRM User");
			context.SynchronizeUsersInRoleAssignment(admins, administrators);
			context.SynchronizeUsersInRoleAssignment(supports, support);
			context.SynchronizeUsersInRoleAssignment(mainUsers, users);
			
			// Repeat for Cisco UCS Model
			context.SynchronizeUsersInRoleAssignment("UcsModel", groupName, "Manage Blueprint", administrators);

			// Repeat for AWS Model
			context.SynchronizeUsersInRoleAssignment("Amazon", groupName, "User With UI Access", administrators);

			// Repeat for SCVMM Model
			context.SynchronizeUsersInRoleAssignment("ScvmmModel", groupName, "Manage Blueprint", administrators);

			// Repeat for VCloud Model
			context.SynchronizeUsersInRoleAssignment("VCloudModel", groupName, "Manage Blueprint", administrators);
		}

		#endregion

	}
}
