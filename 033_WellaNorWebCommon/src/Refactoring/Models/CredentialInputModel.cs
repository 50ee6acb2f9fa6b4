using System;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Refactoring.Models.Validation;

namespace WellaNor.Web.Common.Refactoring.Models
{
    /// <summary>
    /// Provides a model object for creating or updating a <see cref="ConnectionCredential"/>.
    /// </summary>
    public class CredentialInputModel : ValidatableObject<CredentialInputModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CredentialInputModel"/> class.
        /// </summary>
        public CredentialInputModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CredentialInputModel"/> class. The stored
        /// password is encrypted and is not carried into the model.
        /// </summary>
        /// <param name="credential">The data source from which the model will be initialized.</param>
        internal CredentialInputModel(ConnectionCredential credential)
        {
            if (credential == null)
            {
                throw new ArgumentNullException("credential");
            }

            Id = credential.CredentialID;
            Name = credential.CredentialName;
            Description = credential.CredentialDescription;
            UserName = credential.UserName;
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
        /// Gets or sets the user name.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets the password, in plain text; it is encrypted when saved.
        /// </summary>
        public string Password { get; set; }
    }
}
