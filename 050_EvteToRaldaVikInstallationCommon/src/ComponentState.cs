/*
 * Lists the states that an installed component can be reported in.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    public enum ComponentState
    {
        Unknown,
        Available,
        Started,
        Active,
        Passive,
        Stopped,
        NotInstalled
    }
}
