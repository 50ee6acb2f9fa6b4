using System;
using System.Collections.Generic;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.Common.Services
{
    /// <summary>
    /// ProvisioningGroupService provides CRUD operations for provisioning group objects.
    /// </summary>
    public interface IProvisioningGroupService
    {
        /// <summary>
        /// Gets all Provisioning Groups.
        /// May be a complex operation when called and may negatively impact performance.
        /// </summary>
        /// <returns>List of Provisioning Groups.</returns>
        IServerBackedCollection<ProvisioningGroupView> GetAllProvisioningGroups(bool isEnterpriseAdmin);
        /// <summary>
        /// tasks are the gateway tasks to load; loadGroupManagers adds group managers at extra
        /// cost.
        /// </summary>
        IServerBackedCollection<ProvisioningGroupView> GetAllProvisioningGroups(bool loadGroupManagers, string[] tasks);
        /// <summary>
        /// Returns a list of ProvisioningGroups that the user is a "member" (eg. Group Administrator) of.
        /// </summary>
        /// <param name="user">Login name of the user</param>
        /// <returns>List of ProvisioningGroups that the user is a "Member" of</returns>
        IEnumerable<ProvisioningGroupView> GetMemberProvisioningGroups(string user);
        /// <summary>
        /// Gets a Provisioning Group by Id.
        /// </summary>
        /// <param name="groupId">Provisioning Group id.</param>
        /// <returns>Provisioning Group.</returns>
        ProvisioningGroupView GetProvisioningGroup(Guid? groupId);
        /// <summary>
        /// Creates a new provisioning group.
        /// </summary>
        /// <param name="provisioningGroup">A provisioning group that contains the information about the
        /// provisioning group to create</param>
        void CreateProvisioningGroup(ProvisioningGroupView provisioningGroup);

        /// <summary>
        /// Updates a provisioning group with the information passed in.
        /// </summary>
        /// <param name="provisioningGroup">A provisioning group that contains the information about the
        /// provisioning group to update</param>
        void UpdateProvisioningGroup(ProvisioningGroupView provisioningGroup);

        /// <summary>
        /// Deletes a provisioning group based on the ID passed in
        /// </summary>
        /// <param name="groupId">A GUID that represents the id of the group to be deleted.</param>
        void DeleteProvisioningGroup(Guid groupId);
        /// <summary>
        /// Returns a list of strings representing the users that can be group managers for 
        /// the provisioning group based on the information passed in.
        /// </summary>
        /// <param name="group">A provisioning group</param>
        /// <returns>A list of strings representing the users that can be group managers
        /// for the provisioning group based on the information passed in</returns>
        IEnumerable<string> GetAvailableGroupManagersForProvisioningGroup(ProvisioningGroupView group);

        /// <summary>
        /// Returns a list of strings representing the users that can be group support users for 
        /// the provisioning group based on the information passed in.
        /// </summary>
        /// <param name="group">A provisioning group</param>
        /// <returns>A list of strings representing the users that can be group support users
        /// for the provisioning group based on the information passed in</returns>
        IEnumerable<string> GetAvailableGroupSupportUsersForProvisioningGroup(ProvisioningGroupView group);

        /// <summary>
        /// Returns a list of strings representing the users that can be group users for 
        /// the provisioning group based on the information passed in.
        /// </summary>
        /// <param name="group">A provisioning group</param>
        /// <returns>A list of strings representing the users that can be group users
        /// for the provisioning group based on the information passed in</returns>
        IEnumerable<string> GetAvailableGroupUsersForProvisioningGroup(ProvisioningGroupView group);
    }
}
