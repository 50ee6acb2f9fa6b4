/*
 * Defines a byte-backed enum with two group kinds: Provisioning (0) and Approval (1).
 */
namespace WellaNor.Common.Enums
{
    public enum GroupType : byte
    {
        Provisioning,
        Approval
    }
}
