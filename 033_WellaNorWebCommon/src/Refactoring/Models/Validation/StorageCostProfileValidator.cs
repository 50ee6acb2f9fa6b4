namespace WellaNor.Web.Common.Refactoring.Models.Validation
{


    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Diagnostics.CodeAnalysis;

    using WellaNor.ManagementModel;
    using WellaNor.Web.Common.Refactoring.Repositories;

    /// <summary>
    /// StorageCostProfile Validator
    /// </summary>
    /// <typeparam name="T">StorageCostProfileInputModel</typeparam>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes are grouped by model type")]
    public class StorageCostProfileValidator<T> : IValidator<T> where T : StorageCostProfileInputModel
    {
        private readonly IUnitOfWorkFactory unitOfWorkFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="StorageCostProfileValidator&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="unitOfWorkFactory">The UOW Factory</param>
        public StorageCostProfileValidator(IUnitOfWorkFactory unitOfWorkFactory)
        {
            this.unitOfWorkFactory = unitOfWorkFactory;
        }

        /// <summary>
        /// Validates the given item is correct and returns enumerable list of validation errors
        /// </summary>
        /// <param name="item">Item of type T to validate</param>
        /// <returns>IEnumerable of ValidationResults</returns>
        public virtual IEnumerable<ValidationResult> Validate(T item)
        {
            // Results are produced lazily; the repository query only runs once the caller
            // enumerates past the cost check.
            if (string.IsNullOrWhiteSpace(item.Name))
            {
                yield return new ValidationResult(ValidationResources.CostProfile_Name_Required);
            }

            // Zero is an accepted storage cost; only values below zero are flagged.
            if (item.StorageCost < 0)
            {
                yield return new ValidationResult(ValidationResources.CostProfile_StorageCost_GreaterThanEqualZero);
            }

            using (var unitOfWork = this.unitOfWorkFactory.CreateUnitOfWork())
            {
                // Matches on Name while skipping the record with the same Id, so re-saving a
                // profile under its own name passes.
                var costProfileList = unitOfWork
                    .GetRepository<StorageCostProfile>()
                    .GetQueryable()
                    .Where(cp => cp.Name == item.Name && cp.Id != item.Id)
                    .Count();

                // Reuses the cost profile in-use message, so storage profiles report duplicates
                // with the same wording.
                if (costProfileList > 0)
                {
                    yield return new ValidationResult(ValidationResources.CostProfile_Name_AlreadyInUse);
                }
            }
        }
    }
}
