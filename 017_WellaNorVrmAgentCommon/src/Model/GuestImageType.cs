/*
 * Image formats a guest image can take: WIM or GHOST.
 */
namespace WellaNor.Vrm.Agent.Common.Model
{
    /// <summary>
    /// Guest image type.
    /// </summary>
    public enum GuestImageType
    {
        WIM,
        GHOST
    }
}
