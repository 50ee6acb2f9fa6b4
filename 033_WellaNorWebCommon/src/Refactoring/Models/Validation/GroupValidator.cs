namespace WellaNor.Web.Common.Refactoring.Models.Validation
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// Group Validator
    /// </summary>
    /// <typeparam name="T">GroupInputModel</typeparam>
    public class GroupValidator<T> : IValidator<T> where T : GroupInputModel
    {
        /// <summary>
        /// Validates the given item is correct and returns enumerable list of validation errors
        /// </summary>
        /// <param name="item">Item of type T to validate</param>
        /// <returns>IEnumerable of ValidationResults</returns>
        public virtual IEnumerable<ValidationResult> Validate(T item)
        {
            var results = new List<ValidationResult>();

            // IsNullOrEmpty lets a whitespace-only name through, unlike the other validators.
            if (string.IsNullOrEmpty(item.Name))
            {
                results.Add(new ValidationResult(ValidationResources.Group_Name_Required));
            }

            // Properties is enumerated without a null check, so a null list throws rather than
            // yielding results.
            foreach (var propertyResult in item.Properties)
            {
                results.AddRange(propertyResult.Validate());
            }

            return results;
        }
    }
}
