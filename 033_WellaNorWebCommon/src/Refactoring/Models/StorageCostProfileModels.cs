using System;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Refactoring.Models.Validation;

namespace WellaNor.Web.Common.Refactoring.Models
{
    /// <summary>
    /// Provides a model object for description and display states for a <see cref="StorageCostProfile"/>.
    /// </summary>
    public class StorageCostProfileInputModel : ValidatableObject<StorageCostProfileInputModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StorageCostProfileInputModel"/> class.
        /// </summary>
        public StorageCostProfileInputModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StorageCostProfileInputModel"/> class.
        /// </summary>
        /// <param name="storageCostProfile">The data source from which the model will be initialized.</param>
        internal StorageCostProfileInputModel(StorageCostProfile storageCostProfile)
        {
            // Rejected early so a null source fails with a named argument instead of a
            // NullReferenceException on the first field.
            if (storageCostProfile == null)
            {
                throw new ArgumentNullException("storageCostProfile");
            }

            Id = storageCostProfile.Id;
            Name = storageCostProfile.Name;
            Description = storageCostProfile.Description;
            // The entity's DiskCost is exposed under the name StorageCost.
            StorageCost = storageCostProfile.DiskCost;
        }

        /// <summary>
        /// Gets or sets the unique identifier.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the storage cost.
        /// </summary>
        public decimal StorageCost { get; set; }
    }

    /// <summary>
    /// Provides a model object for details and display within a list of <see cref="StorageCostProfile"/>.
    /// </summary>
    public class StorageCostProfileViewModel : StorageCostProfileInputModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StorageCostProfileViewModel"/> class.
        /// </summary>
        public StorageCostProfileViewModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StorageCostProfileViewModel"/> class.
        /// </summary>
        /// <param name="storageCostProfile">The data source from which the model will be initialized.</param>
        internal StorageCostProfileViewModel(StorageCostProfile storageCostProfile)
            : base(storageCostProfile)
        {
            // Runs after the base constructor has checked for null, so HostToStorages is read only
            // from a non-null profile.
            if (storageCostProfile.HostToStorages.Any())
            {
                // HostToStoragesCount stays null rather than 0 when no host uses this storage
                // cost.
                HostToStoragesCount = storageCostProfile.HostToStorages.Count();
            }
        }

        /// <summary>
        /// Gets the number of hosts associated with this storage cost.
        /// </summary>
        public int? HostToStoragesCount { get; private set; }
    }
}
