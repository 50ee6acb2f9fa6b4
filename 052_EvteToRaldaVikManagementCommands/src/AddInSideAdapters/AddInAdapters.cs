/*
 * These classes carry command calls across the System.AddIn pipeline boundary by wrapping objects
 * on one side as interfaces of the other. The ViewToContract adapters expose add-in views
 * (command, result, error, parameter) as contracts, and the ContractToView adapters expose host
 * contracts (execution context, parameter, error) as views. A host call to Execute turns the
 * incoming context and parameter list into views, runs the wrapped command, and wraps its result
 * back as a contract. The result's Outputs and Errors are converted again on every read.
 * Contract-to-view adapters hold a ContractHandle, which keeps the wrapped contract's lifetime
 * tied to the adapter.
 */
using System;
using System.AddIn.Contract;
using System.AddIn.Pipeline;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using EvteTo.RaldaVik.Management.Commands.AddInViews;
using EvteTo.RaldaVik.Management.Commands.Contracts;
using EvteTo.RaldaVik.Management.Commands.Pipeline;
using WellaNor.Common.Utils;
using System.Net;

namespace EvteTo.RaldaVik.Management.Commands.AddInSideAdapters
{
   /// <summary>
   /// The AddInAdapter attribute lets the pipeline discover this class as the add-in side adapter
   /// that presents an ICommand view to the host as ICommandContract.
   /// </summary>
   [AddInAdapter]
   public sealed class ViewToContractAdapterICommand : ContractBase, ICommandContract, IViewToContractAdapter<ICommand>
   {
      /// <summary>
      /// The wrapped add-in command, set once in the constructor and never null-checked, so a null
      /// view only fails when Execute is called.
      /// </summary>
      private readonly ICommand view;

      public ViewToContractAdapterICommand(ICommand view)
      {
         this.view = view;
      }

      public ICommand SourceView
      {
         get { return view; }
      }

      [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
      public ICommandResultContract Execute(IExecutionContextContract context, IListContract<ICommandParameterContract> parameters)
      {
          try
          {
              // Both calls share one try block, so if enabling Tls11 throws, Tls12 is not
              // attempted; the exception is swallowed and the command still runs.
              SslHelper.EnableSslInServicePointManager(SecurityProtocolType.Tls11);
              SslHelper.EnableSslInServicePointManager(SecurityProtocolType.Tls12);
          }
          catch (Exception)
          {
              // We do not want  to throw or crash a command in-case of failure to enable Tls1.1 and 1.2
              // If a command fails to connect then appropriate exception will be throw in command. 
          }

          // Adapt.ToView returns the object itself when it is already the adapter type in this app
          // domain and otherwise builds an adapter. The list is given both conversions because
          // reads turn contracts into views and writes turn views back into contracts.
          return Adapt.ToContract<ICommandResult, ICommandResultContract, ViewToContractAdapterICommandResult>(
                    SourceView.Execute(Adapt.ToView<IExecutionContextContract, IExecutionContext, ContractToViewAdapterIExecutionContext>(context),
                                       CollectionAdapters.ToIList<ICommandParameterContract, ICommandParameter>(parameters,
                                           Adapt.ToView<ICommandParameterContract, ICommandParameter, ContractToViewAdapterICommandParameter>,
                                           Adapt.ToContract<ICommandParameter, ICommandParameterContract, ViewToContractAdapterICommandParameter>)));
      }
   }

   /// <summary>
   /// Same execution path as ViewToContractAdapterICommand, plus forwarding of the host's callback
   /// handler subscriptions to the view's OnCallback event.
   /// </summary>
   [AddInAdapter]
   public sealed class ViewToContractAdapterICommandCallback : ContractBase, ICommandCallbackContract, IViewToContractAdapter<ICommandCallback>
   {
      private readonly ICommandCallback view;
      /// <summary>
      /// Maps each host handler to the delegate created for it, because every add creates a new
      /// delegate and removal must unsubscribe that exact instance.
      /// </summary>
      private Dictionary<ICallbackEventHandlerContract, EventHandler<CommandCallbackEventArgs>> handlers = new Dictionary<ICallbackEventHandlerContract, EventHandler<CommandCallbackEventArgs>>();

      public ViewToContractAdapterICommandCallback(ICommandCallback view)
      {
         this.view = view;
      }

      public ICommandCallback SourceView
      {
         get { return view; }
      }

