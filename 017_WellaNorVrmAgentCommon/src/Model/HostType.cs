/*
 * Whether a target is a single host or a cluster.
 */
namespace WellaNor.Vrm.Agent.Common.Model
{
    /// <summary>
    /// Host types.
    /// </summary>
    public enum HostType
    {
        Host,
        Cluster
    }
}
