/*
 * Holds a role delegation as an Id, a name and a list of delegate strings, with a view model that
 * adds nothing.
 */
namespace WellaNor.Web.Common.Refactoring.Models
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using Validation;

    public class RoleDelegationInputModel : ValidatableObject<RoleDelegationInputModel>
    {
        /// <summary>
        /// A new model gets a fresh Id and an empty, non-null delegate list, so callers can add
        /// delegates without a null check.
        /// </summary>
        public RoleDelegationInputModel()
        {
            Id = Guid.NewGuid();
            Delegates = new List<string>();
        }

        public Guid Id { get; set; }
        public string Name { get; set; }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public IList<string> Delegates { get; set; }
    }

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes are grouped by model type")]
    public class RoleDelegationViewModel : RoleDelegationInputModel
    {
        public RoleDelegationViewModel()
        {
        }
    }
}
