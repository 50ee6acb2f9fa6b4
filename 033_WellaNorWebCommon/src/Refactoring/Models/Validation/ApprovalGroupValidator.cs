/*
 * Checks an approval group input model and gathers every problem found instead of stopping at the
 * first. The base group checks run first, then the email address, the approvers, and the role
 * delegates (through one shared UserAttribute). A database query comes last, rejecting a name that
 * another type 1 group already uses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Refactoring.Models.Validation
{
    using WellaNor.Web.Common.Refactoring.Repositories;

    /// <summary>
    /// Provides validation for instances of ApprovalGroupInputModel.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ApprovalGroupValidator<T> : GroupValidator<T>, IValidator<T> where T : ApprovalGroupInputModel
    {
        /// <summary>
        /// Used to open a new unit of work on each Validate call, only for the name lookup.
        /// </summary>
        private readonly IUnitOfWorkFactory unitOfWorkFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="ApprovalGroupValidator&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="unitOfWorkFactory">IUnitOfWorkFactory</param>
        public ApprovalGroupValidator(IUnitOfWorkFactory unitOfWorkFactory)
        {
            this.unitOfWorkFactory = unitOfWorkFactory;
        }

        /// <summary>
        /// Validates an instance of the ApprovalGroup input model for approval group editing.
        /// </summary>
        /// <param name="item">Instance of the ApprovalGroup input model.</param>
        /// <returns>IEnumerable of validation results.</returns>
        public override IEnumerable<ValidationResult> Validate(T item)
        {
            // Converted to a list so that the checks below can append to the base results.
            var ret = base.Validate(item).ToList();

            if (string.IsNullOrWhiteSpace(item.EmailAddress))
            {
                ret.Add(new ValidationResult(ValidationResources.ApprovalGroup_Email_Required));
            }

            // This check runs even when the required check failed, so one address can add both
            // messages.
            var emailAddress = new EmailAddressAttribute();
            if (!emailAddress.IsValid(item.EmailAddress))
            {
                ret.Add(new ValidationResult(ValidationResources.ApprovalGroup_Email_Invalid));
            }

            if (item.Approvers == null || !item.Approvers.Any())
            {
                ret.Add(new ValidationResult(ValidationResources.ApprovalGroup_Approvers_Required));
            }

            var users = new UserAttribute();

            // Runs even when Approvers is null or empty, alongside the required message.
            if (!users.IsValid(item.Approvers))
            {
                ret.Add(
                    new ValidationResult(
                        users.FormatInvalidUsersMessage(ValidationResources.ApprovalGroup_Approvers_Invalid)));
            }

            // If RoleDelegates is null, both delegate checks are skipped without an error.
            if (item.RoleDelegates != null)
            {
                // Distinct means each owner name is checked once; for example, names a, a and b
                // give [a, b].
                var delegateUsers =
                    item.RoleDelegates.Select(rd => rd.Name).Distinct().ToList();

                if (!users.IsValid(delegateUsers))
                {
                    ret.Add(
                        new ValidationResult(
                            users.FormatInvalidUsersMessage(ValidationResources.ApprovalGroup_RoleDelegateUsers_Invalid)));
                }

                // Flattens the delegate lists of every entry and removes duplicates that appear
                // across entries.
                var delegates =
                    item.RoleDelegates.SelectMany(rd => rd.Delegates).Distinct().ToList();

                if (!users.IsValid(delegates))
                {
                    ret.Add(
                        new ValidationResult(
                            users.FormatInvalidUsersMessage(
                                ValidationResources.ApprovalGroup_RoleDelegateDelegates_Invalid)));
                }
            }
            
            using (var uow = unitOfWorkFactory.CreateUnitOfWork())
            {
                // Excluding item.Id lets a group keep its own name on edit. If group 5 is saved as
                // "X" and row 7 of type 1 is also "X", the name is rejected.
                if (uow.GetRepository<ProvisioningGroup>().GetQueryable().Where(
                    group =>
                        group.GroupName == item.Name && group.GroupID != item.Id && group.GroupType == 1).Count()
                    > 0)
                {
                    ret.Add(new ValidationResult(ValidationResources.Group_Name_AlreadyInUse));
                }
            }

            // An empty list means the model passed.
            return ret;
        }
    }
}
