namespace EvteTo.RaldaVik.Management.Commands.HostSideAdapters
{
    using System;
    using System.AddIn.Pipeline;
    using EvteTo.RaldaVik.Management.Commands.Contracts;
    using EvteTo.RaldaVik.Management.Commands.HostViews;

    /// <summary>
    /// Use this class to handle callbacks emitted from the add-in.
    /// </summary>
    public class CallbackEventHandlerViewToContractAdapter : ContractBase, ICallbackEventHandlerContract
    {
        /// <summary>
        /// May be null; Handle then drops every update.
        /// </summary>
        private Action<CommandCallbackEventArgs> callbackAction;

        /// <summary>
        /// Initializes a new instance of the <see cref="CallbackEventHandlerViewToContractAdapter"/> class.
        /// </summary>
        /// <param name="action">The action to be called when this callback is triggered from add-in.</param>
        public CallbackEventHandlerViewToContractAdapter(Action<CommandCallbackEventArgs> action)
        {
            this.callbackAction = action;
        }

        /// <summary>
        /// Method used to forward callbacks from the add-in.
        /// </summary>
        /// <param name="parameter">The progress update emitted from within the add-in.</param>
        public void Handle(CommandCallbackParameter parameter)
        {
            if (this.callbackAction != null)
            {
                // Each progress update from the add-in becomes fresh event args carrying only the
                // message and the percentage.
                this.callbackAction(new CommandCallbackEventArgs { ProgressMessage = parameter.Message, ProgressPercentage = parameter.Progress });
            }
        }
    }
}
