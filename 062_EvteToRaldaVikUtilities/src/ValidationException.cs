/*
 * Wraps a collection of failed validation results in an exception. When results are present, their
 * messages replace the plain message, and ToString appends one detail block per result. Only the
 * base exception data takes part in serialization.
 */
namespace EvteTo.RaldaVik.Utilities
{
    using System;
    using System.Linq;
    using System.Runtime.Serialization;

    [Serializable]
    public class ValidationException : Exception
    {
        public ValidationException()
        {
        }

        /// <summary>
        /// No message is passed to the base here, so the Message override has to build the text
        /// from the results.
        /// </summary>
        public ValidationException(NegativeValidationResultCollection validationResults)
        {
            ValidationResults = validationResults;
        }

        public ValidationException(string message)
            : base(message)
        {
        }

        public ValidationException(string message, Exception ex)
            : base(message, ex)
        {
        }

        protected ValidationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public NegativeValidationResultCollection ValidationResults { get; private set; }

        public override string Message
        {
            get
            {
                // The Count check is needed because Aggregate without a seed throws on an empty
                // sequence. For example, two results with messages "A" and "B" produce "A", a
                // newline, then "B".
                return this.ValidationResults != null && this.ValidationResults.Count > 0
                           ? this.ValidationResults.Select(a => a.Message).Aggregate((i, j) => i + Environment.NewLine + j)
                           : base.Message;
            }
        }

        public override string ToString()
        {
            var msg = base.ToString() + Environment.NewLine;

            if (this.ValidationResults != null && this.ValidationResults.Count > 0)
            {
                msg = msg + Environment.NewLine + Strings.ValidationErrorDetails + Environment.NewLine;
                // Each result becomes its message, the status code and the technical details on
                // separate lines. Concatenation turns the code into its enum name, and a blank
                // line separates the blocks.
                msg += this.ValidationResults.Select(a => a.Message + Environment.NewLine + Strings.StatusCode + a.StatusCode + Environment.NewLine + Strings.Details + a.TechnicalInformation).Aggregate((i, j) => i + Environment.NewLine + Environment.NewLine + j);
            }

            return msg;
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Only base data is written, and the deserializing constructor restores nothing more.
            // After a round trip ValidationResults is therefore null, and Message falls back to
            // the base text.
            base.GetObjectData(info, context);
        }
    }
}
