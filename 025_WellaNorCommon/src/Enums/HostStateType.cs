/*
 * Defines a byte-backed host state enum: Active is 0, Maintenance 1 and DrainStop 2.
 */
namespace WellaNor.Common.Enums
{
    public enum HostStateType : byte
    {
        Active = 0,
        Maintenance,
        DrainStop
    }
}
