/*
 * Serializable exception carrying a message, and optionally an inner exception, about an invalid
 * certificate.
 */
using System;

namespace WellaNor.ManagementModel.Common.Exceptions
{
    [Serializable]
    public class InvalidCertificateException : Exception
    {
        public InvalidCertificateException(string message) : base(message) { }
        public InvalidCertificateException(string message, Exception inner) : base(message, inner) { }
    }
}
