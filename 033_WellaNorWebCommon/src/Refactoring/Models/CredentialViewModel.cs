using System;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Refactoring.Models.Validation;

namespace WellaNor.Web.Common.Refactoring.Models
{
	/// <summary>
	/// Provides a model object for details and display within a list of <see cref="ConnectionCredential"/>.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes are grouped by model type")]
	public class CredentialViewModel : CredentialInputModel
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="CredentialViewModel"/> class.
        /// </summary>
        public CredentialViewModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CredentialViewModel"/> class.
        /// </summary>
        /// <param name="credential">The data source from which the model will be initialized.</param>
        internal CredentialViewModel(ConnectionCredential credential)
            : base(credential)
        {
            // EndpointCount stays null rather than 0 when no endpoint uses the credential,
            // matching the other count properties.
            if (credential.ManagementEndpoints.Any())
            {
                EndpointCount = credential.ManagementEndpoints.Count();
            }
        }

        /// <summary>
        /// Gets the number of endpoints using this Credential.
        /// </summary>
        public int? EndpointCount { get; private set; }
	}
}
