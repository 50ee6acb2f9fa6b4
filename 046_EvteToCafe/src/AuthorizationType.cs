/*
 * Lists the supported authorization schemes, with explicit numeric values so the integer form of
 * each member stays fixed.
 */
using System.Diagnostics.CodeAnalysis;

namespace EvteTo.Cafe
{
    /// <summary>
    /// Zero is SAML, so a default-initialized value of this type means SAML.
    /// </summary>
    public enum AuthorizationType
    {
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly",
             MessageId = "SAML", Justification = "We need Pascal case for ease of use in JSON")]
        SAML = 0,

        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly",
            MessageId = "Auth", Justification = "We need this for backwards compatibility with previous Cafe releases.")]
        OAuth2 = 1,
    }
}
