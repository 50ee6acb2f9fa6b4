/*
 * Checks a machine prefix input model. It yields one result when the prefix is null, empty or
 * whitespace, and another when NumberOfDigits is zero or negative, so one item can get both.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace WellaNor.Web.Common.Refactoring.Models.Validation
{
    public class MachinePrefixValidator<T> : IValidator<T> where T : MachinePrefixInputModel
    {
        /// <inheritdoc />
        public IEnumerable<ValidationResult> Validate(T item)
        {
            if (string.IsNullOrWhiteSpace(item.Prefix))
            {
                yield return new ValidationResult(
                    ValidationResources.MachinePrefix_Name_Required);
            }

            if (item.NumberOfDigits <= 0)
            {
                yield return new ValidationResult(
                                "The number of digits must be greater than zero.");
            }
        }
    }
}
