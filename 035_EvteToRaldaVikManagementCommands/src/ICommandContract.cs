/*
 * Add-in contract that runs a command with an execution context and a parameter list, and returns
 * a result contract.
 */
using System.AddIn.Contract;
using System.AddIn.Pipeline;

namespace EvteTo.RaldaVik.Management.Commands.Contracts
{
    [AddInContract]
    public interface ICommandContract : IContract
    {
        ICommandResultContract Execute(IExecutionContextContract context, IListContract<ICommandParameterContract> parameters);
    }
}
