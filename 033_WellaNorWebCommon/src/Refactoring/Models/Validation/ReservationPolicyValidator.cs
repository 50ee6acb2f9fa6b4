/*
 * Validators for host and storage reservation policy input models. Each yields a result when the
 * name is missing and another when a different policy already uses the same name. The duplicate
 * check opens a unit of work from the injected factory and counts matching rows through that
 * repository's queryable. Because Validate is an iterator, nothing runs until the results are
 * enumerated, and the database is queried only once enumeration passes the name check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Refactoring.Repositories;

namespace WellaNor.Web.Common.Refactoring.Models.Validation
{
    public class ReservationPolicyValidator<T> : IValidator<T> where T : ReservationPolicyInputModel
    {
        private readonly IUnitOfWorkFactory unitOfWorkFactory;

        public ReservationPolicyValidator(IUnitOfWorkFactory unitOfWorkFactory)
        {
            this.unitOfWorkFactory = unitOfWorkFactory;
        }

        /// <inheritdoc />
        public virtual IEnumerable<ValidationResult> Validate(T item)
        {
            if (string.IsNullOrWhiteSpace(item.Name))
                yield return new ValidationResult(ValidationResources.ReservationPolicy_Name_Required);

            // The unit of work is disposed when the iterator finishes, or when a foreach over the
            // results stops early.
            using (IUnitOfWork unitOfWork = unitOfWorkFactory.CreateUnitOfWork())
            {
                // Leaving out the item's own Id stops an edited policy that keeps its name from
                // counting as its own duplicate; a blank name still reaches this query.
                int count =
                    unitOfWork.GetRepository<HostReservationPolicy>()
                              .GetQueryable()
                              .Where(pol => pol.name == item.Name && pol.id != item.Id)
                              .Count();

                if (count > 0)
                    yield return new ValidationResult(ValidationResources.ReservationPolicy_Name_AlreadyInUse);
            }
        }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules", 
        "SA1402:FileMayOnlyContainASingleClass", 
        Justification = "Classes are grouped by model type")]
    public class StorageReservationPolicyValidator<T> : IValidator<T>
        where T : StorageReservationPolicyInputModel
    {
        private readonly IUnitOfWorkFactory unitOfWorkFactory;

        public StorageReservationPolicyValidator(IUnitOfWorkFactory unitOfWorkFactory)
        {
            this.unitOfWorkFactory = unitOfWorkFactory;
        }

        /// <inheritdoc />
        public virtual IEnumerable<ValidationResult> Validate(T item)
        {
            if (string.IsNullOrWhiteSpace(item.Name))
                yield return new ValidationResult(ValidationResources.ReservationPolicy_Name_Required);

            using (IUnitOfWork unitOfWork = unitOfWorkFactory.CreateUnitOfWork())
            {
                // This uses the same rule as the host policy check, but excludes the item by
                // HostStorageReservationPolicyID.
                int count =
                    unitOfWork.GetRepository<HostStorageReservationPolicy>()
                        .GetQueryable()
                        .Where(pol => pol.Name == item.Name && pol.HostStorageReservationPolicyID != item.Id)
                        .Count();

                if (count > 0)
                    yield return new ValidationResult(ValidationResources.ReservationPolicy_Name_AlreadyInUse);
            }
        }
    }
}
