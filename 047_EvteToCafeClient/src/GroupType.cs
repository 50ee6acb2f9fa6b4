/*
 * Enumerates group types as byte-backed values 0, 1 and 2 with fixed numbers.
 */
namespace EvteTo.Cafe.Client
{
    using System.Diagnostics.CodeAnalysis;

    [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32", Justification = "Left as byte to match the original GroupType enum")]
    public enum GroupType : byte
    {
        Provisioning = 0,
        Approval = 1,
        Enterprise = 2,
    }
}
