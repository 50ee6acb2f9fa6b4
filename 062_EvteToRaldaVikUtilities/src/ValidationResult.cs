/*
 * Holds the outcome of one validation check as a status code with an optional message and
 * technical detail, which are set only through constructors. Success is one shared instance, and
 * IsSuccessful compares against that instance.
 */
namespace EvteTo.RaldaVik.Utilities
{
    using System;

    public class ValidationResult
    {
        public ValidationResult()
        {
        }

        public ValidationResult(ValidationStatusCode code)
            : this(code, null, null)
        {            
        }

        public ValidationResult(ValidationStatusCode code, string message)
            : this(code, message, null)
        {            
        }

        public ValidationResult(ValidationStatusCode code, string message, string technicalInformation)
        {
            StatusCode = code;
            Message = message;
            TechnicalInformation = technicalInformation;            
        }

        public static ValidationResult Success
        {
            get
            {
                return SuccessfulValidationResult.Instance;
            }
        }

        public bool IsSuccessful
        {
            get
            {
                // No Equals override is shown, so this is reference equality. As a result, new
                // ValidationResult(ValidationStatusCode.Success) still reports false.
                return Equals(Success);
            }
        }

        public string Message { get; private set; }

        public ValidationStatusCode StatusCode { get; private set; }

        public string TechnicalInformation { get; private set; }

        private sealed class SuccessfulValidationResult : ValidationResult
        {
            /// <summary>
            /// Lazy's default thread-safe mode creates exactly one instance, even when threads
            /// reach it concurrently.
            /// </summary>
            private static readonly Lazy<SuccessfulValidationResult> lazy = new Lazy<SuccessfulValidationResult>(() => new SuccessfulValidationResult());

            /// <summary>
            /// The constructor is private, so Instance is the only way to obtain this object.
            /// </summary>
            private SuccessfulValidationResult()
                : base(ValidationStatusCode.Success)
            {

            }

            public static SuccessfulValidationResult Instance 
            { 
                get { return lazy.Value; }
            }
        }
    }
}
