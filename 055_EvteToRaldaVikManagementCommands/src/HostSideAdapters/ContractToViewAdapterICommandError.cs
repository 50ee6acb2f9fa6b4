namespace EvteTo.RaldaVik.Management.Commands.HostSideAdapters
{
    using System.AddIn.Pipeline;
    using System.Diagnostics.CodeAnalysis;
    using EvteTo.RaldaVik.Management.Commands.Contracts;
    using EvteTo.RaldaVik.Management.Commands.HostViews;
    using EvteTo.RaldaVik.Management.Commands.Pipeline;

    /// <summary>
    /// View class implementing ICommandError.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    public sealed class ContractToViewAdapterICommandError : IContractToViewAdapter<ICommandErrorContract>, ICommandError
    {
        private readonly ICommandErrorContract contract;

        /// <summary>
        /// Held only so the contract stays alive for as long as this adapter does; the field is
        /// never read.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        private readonly ContractHandle handle;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContractToViewAdapterICommandError"/> class.
        /// </summary>
        /// <param name="contract">The source contract to which the add-in communicates.</param>
        public ContractToViewAdapterICommandError(ICommandErrorContract contract)
        {
            this.contract = contract;
            this.handle = new ContractHandle(this.contract);
        }

        /// <summary>
        /// Gets an code indicating the kind of error.
        /// </summary>
        public string Code
        {
            get
            {
                // Each read goes through the contract, so nothing is cached here and every access
                // crosses the boundary.
                return this.SourceContract.Code;
            }
        }

        /// <summary>
        /// Gets an end-user friendly message of the error that can be typically displayed.
        /// </summary>
        public string Message
        {
            get
            {
                return this.SourceContract.Message;
            }
        }

        /// <summary>
        /// Gets a string containing more information about the error that would be useful for debugging.
        /// </summary>
        public string TechnicalInformation
        {
            get
            {
                return this.SourceContract.TechnicalInformation;
            }
        }

        /// <summary>
        /// Gets a reference to the underlying contract.
        /// </summary>
        public ICommandErrorContract SourceContract
        {
            get
            {
                return this.contract;
            }
        }
    }
}
