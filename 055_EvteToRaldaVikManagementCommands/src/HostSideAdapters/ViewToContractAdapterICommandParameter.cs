namespace EvteTo.RaldaVik.Management.Commands.HostSideAdapters
{
    using System.AddIn.Pipeline;
    using EvteTo.RaldaVik.Management.Commands.Contracts;
    using EvteTo.RaldaVik.Management.Commands.HostViews;
    using EvteTo.RaldaVik.Management.Commands.Pipeline;

    /// <summary>
    /// Contract class implementing ICommandParameter.
    /// </summary>
    public sealed class ViewToContractAdapterICommandParameter : ContractBase, ICommandParameterContract, IViewToContractAdapter<ICommandParameter>
    {
        /// <summary>
        /// The host-side parameter this adapter exposes to the add-in; every read passes straight
        /// through to it.
        /// </summary>
        private readonly ICommandParameter view;

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewToContractAdapterICommandParameter"/> class.
        /// </summary>
        /// <param name="view">The source view to which the add-in communicates.</param>
        public ViewToContractAdapterICommandParameter(ICommandParameter view)
        {
            this.view = view;
        }

        /// <summary>
        /// Gets the key of the parameter.
        /// </summary>
        public string Key 
        {
            get 
            {
                // Read on each call, so a change to the view shows up on the next read.
                return this.SourceView.Key;
            } 
        }

        /// <summary>
        /// Gets the value of the parameter.
        /// </summary>
        public string Value 
        {
            get 
            {
                return this.SourceView.Value;
            } 
        }

        /// <summary>
        /// Gets a reference to the underlying view.
        /// </summary>
        public ICommandParameter SourceView
        {
            get
            {
                return this.view;
            }
        }
    }
}
