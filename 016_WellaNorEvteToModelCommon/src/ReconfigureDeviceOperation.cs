/*
 * Implicit values: Add is 0, and so the default, Delete is 1, Update is 2.
 */
namespace WellaNor.EvteToModel.Common
{
    public enum ReconfigureDeviceOperation
    {
        Add,
        Delete,
        Update
    }
}
