namespace WellaNor.Web.Common.Refactoring.Models.Validation
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// Defines the contract implemented by validators of objects of the specified type
    /// </summary>
    /// <typeparam name="T">The type of the object to validate</typeparam>
    public interface IValidator<T> where T : class
    {
        /// <summary>
        /// Validates the specified object
        /// </summary>
        /// <param name="item">The item to validate</param>
        /// <returns>One or more validation errors</returns>
        IEnumerable<ValidationResult> Validate(T item);
    }
}
