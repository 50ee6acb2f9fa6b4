using System;
using System.Runtime.Serialization;
using System.Globalization;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace WellaNor.Common.Client
{
    /// <summary>
    /// Generic serializable exception. Generally supplied in response to a REST request
    /// indicating an error will untrusted SSL certificates in place.
    /// </summary>
    [Serializable]
    public class UntrustedCertificateException : GenericRestException
    {
        /// <summary>
        /// Gets the X509 certificate.
        /// </summary>
        public X509Certificate Certificate { get; private set; }

        /// <summary>
        /// Gets the certificate thumbprint.
        /// </summary>
        public string CertificateHash { get; private set; }

        /// <summary>
        /// Gets the SSL policy errors.
        /// </summary>
        public SslPolicyErrors Errors { get; private set; }

        /// <summary>
        /// Creates a new instance of <see cref="UntrustedCertificateException"/>.
        /// </summary>
        public UntrustedCertificateException()
            : base("Certificate is not trusted")
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="UntrustedCertificateException"/>.
        /// </summary>
        /// <param name="message">Message.</param>
        public UntrustedCertificateException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="UntrustedCertificateException"/>.
        /// </summary>
        /// <param name="innerException">Inner exception.</param>
        public UntrustedCertificateException(Exception innerException)
            : base("Certificate is not trusted", innerException)
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="UntrustedCertificateException"/>.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="innerException">Inner exception.</param>
        public UntrustedCertificateException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="UntrustedCertificateException"/>.
        /// </summary>
        /// <param name="errors">SSL policy errors.</param>
        /// <param name="message">Message.</param>
        public UntrustedCertificateException(SslPolicyErrors  errors, string message)
            : base(string.Format(CultureInfo.InvariantCulture, "Certificate is not trusted ({0}). {1}", errors.ToString(), message))
        {
            // No certificate is available on this path, so Certificate and CertificateHash both
            // stay null.
            Certificate = null;
            Errors = errors;
        }

        /// <summary>
        /// Creates a new instance of <see cref="UntrustedCertificateException"/>.
        /// </summary>
        /// <param name="errors">SSL policy errors.</param>
        /// <param name="untrustedCertificate">The untrusted certificate.</param>
        public UntrustedCertificateException(SslPolicyErrors errors, X509Certificate untrustedCertificate)
            : base(string.Format(CultureInfo.InvariantCulture, "Certificate is not trusted ({0}). Subject: {1} Thumbprint: {2}", errors.ToString(), untrustedCertificate.Subject.ToString(), untrustedCertificate.GetCertHashString()))
        {
            // A copy is kept so the exception does not depend on the caller's certificate object
            // staying alive or undisposed.
            Certificate = new X509Certificate(untrustedCertificate);
            // The thumbprint is kept as a string so it survives serialization even though the
            // certificate itself does not.
            CertificateHash = untrustedCertificate.GetCertHashString();
            Errors = errors;
        }

        /// <summary>
        /// Protected constructor used for serialization of the <see cref="UntrustedCertificateException"/> object.
        /// </summary>
        /// <param name="info">Serialization information.</param>
        /// <param name="context">Streaming context.</param>
        protected UntrustedCertificateException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The certificate and the policy errors are not serialized, so after deserialization
            // only CertificateHash and the base data are restored; Errors keeps its default value.
            this.Certificate = null;
            // Must use the same key that GetObjectData writes.
            this.CertificateHash = info.GetString("CertificateHash");
        }

        /// <summary>
        /// Add the message details and type to the serializable object.
        /// </summary>
        /// <param name="info">Serialization information.</param>
        /// <param name="context">Streaming context.</param>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base writes the HTTP response, so this type adds only its own field on top.
            base.GetObjectData(info, context);
            info.AddValue("CertificateHash", this.CertificateHash);
        }
    }
}
