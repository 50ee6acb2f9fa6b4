namespace EvteTo.RaldaVik.Management.Commands.HostSideAdapters
{
    using System.AddIn.Pipeline;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using EvteTo.RaldaVik.Management.Commands.Contracts;
    using EvteTo.RaldaVik.Management.Commands.HostViews;
    using EvteTo.RaldaVik.Management.Commands.Pipeline;

    /// <summary>
    /// View class implementing ICommandResult.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    public sealed class ContractToViewAdapterICommandResult : IContractToViewAdapter<ICommandResultContract>, ICommandResult
    {
        private readonly ICommandResultContract contract;

        /// <summary>
        /// Held only so the contract stays alive for as long as this adapter does; the field is
        /// never read.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        private readonly ContractHandle handle;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContractToViewAdapterICommandResult"/> class.
        /// </summary>
        /// <param name="contract">The source contract to which the add-in communicates.</param>
        public ContractToViewAdapterICommandResult(ICommandResultContract contract)
        {
            this.contract = contract;
            this.handle = new ContractHandle(this.contract);
        }

        /// <summary>
        /// Gets an indicator of whether the command execution was a success or not.
        /// </summary>
        public bool IsSuccessful
        {
            get
            {
                // Success is derived, not sent: any error makes it false regardless of the
                // message, and zero errors make it true.
                return this.SourceContract.Errors.GetCount() == 0;
            }
        }

        /// <summary>
        /// Gets a message that can be typically displayed as return output of the command execution.
        /// </summary>
        public string Message
        {
            get
            {
                return this.SourceContract.Message;
            }
        }

        /// <summary>
        /// Gets a string of execution output of the command.
        /// </summary>
        public string ExecutionOutput
        {
            get
            {
                return this.SourceContract.ExecutionOutput;
            }
        }

        /// <summary>
        /// Gets a collection of output parameters of the command execution.
        /// </summary>
        public IList<ICommandParameter> Outputs
        {
            get
            {
                // Builds a new wrapping list on every read, so two reads return different list
                // instances over the same contract.
                return CollectionAdapters.ToIList<ICommandParameterContract, ICommandParameter>(this.SourceContract.Outputs, Adapt.ToView<ICommandParameterContract, ICommandParameter, ContractToViewAdapterICommandParameter>, Adapt.ToContract<ICommandParameter, ICommandParameterContract, ViewToContractAdapterICommandParameter>);
            }
        }

        /// <summary>
        /// Gets a collection of errors that happened during execution.
        /// </summary>
        public IList<ICommandError> Errors
        {
            get
            {
                // Builds a new wrapping list on every read, so two reads return different list
                // instances over the same contract.
                return CollectionAdapters.ToIList<ICommandErrorContract, ICommandError>(this.SourceContract.Errors, Adapt.ToView<ICommandErrorContract, ICommandError, ContractToViewAdapterICommandError>, Adapt.ToContract<ICommandError, ICommandErrorContract, ViewToContractAdapterICommandError>);
            }
        }

        /// <summary>
        /// Gets a reference to the underlying contract.
        /// </summary>
        public ICommandResultContract SourceContract
        {
            get
            {
                return this.contract;
            }
        }
    }
}
