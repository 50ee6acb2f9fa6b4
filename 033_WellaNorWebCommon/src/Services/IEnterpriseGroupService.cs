using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.Common.Services
{
    /// <summary>
    /// IEnterpriseGroupService provides functionaliy for creating updating and deleting enterprise groups.
    /// </summary>
    public interface IEnterpriseGroupService
    {
        /// <summary>
        /// Returns a list of EnterpriseGroups.
        /// </summary>
        /// <returns>A list of EnterpriseGroups</returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Generic usage for sorting")]
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This method perfrom a Great deal of work, so a function is more appropriate")]
        IServerBackedCollection<BaseGroupView<EnterpriseAdminGroup>> GetAllEnterpriseGroups();
        /// <summary>
        /// Returns a list of EnterpriseGroups that the user is a "member" (eg. Enterprise Administrator) of.
        /// </summary>
        /// <param name="user">Login name of the user</param>
        /// <returns>List of EnterpriseGroups that the user is a "Member" of</returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Generic usage for sorting")]
        IEnumerable<BaseGroupView<EnterpriseAdminGroup>> GetMemberEnterpriseGroups(string user);
        /// <summary>
        /// Retreives a single EnterpriseGroup based on the id passed in.
        /// </summary>
        /// <param name="enterpriseGroupId">A GUID that identifies the EnterpriseGroup to request</param>
        /// <returns>A single EnterpriseGroup</returns>
        BaseGroupView<EnterpriseAdminGroup> GetEnterpriseGroup(Guid? enterpriseGroupId);
        /// <summary>
        /// Creates a new EnterpriseGroup based on the information passed in.
        /// </summary>
        /// <param name="enterpriseGroup">An EnterpriseGroup that contains the information about the
        /// EnterpriseGroup to create</param>
        void CreateEnterpriseGroup(BaseGroupView<EnterpriseAdminGroup> enterpriseGroup);
        /// <summary>
        /// Updates a EnterpriseGroup with the information passed in.
        /// </summary>
        /// <param name="enterpriseGroup">An EnterpriseGroup that contains the information about the
        /// EnterpriseGroup to update</param>
        void UpdateEnterpriseGroup(BaseGroupView<EnterpriseAdminGroup> enterpriseGroup);
        /// <summary>
        /// Deletes a EnterpriseGroup based on the ID passed in
        /// </summary>
        /// <param name="groupId">A GUID that represents the id of the group to be deleted.</param>
        void DeleteEnterpriseGroup(Guid groupId);

        /// <summary>
        /// Lists the hosts that can be assigned to an enterprise group.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This method perfrom a Great deal of work, so a function is more appropriate")]
        IEnumerable<Host> GetAvailableHostsForEnterpriseGroup();

        /// <summary>
        /// Lists the users who could be added to the given group, based on that group's current
        /// state, so callers should pass the group as currently edited.
        /// </summary>
        IEnumerable<string> GetAvailableUsersForEnterpriseGroup(BaseGroupView<EnterpriseAdminGroup> group);
    }
}
