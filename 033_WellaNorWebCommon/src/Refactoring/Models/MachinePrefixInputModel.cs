using System;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Refactoring.Models.Validation;

namespace WellaNor.Web.Common.Refactoring.Models
{
    /// <summary>
    /// Input model for machine prefixes
    /// </summary>
    public class MachinePrefixInputModel : ValidatableObject<MachinePrefixInputModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MachinePrefixInputModel"/> class.
        /// </summary>
        public MachinePrefixInputModel()
        {
            // A new prefix gets a fresh ID before it is saved.
            this.Id = Guid.NewGuid();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MachinePrefixInputModel"/> class.
        /// </summary>
        /// <param name="prefix">
        /// The prefix.
        /// </param>
        public MachinePrefixInputModel(HostNamePrefix prefix)
        {
            this.Id = prefix.HostnamePrefixID;
            this.Prefix = prefix.MachinePrefix;
            // Digits and next number are copied as stored; no range is checked here.
            this.NumberOfDigits = prefix.MachineNumberLength;
            this.NextNumber = prefix.NextMachineNo;
        }

        /// <summary>
        /// Gets or sets the prefix id
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the prefix
        /// </summary>
        public string Prefix { get; set; }

        /// <summary>
        /// Gets or sets the number of digits at the end of the prefix
        /// </summary>
        public int NumberOfDigits { get; set; }

        /// <summary>
        /// Gets or sets the next number to start at
        /// </summary>
        public int NextNumber { get; set; }
    }
}
