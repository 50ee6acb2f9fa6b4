using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using CommonServiceLocator;

namespace WellaNor.Web.Common.Refactoring.Models.Validation
{
    /// <summary>
    /// Base class that allows derived models to be validated using service locator infrastructure.
    /// </summary>
    /// <typeparam name="T">The validatable model</typeparam>
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Validatable")]
    public abstract class ValidatableObject<T> : IValidatableObject where T : class
    {
        /// <summary>
        /// Validates the model instance.
        /// </summary>
        /// <returns>The validation results</returns>
        public IEnumerable<ValidationResult> Validate()
        {
            return Validate(new ValidationContext(this, null, null));
        }

        /// <summary>
        /// Validates the model instance.
        /// </summary>
        /// <param name="validationContext">The validation context</param>
        /// <returns>The validation results</returns>
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            try
            {
                // The validator is looked up by the runtime type, so a derived model such as a
                // view model resolves IValidator of its own type, not of T.
                var validatorType = typeof(IValidator<>).MakeGenericType(new[] { GetType() });

                var validator = ServiceLocator.Current.GetInstance(validatorType);

                // Validate is invoked through reflection because the closed validator type is only
                // known at runtime.
                var method = validatorType.InvokeMember(
                    "Validate",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null,
                    validator,
                    new object[] { this },
                    System.Globalization.CultureInfo.InvariantCulture);

                // A result that is not an IEnumerable of ValidationResult comes back as null
                // rather than throwing.
                return method as IEnumerable<ValidationResult>;
            }
            catch (ActivationException)
            {
                // With no validator registered for the type, validation passes with an empty
                // result list.
                return new List<ValidationResult>();
            }
        }
    }
}
