/*
 * Checks an Amazon endpoint input model and returns every failure found, not just the first. It
 * overrides the general endpoint validator, repeating its name, credential and property checks but
 * not its address check, and adds proxy checks.
 */
namespace WellaNor.Web.Common.Refactoring.Models.Validation
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Amazon Endpoint Validator
    /// </summary>
    /// <typeparam name="T">Amazon EndpointInputModel</typeparam>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes are grouped by model type")]
    public class AmazonEndpointValidator<T> : EndpointValidator<T>, IValidator<T> where T : AmazonEndpointInputModel
    {
        /// <summary>
        /// Validates the given item is correct and returns enumerable list of validation errors
        /// </summary>
        /// <param name="item">Item of type T to validate</param>
        /// <returns>IEnumerable of ValidationResults</returns>
        public override IEnumerable<ValidationResult> Validate(T item)
        {
            // Errors are gathered into a list, so every check runs before the method returns.
            var results = new List<ValidationResult>();

            if (string.IsNullOrWhiteSpace(item.Name))
            {
                results.Add(new ValidationResult(ValidationResources.Endpoint_Name_Required));
            }

            if (!item.CredentialId.HasValue)
            {
                results.Add(new ValidationResult(ValidationResources.Endpoint_Credential_Required));
            }

            // A null property collection is skipped; each property validates itself, and all its
            // results are appended.
            if (item.Properties != null)
            {
                foreach (var propertyResult in item.Properties)
                {
                    results.AddRange(propertyResult.Validate());
                }
            }

            // Proxy address and port are required only when the proxy flag is set, and both errors
            // can be reported together.
            if (item.IsProxyServerUsed)
            {
                if (string.IsNullOrWhiteSpace(item.ProxyAddress))
                {
                    results.Add(new ValidationResult(ValidationResources.AmazonEndpoint_ProxyAddress_Required));
                }

                if (string.IsNullOrWhiteSpace(item.ProxyPort))
                {
                    results.Add(new ValidationResult(ValidationResources.AmazonEndpoint_ProxyPort_Required));
                }
            }

            // An empty list means the item passed validation.
            return results;
        }
    }
}
