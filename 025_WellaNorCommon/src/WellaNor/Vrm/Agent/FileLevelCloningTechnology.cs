
/*
 * Names file-level cloning technologies; NetApp is the only member.
 */
namespace WellaNor.Vrm.Agent
{
    public enum FileLevelCloningTechnology
    {
        NetApp
    }
}
