using System;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Refactoring.Models.Validation;

namespace WellaNor.Web.Common.Refactoring.Models
{
    /// <summary>
    /// Provides a model object for creating or updating a <see cref="CostProfile"/>.
    /// </summary>
    public class CostProfileInputModel : ValidatableObject<CostProfileInputModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CostProfileInputModel"/> class.
        /// </summary>
        public CostProfileInputModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CostProfileInputModel"/> class.
        /// </summary>
        /// <param name="costProfile">The data source from which the model will be initialized.</param>
        internal CostProfileInputModel(CostProfile costProfile)
        {
            if (costProfile == null)
            {
                throw new ArgumentNullException("costProfile");
            }

            Id = costProfile.CostProfileID;
            Name = costProfile.CostProfileName;
            Description = costProfile.CostProfileDescription;
            CpuCost = costProfile.CpuCost;
            MemoryCost = costProfile.MemoryCost;
            // The entity's DiskCost is exposed under the name StorageCost.
            StorageCost = costProfile.DiskCost;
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
        /// Gets or sets the daily cost per CPU.
        /// </summary>
        public decimal CpuCost { get; set; }

        /// <summary>
        /// Gets or sets the daily cost per GB of memory.
        /// </summary>
        public decimal MemoryCost { get; set; }

        /// <summary>
        /// Gets or sets the daily cost per GB of storage.
        /// </summary>
        public decimal StorageCost { get; set; }
    }
}
