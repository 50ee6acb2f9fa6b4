using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.Common.Services
{
    /// <summary>
    /// IApprovalService provides functionaliy for creating updating and deleting approval
    /// polcies and approval groups
    /// </summary>
    public interface IApprovalService
    {
        /// <summary>
        /// Returns a list of <see cref="ApprovalGroupView"/> objects.
        /// </summary>
        /// <returns>A list of <see cref="ApprovalGroupView"/> objects</returns>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This method perfrom a Great deal of work, so a function is more appropriate")]
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Generic usage for sorting")]
        IServerBackedCollection<ApprovalGroupView> GetAllApprovalGroups();

        /// <summary>
        /// Retreives a single <see cref="ApprovalGroupView"/> based on the id passed in
        /// </summary>
        /// <param name="groupId">A <see cref="Guid"/> that identifies the group to request</param>
        /// <returns>The <see cref="ApprovalGroupView"/> that was requested</returns>
        ApprovalGroupView GetApprovalGroup(Guid? groupId, bool isAdvancedApprovalEnabled);

        /// <summary>
        /// Creates a new approval group based on the information passed in
        /// </summary>
        /// <param name="approvalGroup"><see cref="ApprovalGroupView"/> that contains 
        /// the information about the approval group</param>
        void CreateApprovalGroup(ApprovalGroupView approvalGroup, bool isAdvancedApprovalEnabled);

        /// <summary>
        /// Updates an approval group with the information passed in.
        /// </summary>
        /// <param name="approvalGroup"><see cref="ApprovalGroupView"/> that contains 
        /// the information about the approval group to update</param>
        void UpdateApprovalGroup(ApprovalGroupView approvalGroup, bool isAdvancedApprovalEnabled);

        /// <summary>
        /// Deletes an approval group based on the ID passed in
        /// </summary>
        /// <param name="groupId">A <see cref="Guid"></see> that represents the id of the group 
        /// to be deleted.</param>
        void DeleteApprovalGroup(Guid groupId, bool isAdvancedApprovalEnabled);

        /// <summary>
        /// Returns a list of strings representing the users that can be group managers for 
        /// the approval group based on the information passed in.
        /// </summary>
        /// <param name="group">An <see cref="ApprovalGroupView"/> based on the information
        /// supplied by the user.
        /// </param>
        /// <returns>A list of strings representing the users that can be group managers
        /// for the approval group based on the information passed in</returns>
        IEnumerable<string> GetAvailableGroupManagersForApprovalGroup(ApprovalGroupView group);

        /// <summary>
        /// Returns a list of <see cref="ApprovalPolicyView"/> objects.
        /// </summary>
        /// <returns>A list of <see cref="ApprovalPolicyView"/> objects</returns>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This method perfrom a Great deal of work, so a function is more appropriate")]
        IServerBackedCollection<ApprovalPolicyView> GetAllApprovalPolicies();

        /// <summary>
        /// Retreives a single <see cref="ApprovalPolicyView"/> based on the id passed in
        /// </summary>
        /// <param name="policyId">A <see cref="Guid"/> that identifies the policy to request</param>
        /// <returns>The <see cref="ApprovalPolicyView"/> that was requested</returns>
        ApprovalPolicyView GetApprovalPolicy(Guid? policyId);

        /// <summary>
        /// Creates a new approval policy based on the information passed in
        /// </summary>
        /// <param name="approvalPolicy"><see cref="ApprovalPolicyView"/> that contains 
        /// the information about the approval policy</param>
        void CreateApprovalPolicy(ApprovalPolicyView approvalPolicy);

        /// <summary>
        /// Updates an approval policy with the information passed in.
        /// </summary>
        /// <param name="approvalPolicy"><see cref="ApprovalPolicyView"/> that contains 
        /// the information about the approval policy to update</param>
        void UpdateApprovalPolicy(ApprovalPolicyView approvalPolicy);

        /// <summary>
        /// Deletes an approval policy based on the ID passed in
        /// </summary>
        /// <param name="policyId">A <see cref="Guid"></see> that represents the id of the policy 
        /// to be deleted.</param>
        void DeleteApprovalPolicy(Guid policyId);

        /// <summary>
        /// Returns the approval groups that can be selected for a policy.
        /// </summary>
        /// <returns>A list of approval groups</returns>
        IEnumerable<ProvisioningGroup> GetAvailableApprovalGroupsForPolicy(bool isAdvancedApprovalEnabled);
    }
}
