namespace EvteTo.RaldaVik.Management.Commands.AddInViews
{
    using System.AddIn.Pipeline;

    /// <summary>
    /// Prescribes the management command addIn base.
    /// </summary>
    [AddInBase]
    public interface ICommandCallback : ICommand
    {
        /// <summary>
        /// Occurs when a new callback is available.
        /// </summary>
        event System.EventHandler<CommandCallbackEventArgs> OnCallback;
    }
}
