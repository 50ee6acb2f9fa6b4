namespace EvteTo.RaldaVik.Management.Commands.AddInViews
{
    using System.AddIn.Pipeline;
    using System.Collections.Generic;

    /// <summary>
    /// Prescribes the management command addIn base.
    /// </summary>
    [AddInBase]
    public interface ICommand
    {
        /// <summary>
        /// Executes a command using the provided context and parameters.
        /// </summary>
        /// <param name="context">The execution context.</param>
        /// <param name="parameters">The execution parameters.</param>
        /// <returns>Returns the result of the execution.</returns>
        ICommandResult Execute(IExecutionContext context, IList<ICommandParameter> parameters);
    }
}
