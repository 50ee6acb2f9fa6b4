namespace EvteTo.RaldaVik.Management.Commands.HostSideAdapters
{
    using System.AddIn.Pipeline;
    using System.Diagnostics.CodeAnalysis;
    using EvteTo.RaldaVik.Management.Commands.Contracts;
    using EvteTo.RaldaVik.Management.Commands.HostViews;
    using EvteTo.RaldaVik.Management.Commands.Pipeline;

    /// <summary>
    /// View class implementing ICommandParameter. 
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    public sealed class ContractToViewAdapterICommandParameter : IContractToViewAdapter<ICommandParameterContract>, ICommandParameter
    {
        private readonly ICommandParameterContract contract;

        /// <summary>
        /// Held only so the contract stays alive for as long as this adapter does; the field is
        /// never read.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        private readonly ContractHandle handle;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContractToViewAdapterICommandParameter"/> class.
        /// </summary>
        /// <param name="contract">The source contract to which the add-in communicates.</param>
        public ContractToViewAdapterICommandParameter(ICommandParameterContract contract)
        {
            this.contract = contract;
            this.handle = new ContractHandle(this.contract);
        }

        /// <summary>
        /// Gets key of the command parameter.
        /// </summary>
        public string Key
        {
            get
            {
                // Each read goes through the contract, so nothing is cached here and every access
                // crosses the boundary.
                return this.SourceContract.Key;
            }
        }

        /// <summary>
        /// Gets value of the command parameter.
        /// </summary>
        public string Value
        {
            get
            {
                return this.SourceContract.Value;
            }
        }

        /// <summary>
        /// Gets a reference to the underlying contract.
        /// </summary>
        public ICommandParameterContract SourceContract
        {
            get
            {
                return this.contract;
            }
        }
    }
}
