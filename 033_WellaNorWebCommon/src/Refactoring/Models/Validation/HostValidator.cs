namespace WellaNor.Web.Common.Refactoring.Models.Validation
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using WellaNor.ManagementModel;
    using WellaNor.Web.Common.Refactoring.Repositories;

    /// <summary>
    /// Provides validation for instances of the HostInputModel.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class HostValidator<T> : IValidator<T> where T : HostInputModel
    {
        private readonly IUnitOfWorkFactory unitOfWorkFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="HostValidator&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="unitOfWorkFactory">IUnitOfWorkFactory</param>
        public HostValidator(IUnitOfWorkFactory unitOfWorkFactory)
        {
            this.unitOfWorkFactory = unitOfWorkFactory;
        }

        /// <summary>
        /// Validates an instance of the HostInputModel.
        /// </summary>
        /// <param name="item">Instance of the HostInputModel.</param>
        /// <returns>IEnumerable of validation results.</returns>
        public virtual IEnumerable<ValidationResult> Validate(T item)
        {
            // Because this is an iterator, nothing runs until the caller enumerates, and the
            // database is queried at that point.
            if (string.IsNullOrWhiteSpace(item.Name))
            {
                yield return new ValidationResult(ValidationResources.Host_Name_Required);
            }

            // The name query still runs when the name is empty, so a blank name can also match an
            // existing blank host name.
            using (var uow = this.unitOfWorkFactory.CreateUnitOfWork())
            {
                // The host being edited is skipped by its Id, so saving it without renaming does
                // not report the name as taken.
                if (uow.GetRepository<Host>().GetQueryable().Where(host => host.HostName == item.Name && host.HostID != item.Id).
                        Count() > 0)
                {
                    yield return new ValidationResult(ValidationResources.Host_Name_AlreadyInUse);
                }
            }
        }
    }

    /// <summary>
    /// Provides validation for instances of the VirtualHostInputModel.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes are grouped by model type")]
    public class VirtualHostValidator<T> : HostValidator<T>, IValidator<T> where T : VirtualHostInputModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualHostValidator&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="unitOfWorkFactory">IUnitOfWorkFactory</param>
        public VirtualHostValidator(IUnitOfWorkFactory unitOfWorkFactory) : base(unitOfWorkFactory)
        {
        }

        /// <summary>
        /// Validates an instance of the HostInputModel.
        /// </summary>
        /// <param name="item">Instance of the HostInputModel.</param>
        /// <returns>IEnumerable of validation results.</returns>
        public override IEnumerable<ValidationResult> Validate(T item)
        {
            // The base results are materialized so the agent check can be appended, and this makes
            // the deferred base query run right here.
            var ret = base.Validate(item).ToList();

            if (!item.AgentId.HasValue)
            {
                ret.Add(new ValidationResult(ValidationResources.VirtualHost_Agent_Required));
            }

            return ret;
        }
    }
}
