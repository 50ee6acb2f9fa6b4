/*
 * Kinds of drive seen inside a guest, with Unknwown for anything else.
 */
namespace WellaNor.Vrm.Agent.Common.Model
{
    /// <summary>
    /// Guest drive types
    /// </summary>
    public enum GuestDriveType
    {
        CdRom,
        LocalDisk,
        MappedDisk,
        RemovableDisk,
        Unknwown
    }
}
