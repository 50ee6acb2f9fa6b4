/*
 * Contract for one command parameter, exposed as a string key and a string value.
 */
using System.AddIn.Contract;
using System.AddIn.Pipeline;

namespace EvteTo.RaldaVik.Management.Commands.Contracts
{
    public interface ICommandParameterContract : IContract
    {
        string Key { get; }
        string Value { get; }
    }
}
