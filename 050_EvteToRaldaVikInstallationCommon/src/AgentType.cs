/*
 * Lists the agent kinds that installation code can distinguish between.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    public enum AgentType
    {
        VSphere,
        EPIPowerShell,
        HyperV,
        VDIPowerShell,
        Xen,
        Wmi,
        Test
    }
}
