/*
 * Fixed values: All is 0 and so the default; DisksOnly is 1.
 */
namespace WellaNor.EvteToModel.Common
{
    public enum SyncMachineType
    {
        All = 0,
        DisksOnly = 1
    }
}
