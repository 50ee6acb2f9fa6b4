/*
 * Contract for a command's result: message text, execution output, and lists of key-value outputs
 * and error contracts.
 */
using System.AddIn.Contract;
using System.AddIn.Pipeline;

namespace EvteTo.RaldaVik.Management.Commands.Contracts
{
    public interface ICommandResultContract : IContract
    {
        string Message { get; }
        string ExecutionOutput { get; }
        IListContract<ICommandParameterContract> Outputs { get; }
        IListContract<ICommandErrorContract> Errors { get; }
    }
}
