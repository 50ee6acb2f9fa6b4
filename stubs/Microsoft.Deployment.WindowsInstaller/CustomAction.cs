// Stand-in for the WiX DTF custom-action types (Microsoft.Deployment.WindowsInstaller), which are
// not served for this machine: the attribute that marks a managed custom action and the result it
// returns to the installer.
namespace Microsoft.Deployment.WindowsInstaller
{
    using System;

    /// <summary>
    /// Marks a public static method taking a Session as a custom action entry point.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CustomActionAttribute : Attribute
    {
    }

    /// <summary>
    /// What a custom action tells the installer: go on, stop as the user cancelled, or fail.
    /// </summary>
    public enum ActionResult
    {
        Success,
        NotExecuted,
        Failure,
        UserExit,
        SkipRemainingActions
    }

    /// <summary>
    /// An error the installer raises, e.g. for a query it cannot run.
    /// </summary>
    public class InstallerException : Exception
    {
        public InstallerException(string message)
            : base(message)
        {
        }
    }
}
