/*
 * Two interfaces let a pipeline adapter return what it wraps: SourceView for view-to-contract
 * adapters and SourceContract for contract-to-view adapters.
 */
using System.AddIn.Contract;

namespace EvteTo.RaldaVik.Management.Commands.Pipeline
{
   public interface IViewToContractAdapter<TView>
   {
      TView SourceView
      {
         get;
      }
   }

   public interface IContractToViewAdapter<TContract> where TContract : IContract
   {
      TContract SourceContract
      {
         get;
      }
   }
}