      [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
      public ICommandResultContract Execute(IExecutionContextContract context, IListContract<ICommandParameterContract> parameters)
      {
          try
          {
              SslHelper.EnableSslInServicePointManager(SecurityProtocolType.Tls11);
              SslHelper.EnableSslInServicePointManager(SecurityProtocolType.Tls12);
          }
          catch (Exception)
          {
              // We do not want  to throw or crash a command in-case of failure to enable Tls1.1 and 1.2
              // If a command fails to connect then appropriate exception will be throw in command. 
          }

         // The view is executed through ICommand, so the cast throws InvalidCastException if the
         // view object does not implement it.
         return Adapt.ToContract<ICommandResult, ICommandResultContract, ViewToContractAdapterICommandResult>(
                   ((ICommand)SourceView).Execute(Adapt.ToView<IExecutionContextContract, IExecutionContext, ContractToViewAdapterIExecutionContext>(context),
                                      CollectionAdapters.ToIList<ICommandParameterContract, ICommandParameter>(parameters,
                                          Adapt.ToView<ICommandParameterContract, ICommandParameter, ContractToViewAdapterICommandParameter>,
                                          Adapt.ToContract<ICommandParameter, ICommandParameterContract, ViewToContractAdapterICommandParameter>)));
      }

      /// <summary>
      /// Wraps the contract handler in a view-side delegate and subscribes that delegate to the
      /// view's OnCallback event.
      /// </summary>
      public void OnCallbackEventAdd(ICallbackEventHandlerContract handler)
      {
         EventHandler<CommandCallbackEventArgs> adapter = CallbackEventHandlerAdapter.ContractCallbackToViewAdapter(handler);
         // Recording the handler comes before subscribing: adding the same handler twice makes
         // Dictionary.Add throw, and the event is then left unchanged, without a second
         // subscription.
         handlers.Add(handler, adapter);
         SourceView.OnCallback += adapter;
      }

      public void OnCallbackEventRemove(ICallbackEventHandlerContract handler)
      {
         EventHandler<CommandCallbackEventArgs> adapter;
         // A handler that was never added, or was already removed, is ignored.
         if (handlers.TryGetValue(handler, out adapter))
         {
            handlers.Remove(handler);
            SourceView.OnCallback -= adapter;
         }
      }
   }

   /// <summary>
   /// Presents a command result view as a contract; every property reads through to the view when
   /// it is accessed, so nothing is copied at construction.
   /// </summary>
   public sealed class ViewToContractAdapterICommandResult : ContractBase, ICommandResultContract, IViewToContractAdapter<ICommandResult>
   {
      private readonly ICommandResult view;

      public ViewToContractAdapterICommandResult(ICommandResult view)
      {
         this.view = view;
      }

      public string Message
      {
         get { return SourceView.Message; }
      }

      public string ExecutionOutput
      {
         get { return SourceView.ExecutionOutput; }
      }

      public IListContract<ICommandParameterContract> Outputs
      {
         get
         {
            // Builds a new list contract over the view's Outputs on each read; elements are
            // wrapped as they are accessed, and the reverse conversion is used when items are
            // written.
            return CollectionAdapters.ToIListContract<ICommandParameter, ICommandParameterContract>(SourceView.Outputs,
                    Adapt.ToContract<ICommandParameter, ICommandParameterContract, ViewToContractAdapterICommandParameter>,
                    Adapt.ToView<ICommandParameterContract, ICommandParameter, ContractToViewAdapterICommandParameter>);
         }
      }

      public IListContract<ICommandErrorContract> Errors
      {
         get
         {
            return CollectionAdapters.ToIListContract<ICommandError, ICommandErrorContract>(SourceView.Errors,
                    Adapt.ToContract<ICommandError, ICommandErrorContract, ViewToContractAdapterICommandError>,
                    Adapt.ToView<ICommandErrorContract, ICommandError, ContractToViewAdapterICommandError>);
         }
      }

      public ICommandResult SourceView
      {
         get { return view; }
      }
   }

   /// <summary>
   /// Presents an add-in error view as ICommandErrorContract, passing each field straight through.
   /// </summary>
   public sealed class ViewToContractAdapterICommandError : ContractBase, ICommandErrorContract, IViewToContractAdapter<ICommandError>
   {
      private readonly ICommandError view;

      public ViewToContractAdapterICommandError(ICommandError view)
      {
         this.view = view;
      }

      public string Code
      {
         get { return SourceView.Code; }
      }

      public string Message
      {
         get { return SourceView.Message; }
      }

      public string TechnicalInformation
      {
         get { return SourceView.TechnicalInformation; }
      }

      public ICommandError SourceView
      {
         get { return view; }
      }
   }

   /// <summary>
   /// Presents an add-in parameter view as a contract whose Key and Value read through to the view.
   /// </summary>
   public sealed class ViewToContractAdapterICommandParameter : ContractBase, ICommandParameterContract, IViewToContractAdapter<ICommandParameter>
   {
      private readonly ICommandParameter view;

      public ViewToContractAdapterICommandParameter(ICommandParameter view)
      {
         this.view = view;
      }

