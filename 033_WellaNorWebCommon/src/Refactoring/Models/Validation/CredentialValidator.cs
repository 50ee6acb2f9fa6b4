namespace WellaNor.Web.Common.Refactoring.Models.Validation
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;

    using WellaNor.ManagementModel;
    using WellaNor.Web.Common.Refactoring.Repositories;

    /// <summary>
    /// Credential Validator
    /// </summary>
    /// <typeparam name="T">Credential Input Model</typeparam>
    public class CredentialValidator<T> : IValidator<T> where T : CredentialInputModel
    {
        private readonly IUnitOfWorkFactory unitOfWorkFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="CredentialValidator&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="unitOfWorkFactory">The UOW Factory</param>
        public CredentialValidator(IUnitOfWorkFactory unitOfWorkFactory)
        {
            this.unitOfWorkFactory = unitOfWorkFactory;
        }

        /// <summary>
        /// Validates the given item is correct and returns enumerable list of validation errors
        /// </summary>
        /// <param name="item">Item of type T to validate</param>
        /// <returns>IEnumerable of ValidationResults</returns>
        public IEnumerable<ValidationResult> Validate(T item)
        {
            // Checks run in order and are yielded lazily; all three required-field messages can
            // appear together with the duplicate-name message.
            if (string.IsNullOrWhiteSpace(item.Name))
            {
                yield return new ValidationResult(ValidationResources.Credential_Name_Required);
            }

            if (string.IsNullOrWhiteSpace(item.UserName))
            {
                yield return new ValidationResult(ValidationResources.Credential_UserName_Required);
            }

            // Whitespace-only passwords count as missing.
            if (string.IsNullOrWhiteSpace(item.Password))
            {
                yield return new ValidationResult(ValidationResources.Credential_Password_Required);
            }

            using (var unitOfWork = this.unitOfWorkFactory.CreateUnitOfWork())
            {
                // The record with the item's own Id is left out of the count, so editing a
                // credential without renaming it is allowed.
                var credentialCount = unitOfWork
                    .GetRepository<ConnectionCredential>()
                    .GetQueryable()
                    .Where(cred => cred.CredentialName == item.Name && cred.CredentialID != item.Id)
                    .Count();

                // Any count above zero means another stored credential already holds this name.
                if (credentialCount > 0)
                {
                    yield return new ValidationResult(ValidationResources.Credential_Name_AlreadyInUse);
                }
            }
        }
    }
}
