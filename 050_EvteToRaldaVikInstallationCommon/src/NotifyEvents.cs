/*
 * Declares delegate signatures for installer notifications: three take a single message string,
 * one an installer instance, and one an integer with a text label.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    public delegate void NotifyUserEventHandler(string message);
    public delegate void NotifyDebuggerEventHandler(string message);
    public delegate void NotifyInstallErrorEventHandler(string message);
    public delegate void NotifyInstallationFailedEventHandler(CommandLineInstallerBaseClass commandLineInstaller);
    public delegate void NotifyRepoutilCallsCountEventHandler(int percentDone, string lastAction);

}
