namespace EvteTo.RaldaVik.Management.Commands.HostSideAdapters
{
    using System.AddIn.Pipeline;
    using EvteTo.RaldaVik.Management.Commands.Contracts;
    using EvteTo.RaldaVik.Management.Commands.HostViews;
    using EvteTo.RaldaVik.Management.Commands.Pipeline;

    /// <summary>
    /// Contract class implementing ICommandError.
    /// </summary>
    public sealed class ViewToContractAdapterICommandError : ContractBase, ICommandErrorContract, IViewToContractAdapter<ICommandError>
    {
        /// <summary>
        /// The host-side error this adapter exposes to the add-in; every read passes straight
        /// through to it.
        /// </summary>
        private readonly ICommandError view;

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewToContractAdapterICommandError"/> class.
        /// </summary>
        /// <param name="view">The source view to which the add-in communicates.</param>
        public ViewToContractAdapterICommandError(ICommandError view)
        {
            this.view = view;
        }

        /// <summary>
        /// Gets an code indicating the kind of error.
        /// </summary>
        public string Code
        {
            get
            {
                // Read on each call, so a change to the view shows up on the next read.
                return this.SourceView.Code;
            }
        }

        /// <summary>
        /// Gets an end-user friendly message of the error that can be typically displayed.
        /// </summary>
        public string Message
        {
            get
            {
                return this.SourceView.Message;
            }
        }

        /// <summary>
        /// Gets a string containing more information about the error that would be useful for debugging.
        /// </summary>
        public string TechnicalInformation
        {
            get
            {
                return this.SourceView.TechnicalInformation;
            }
        }

        /// <summary>
        /// Gets a reference to the underlying view.
        /// </summary>
        public ICommandError SourceView
        {
            get
            {
                return this.view;
            }
        }
    }
}
