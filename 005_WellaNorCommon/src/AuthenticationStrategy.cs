using System.ComponentModel;

namespace WellaNor.Common
{
    /// <summary>
    /// How server certificates of outgoing HTTPS requests are validated. The description of each
    /// member is the value that names it in configuration.
    /// </summary>
    public enum AuthenticationStrategy
    {
        /// <summary>The framework's own validation; no custom callback.</summary>
        [Description("SystemDefault")]
        SystemDefault,

        /// <summary>Every certificate is refused.</summary>
        [Description("AlwaysFail")]
        AlwaysFail,

        /// <summary>Every certificate is accepted, errors are only logged.</summary>
        [Description("AlwaysSucceed")]
        AlwaysSucceed,

        /// <summary>A valid certificate, or one whose thumbprint the trusted-certificate predicate accepts.</summary>
        [Description("ThumbprintMatch")]
        ThumbprintMatch,

        /// <summary>As ThumbprintMatch, but a remote name mismatch is never accepted.</summary>
        [Description("SecureThumbprintMatch")]
        SecureThumbprintMatch,

        /// <summary>A certificate the predicate accepts is taken whatever its policy errors.</summary>
        [Description("AcceptThumbprint")]
        AcceptThumbprint,

        /// <summary>Even a certificate without policy errors must pass the predicate.</summary>
        [Description("RequireThumbprint")]
        RequireThumbprint,

        /// <summary>Any certificate whose chain has no other error than an untrusted root.</summary>
        [Description("AnyValidCertificate")]
        AnyValidCertificate
    }
}
