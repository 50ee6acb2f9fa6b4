namespace EvteTo.RaldaVik.Installation.Common
{
    public enum InstallMode
    {
        //
        // Summary:
        //      Represents silent install on the control center.
        //
        SilentInstall = 0,

        //
        // Summary:
        //      Represents UI install on control center.
        //
        UIInstall = 1,
    }
}
