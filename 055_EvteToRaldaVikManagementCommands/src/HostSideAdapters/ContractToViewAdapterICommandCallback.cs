namespace EvteTo.RaldaVik.Management.Commands.HostSideAdapters
{
    using System;
    using System.AddIn.Pipeline;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using EvteTo.RaldaVik.Management.Commands.Contracts;
    using EvteTo.RaldaVik.Management.Commands.HostViews;
    using EvteTo.RaldaVik.Management.Commands.Pipeline;

    /// <summary>
    /// View class implementing ICommandCallback. 
    /// </summary>
    [HostAdapter]
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    public sealed class ContractToViewAdapterICommandCallback : IContractToViewAdapter<ICommandCallbackContract>, ICommandCallback
    {
        /// <summary>
        /// Held only so the contract stays alive for as long as this adapter does; the field is
        /// never read.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        private readonly ContractHandle handle;

        private readonly ICommandCallbackContract contract;
        private readonly IDictionary<string, string> qualificationData;

        /// <summary>
        /// Holds the combined subscriber list and is written only through the compare-exchange
        /// loops below; null means nobody listens.
        /// </summary>
        private EventHandler<CommandCallbackEventArgs> onCallback = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContractToViewAdapterICommandCallback"/> class.
        /// </summary>
        /// <param name="contract">The source contract to which the add-in communicates.</param>
        public ContractToViewAdapterICommandCallback(ICommandCallbackContract contract)
        {
            this.contract = contract;
            this.handle = new ContractHandle(contract);
            this.qualificationData = new Dictionary<string, string>();
        }

        /// <summary>
        /// Event exposed by the command. This event is emitted when the command progress is updated.
        /// </summary>
        public event EventHandler<CommandCallbackEventArgs> OnCallback
        {
            add
              {
                  // Only the first subscriber registers a handler with the add-in, so later
                  // subscribers do not cause duplicate forwarding.
                  if (this.onCallback == null)
                  {
                      this.contract.OnCallbackEventAdd(new CallbackEventHandlerViewToContractAdapter(this.FireEvent));
                  }

                  // Runs after the null check, so two threads adding at once can both see null and
                  // both register with the add-in.
                  this.OnCallbackEvent += value;
            }
            
            remove
              {
                      this.OnCallbackEvent -= value;
                      // After removing, an empty list means the last subscriber left, so the
                      // add-in is told to stop forwarding.
                      if (this.onCallback == null)
                      {
                          // A new adapter instance is passed here, not the one handed over when
                          // subscribing, so removal on the add-in side succeeds only if it matches
                          // handlers by something other than reference.
                          this.contract.OnCallbackEventRemove(new CallbackEventHandlerViewToContractAdapter(this.FireEvent));
                      }
            }
        }

        /// <summary>
        /// Emits the event telling that the command progress was updated.
        /// </summary>
        private event EventHandler<CommandCallbackEventArgs> OnCallbackEvent
        {
            // Lock-free add: build the combined delegate from a snapshot and retry whenever
            // another thread changed the field meanwhile.
            add
            {
                EventHandler<CommandCallbackEventArgs> eventHandler = this.onCallback;
                EventHandler<CommandCallbackEventArgs> originalValue;

                do
                {
                    originalValue = eventHandler;
                    EventHandler<CommandCallbackEventArgs> newValue = (EventHandler<CommandCallbackEventArgs>)Delegate.Combine(originalValue, value);
                    // Returns the value the field held before; it equals the snapshot only if this
                    // thread's write went through.
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref this.onCallback, newValue, originalValue);
                }
                while (eventHandler != originalValue);
            }

            // Same retry loop as add; removing a handler that is not subscribed leaves the list
            // unchanged.
            remove
            {
                EventHandler<CommandCallbackEventArgs> eventHandler = this.onCallback;
                EventHandler<CommandCallbackEventArgs> originalValue;

                do
                {
                    originalValue = eventHandler;
                    EventHandler<CommandCallbackEventArgs> newValue = (EventHandler<CommandCallbackEventArgs>)Delegate.Remove(originalValue, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref this.onCallback, newValue, originalValue);
                }
                while (eventHandler != originalValue);
            }
        }

        /// <summary>
        /// Gets a reference to the underlying contract.
        /// </summary>
        public ICommandCallbackContract SourceContract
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

        /// <summary>
        /// Used to listen to the OnCallback event.
        /// </summary>
        /// <param name="args">The event args containing the progress details.</param>
        private void FireEvent(CommandCallbackEventArgs args)
        {
            // This null check and the call read the field separately, so a concurrent removal of
            // the last handler between them can leave the call with null.
            if (this.onCallback != null)
            {
                this.onCallback(this, args);
            }
        }
    }
}
