/*
 * Two-valued outcome of a message: Success or Failure.
 */
namespace WellaNor.Vrm.Agent.Common.Model
{
    /// <summary>
    /// Message status.
    /// </summary>
    public enum MessageStatus
    {
        Success,
        Failure
    }
}
