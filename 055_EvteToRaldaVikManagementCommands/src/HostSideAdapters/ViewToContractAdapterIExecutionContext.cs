namespace EvteTo.RaldaVik.Management.Commands.HostSideAdapters
{
    using System.AddIn.Contract;
    using System.AddIn.Pipeline;
    using EvteTo.RaldaVik.Management.Commands.Contracts;
    using EvteTo.RaldaVik.Management.Commands.HostViews;
    using EvteTo.RaldaVik.Management.Commands.Pipeline;

    /// <summary>
    /// Contract class implementing IExecutionContext.
    /// </summary>
    public sealed class ViewToContractAdapterIExecutionContext : ContractBase, IExecutionContextContract, IViewToContractAdapter<IExecutionContext>
    {
        private readonly IExecutionContext view;

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewToContractAdapterIExecutionContext"/> class.
        /// </summary>
        /// <param name="view">The source view to which the add-in communicates.</param>
        public ViewToContractAdapterIExecutionContext(IExecutionContext view)
        {
            this.view = view;
        }

        /// <summary>
        /// Gets the PowerShell context identifier.
        /// </summary>
        public string Identifier
        {
            get
            {
                return this.SourceView.Identifier;
            }
        }

        /// <summary>
        /// Gets the thumbprint of the endpoint certificate.
        /// </summary>
        public string Thumbprint
        {
            get
            {
                return this.SourceView.Thumbprint;
            }
        }

        /// <summary>
        /// Gets the install location of the PowerShell utility.
        /// </summary>
        public string InstallLocation
        {
            get
            {
                return this.SourceView.InstallLocation;
            }
        }

        /// <summary>
        /// Gets the alternative endpoint where different transport method is to be used for communication.
        /// </summary>
        public ManagementEndpointContract AlternativeEndpoint
        {
            get
            {
                // Copied into a new contract on every read; a null alternative endpoint on the
                // view makes this throw.
                return new ManagementEndpointContract 
                                 { 
                                      Address = this.SourceView.AlternativeEndpoint.Address, 
                                      Thumbprint = this.SourceView.AlternativeEndpoint.Thumbprint 
                                 };
            }
        }

        /// <summary>
        /// Gets a list of endpoints of the management server to be used for communication.
        /// </summary>
        public IListContract<ManagementEndpointContract> Endpoints
        {
            get
            {
                // The list adapter converts each endpoint on access; both converters copy only
                // address and thumbprint, so an endpoint that makes a round trip comes back as a
                // new object.
                return CollectionAdapters.ToIListContract(
                    this.SourceView.Endpoints,
                    view => new ManagementEndpointContract { Address = view.Address, Thumbprint = view.Thumbprint }, 
                    contract => new ManagementEndpoint { Address = contract.Address, Thumbprint = contract.Thumbprint });
            }
        }

        /// <summary>
        /// Gets a reference to the underlying view.
        /// </summary>
        public IExecutionContext SourceView
        {
            get
            {
                return this.view;
            }
        }
    }
}