      public string Key
      {
         get { return SourceView.Key; }
      }

      public string Value
      {
         get { return SourceView.Value; }
      }

      public ICommandParameter SourceView
      {
         get { return view; }
      }
   }

   [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
   internal class CallbackEventHandlerContractToViewAdapter
   {
      private ICallbackEventHandlerContract contract;

      [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
      private ContractHandle handle;

      public CallbackEventHandlerContractToViewAdapter(ICallbackEventHandlerContract contract)
      {
         this.contract = contract;
         handle = new ContractHandle(this.contract);
      }

      public void Handler(object sender, CommandCallbackEventArgs args)
      {
         // The sender is dropped and only Message and Progress are copied into a new
         // CommandCallbackParameter for the host.
         contract.Handle(new CommandCallbackParameter
         {
            Message = args.Message,
            Progress = args.Progress
         });
      }
   }

   internal static class CallbackEventHandlerAdapter
   {
      [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
      internal static EventHandler<CommandCallbackEventArgs> ContractCallbackToViewAdapter(ICallbackEventHandlerContract handler)
      {
         // The returned delegate's target is the new adapter instance, so the adapter and its
         // ContractHandle live as long as the delegate stays subscribed.
         return new CallbackEventHandlerContractToViewAdapter(handler).Handler;
      }
   }

   [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
   public sealed class ContractToViewAdapterICommandParameter : IContractToViewAdapter<ICommandParameterContract>, ICommandParameter
   {
      private readonly ICommandParameterContract contract;

      [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
      private readonly ContractHandle handle;

      public ContractToViewAdapterICommandParameter(ICommandParameterContract contract)
      {
         this.contract = contract;
         // Taken only for lifetime management: it keeps the contract alive for as long as this
         // adapter is reachable.
         handle = new ContractHandle(this.contract);
      }

      public string Key
      {
         get { return SourceContract.Key; }
      }

      public string Value
      {
         get { return SourceContract.Value; }
      }

      public ICommandParameterContract SourceContract
      {
         get { return contract; }
      }
   }

   [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
   public sealed class ContractToViewAdapterIExecutionContext : IContractToViewAdapter<IExecutionContextContract>, IExecutionContext
   {
      private readonly IExecutionContextContract contract;

      [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
      private readonly ContractHandle handle;

      public ContractToViewAdapterIExecutionContext(IExecutionContextContract contract)
      {
         this.contract = contract;
         handle = new ContractHandle(this.contract);
      }

      public string Identifier
      {
         get { return SourceContract.Identifier; }
      }

      public string Thumbprint
      {
         get { return SourceContract.Thumbprint; }
      }

      public string InstallLocation
      {
         get { return SourceContract.InstallLocation; }
      }

      public ManagementEndpoint AlternativeEndpoint
      {
         get
         {
            // A fresh ManagementEndpoint is built on each read from the contract's Address and
            // Thumbprint, so changing the returned value does not reach the contract.
            ManagementEndpoint alternativeEndpoint = new ManagementEndpoint();
            alternativeEndpoint.Address = SourceContract.AlternativeEndpoint.Address;
            alternativeEndpoint.Thumbprint = SourceContract.AlternativeEndpoint.Thumbprint;
            return alternativeEndpoint;
         }
      }

      public System.Collections.Generic.IList<ManagementEndpoint> Endpoints
      {
         get
         {
            // Each element is copied field by field in both directions, so an endpoint read from
            // this list or written into it is a new object, not the one the caller holds.
            return CollectionAdapters.ToIList<ManagementEndpointContract, ManagementEndpoint>(SourceContract.Endpoints,
                   (ManagementEndpointContract contract) =>
                   {
                      return new ManagementEndpoint { Address = contract.Address, Thumbprint = contract.Thumbprint };
                   },
                   (ManagementEndpoint view) =>
                   {
                      return new ManagementEndpointContract { Address = view.Address, Thumbprint = view.Thumbprint };
                   });
         }
      }

      public IExecutionContextContract SourceContract
      {
         get { return contract; }
      }
   }

   [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
   public sealed class ContractToViewAdapterICommandError : IContractToViewAdapter<ICommandErrorContract>, ICommandError
   {
      private readonly ICommandErrorContract contract;

      [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
      private readonly ContractHandle handle;

      public ContractToViewAdapterICommandError(ICommandErrorContract contract)
      {
         this.contract = contract;
         handle = new ContractHandle(this.contract);
      }

      public string Code
      {
         get { return SourceContract.Code; }
      }

      public string Message
      {
         get { return SourceContract.Message; }
      }

      public string TechnicalInformation
      {
         get { return SourceContract.TechnicalInformation; }
      }

      public ICommandErrorContract SourceContract
      {
         get { return contract; }
      }
   }
}
