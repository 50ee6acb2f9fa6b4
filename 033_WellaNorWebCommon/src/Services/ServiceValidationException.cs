using System;
using System.Collections.Generic;
using System.Linq;

namespace WellaNor.Web.Common.Services
{
    /// <summary>
    /// Thrown by the services when a request cannot be carried out; it carries the messages to
    /// show the user.
    /// </summary>
    [Serializable]
    public class ServiceValidationException : Exception
    {
        public ServiceValidationException()
        {
        }

        public ServiceValidationException(string message)
            : base(message)
        {
            ValidationErrors = new[] { message };
        }

        /// <summary>
        /// Gets or sets the messages, one per problem found.
        /// </summary>
        public IEnumerable<string> ValidationErrors { get; set; }

        public override string Message
        {
            get { return ValidationErrors != null && ValidationErrors.Any() ? string.Join(Environment.NewLine, ValidationErrors) : base.Message; }
        }
    }
}
