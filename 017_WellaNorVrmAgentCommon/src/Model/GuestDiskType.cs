/*
 * Virtual disk modes: persistence variants, undoable and append, fixed, dynamic and differencing
 * disks, plus unknown.
 */
namespace WellaNor.Vrm.Agent.Common.Model
{
    /// <summary>
    /// Disk types.
    /// </summary>
    public enum GuestDiskType
    {
        persistent,
        independent_persistent,
        independent_nonpersistent,
        undoable,
        append,
        unknown,
        fixeddisk,
        dynamicdisk,
        differencingdisk
    }
}
