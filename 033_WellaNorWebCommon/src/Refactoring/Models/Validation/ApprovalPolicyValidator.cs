/*
 * Validates approval policy input by requiring a non-blank name and rejecting a name already used
 * by another stored policy. Results are produced lazily through yield. The unit of work is
 * therefore opened only when a caller enumerates the results, and is disposed when enumeration
 * ends.
 */
namespace WellaNor.Web.Common.Refactoring.Models.Validation
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using WellaNor.ManagementModel;
    using WellaNor.Repository;
    using Repositories;

    public class ApprovalPolicyValidator<T> : IValidator<T>
        where T : ApprovalPolicyInputModel
    {
        private readonly IUnitOfWorkFactory unitOfWorkFactory;

        public ApprovalPolicyValidator(IUnitOfWorkFactory unitOfWorkFactory)
        {
            this.unitOfWorkFactory = unitOfWorkFactory;
        }

        public virtual IEnumerable<ValidationResult> Validate(T item)
        {
            if (string.IsNullOrWhiteSpace(item.Name))
            {
                yield return new ValidationResult(ValidationResources.ApprovalPolicy_Name_Required);
            }

            // The lookup still runs after the required-name result, so a blank name can yield both
            // results.
            using (var unitOfWork = this.unitOfWorkFactory.CreateUnitOfWork())
            {
                var isNameUsed =
                    unitOfWork.GetRepository<ApprovalPolicy>()
                        .GetQueryable()
                        .Where(pol => pol.PolicyName == item.Name && pol.PolicyId != item.Id)
                        .Count() > 0;
                if (isNameUsed)
                {
                    yield return new ValidationResult(ValidationResources.ApprovalPolicy_Name_AlreadyInUse);
                }
            }
        }
    }
}
