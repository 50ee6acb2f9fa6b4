/*
 * Two states an agent service can report: started or stopped.
 */
namespace WellaNor.Vrm.Agent.Common.Model
{
    public enum AgentServiceStatus
    {
        Started,
        Stopped
    }
}
