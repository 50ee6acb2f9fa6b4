/*
 * Declares add-in contracts for a command that reports progress: the host registers or removes a
 * handler contract, and the command passes serializable progress and message values to that
 * handler's Handle method.
 */
using System;
using System.AddIn.Contract;
using System.AddIn.Pipeline;

namespace EvteTo.RaldaVik.Management.Commands.Contracts
{
    [AddInContract]
    public interface ICommandCallbackContract : ICommandContract, IContract
    {
        void OnCallbackEventAdd(ICallbackEventHandlerContract handler);
        void OnCallbackEventRemove(ICallbackEventHandlerContract handler);
    }

    public interface ICallbackEventHandlerContract : IContract
    {
        void Handle(CommandCallbackParameter parameter);
    }

    [Serializable]
    public class CommandCallbackParameter
    {
        public int Progress { get; set; }
        public string Message { get; set; }
    }
}
