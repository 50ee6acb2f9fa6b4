namespace WellaNor.Web.Common.Refactoring.Models.Validation
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// Endpoint Validator
    /// </summary>
    /// <typeparam name="T">EndpintInputModel</typeparam>
    public class EndpointValidator<T> : IValidator<T> where T : EndpointInputModel
    {
        /// <summary>
        /// Validates the given item is correct and returns enumerable list of validation errors
        /// </summary>
        /// <param name="item">Item of type T to validate</param>
        /// <returns>IEnumerable of ValidationResults</returns>
        public virtual IEnumerable<ValidationResult> Validate(T item)
        {
            // Collects every failure eagerly instead of stopping at the first, so the caller sees
            // all messages at once.
            var results = new List<ValidationResult>();

            if (string.IsNullOrWhiteSpace(item.Name))
            {
                results.Add(new ValidationResult(ValidationResources.Endpoint_Name_Required));
            }

            if (string.IsNullOrWhiteSpace(item.Address))
            {
                results.Add(new ValidationResult(ValidationResources.Endpoint_Address_Required));
            }

            // A credential must be chosen; an unset CredentialId fails, though any value present
            // passes.
            if (!item.CredentialId.HasValue)
            {
                results.Add(new ValidationResult(ValidationResources.Endpoint_Credential_Required));
            }

            // A null Properties list is treated as no custom properties, and each property adds
            // its own results.
            if (item.Properties != null)
            {
                foreach (var propertyResult in item.Properties)
                {
                    results.AddRange(propertyResult.Validate());
                }
            }

            return results;
        }
    }
}
