/*
 * Contract describing one command error as a code, a message and technical information text.
 */
using System.AddIn.Contract;
using System.AddIn.Pipeline;

namespace EvteTo.RaldaVik.Management.Commands.Contracts
{
    public interface ICommandErrorContract : IContract
    {
        string Code { get;}
        string Message { get; }
        string TechnicalInformation { get; }
    }
}
