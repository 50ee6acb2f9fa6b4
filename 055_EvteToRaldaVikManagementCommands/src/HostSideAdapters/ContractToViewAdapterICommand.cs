namespace EvteTo.RaldaVik.Management.Commands.HostSideAdapters
{
    using System.AddIn.Pipeline;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using EvteTo.RaldaVik.Management.Commands.Contracts;
    using EvteTo.RaldaVik.Management.Commands.HostViews;
    using EvteTo.RaldaVik.Management.Commands.Pipeline;

    /// <summary>
    /// View class implementing ICommand. 
    /// </summary>
    [HostAdapter]
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    public sealed class ContractToViewAdapterICommand : IContractToViewAdapter<ICommandContract>, ICommand
    {
        private readonly ICommandContract contract;

        /// <summary>
        /// Held only so the contract stays alive for as long as this adapter does; the field is
        /// never read.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        private readonly ContractHandle handle;
        private readonly IDictionary<string, string> qualificationData;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContractToViewAdapterICommand"/> class.
        /// </summary>
        /// <param name="contract">The source contract to which the add-in communicates.</param>
        public ContractToViewAdapterICommand(ICommandContract contract)
        {
            this.contract = contract;
            this.handle = new ContractHandle(contract);
            // Starts empty and is never filled here; it exists to satisfy the host's qualification
            // contract.
            this.qualificationData = new Dictionary<string, string>();
        }

        /// <summary>
        /// Gets a reference to the underlying contract.
        /// </summary>
        public ICommandContract SourceContract
        {
            get
            {
                return this.contract;
            }
        }

        /// <summary>
        /// Gets a dictionary of key-value pairs to qualify a type. This is a common dictionary.
        /// </summary>
        /// <remarks>A wrapper can bind multiple out-of-process objects and hold them as a single object with a qualified state. The key-value pairs define the state.</remarks>
        public IDictionary<string, string> QualificationData
        {
            get
            {
                return this.qualificationData;
            }
        }

        /// <summary>
        /// Used to execute a command from PowerShell context.
        /// </summary>
        /// <param name="context">The execution context.</param>
        /// <param name="parameters">A collection of key-value pairs of the parameters of the command.</param>
        /// <returns>The output of the command execution.</returns>
        public ICommandResult Execute(IExecutionContext context, IDictionary<string, string> parameters)
        {
            // Flattens the dictionary into parameter views; an empty dictionary gives an empty
            // list and a null one throws.
            var parametersList = (from pair in parameters select new CommandParameter { Key = pair.Key, Value = pair.Value }).ToList<ICommandParameter>();
            // The context and each parameter are wrapped as contracts to cross the boundary; the
            // second converter lets the list adapter turn contracts back into views.
            var result = this.SourceContract.Execute(Adapt.ToContract<IExecutionContext, IExecutionContextContract, ViewToContractAdapterIExecutionContext>(context), CollectionAdapters.ToIListContract<ICommandParameter, ICommandParameterContract>(parametersList, Adapt.ToContract<ICommandParameter, ICommandParameterContract, ViewToContractAdapterICommandParameter>, Adapt.ToView<ICommandParameterContract, ICommandParameter, ContractToViewAdapterICommandParameter>));
            return Adapt.ToView<ICommandResultContract, ICommandResult, ContractToViewAdapterICommandResult>(result);
        }
    }
}
