/*
 * File system formats, named by value: NTFS, FAT32 or FAT.
 */
namespace WellaNor.Vrm.Agent.Common.Model
{
    /// <summary>
    /// File system types.
    /// </summary>
    public enum FileSystemType
    {
        NTFS,
        FAT32,
        FAT
    }
}
