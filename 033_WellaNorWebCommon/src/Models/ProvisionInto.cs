/*
 * Enumerates three provisioning scopes, All, Subnet and NonVpc, with implicit values zero to two.
 */
using System.Diagnostics.CodeAnalysis;

namespace WellaNor.Web.Common.Models
{
    public enum ProvisionInto
    {
        All,
        Subnet,
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Vpc", Justification = "There is no way to spell L-O-C this word.")]
        NonVpc
    }
}
