namespace WellaNor.Web.Common.Refactoring.Models.Validation
{


    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;

    using WellaNor.ManagementModel;
    using WellaNor.Web.Common.Refactoring.Repositories;

    /// <summary>
    /// CostProfile Validator
    /// </summary>
    /// <typeparam name="T">CostProfileInputModel Interface</typeparam>
    public class CostProfileValidator<T> : IValidator<T> where T : CostProfileInputModel
    {
        private readonly IUnitOfWorkFactory unitOfWorkFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="CostProfileValidator&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="unitOfWorkFactory">The UOW Factory</param>
        public CostProfileValidator(IUnitOfWorkFactory unitOfWorkFactory)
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
            // Validation is deferred: nothing runs, including the database query below, until the
            // caller enumerates the results, and every enumeration repeats the query.
            if (string.IsNullOrWhiteSpace(item.Name))
            {
                yield return new ValidationResult(ValidationResources.CostProfile_Name_Required);
            }

            if (item.CpuCost < 0)
            {
                yield return new ValidationResult(ValidationResources.CostProfile_CpuCost_GreaterThanEqualZero);
            }

            if (item.MemoryCost < 0)
            {
                yield return new ValidationResult(ValidationResources.CostProfile_MemoryCost_GreaterThanEqualZero);
            }

            if (item.StorageCost < 0)
            {
                yield return new ValidationResult(ValidationResources.CostProfile_StorageCost_GreaterThanEqualZero);
            }

            // The unit of work is disposed when enumeration finishes or the caller stops early, so
            // each enumeration opens its own.
            using (var unitOfWork = this.unitOfWorkFactory.CreateUnitOfWork())
            {
                // Excluding the item's own Id lets an existing profile be saved under its
                // unchanged name; a new item whose Id matches no stored record is checked against
                // all profiles.
                var costProfileList = unitOfWork
                    .GetRepository<CostProfile>()
                    .GetQueryable()
                    .Where(cp => cp.CostProfileName == item.Name && cp.CostProfileID != item.Id)
                    .Count();

                // The name check still runs when Name is blank, so a blank name can yield both the
                // required and the in-use messages.
                if (costProfileList > 0)
                {
                    yield return new ValidationResult(ValidationResources.CostProfile_Name_AlreadyInUse);
                }
            }
        }
    }
}
