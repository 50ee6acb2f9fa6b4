using System;
using System.AddIn.Contract;
using System.Reflection;
using System.Runtime.Remoting;
using System.Diagnostics.CodeAnalysis;

namespace EvteTo.RaldaVik.Management.Commands.Pipeline
{
   /// <summary>
   /// Converts between contracts and views for the add-in pipeline. When the object is local and
   /// already the adapter type, it is unwrapped instead of wrapped again, which avoids stacking
   /// adapters on round trips.
   /// </summary>
   public static class Adapt
   {
      [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter")]
      public static TView ToView<TContract, TView, TAdapter>(TContract contract)
            where TContract : IContract
            where TAdapter : class, TView
      {
         // for performance, if we are on the same side, shortcut. this is an optimization
         if (!RemotingServices.IsObjectOutOfAppDomain(contract) && contract.GetType().Equals(typeof(TAdapter)))
         {
            // return the real object, don't bother adapting
            return (TView)(object)(contract as TAdapter);
         }
         // else we are on opposite sides, need to adapt
         ConstructorInfo info = typeof(TAdapter).GetConstructor(new Type[] { typeof(TContract) });
         // return the adapter
         return (TView)(object)(info.Invoke(new object[] { contract }) as TAdapter);
      }

      [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter")]
      public static TContract ToContract<TView, TContract, TAdapter>(TView view)
            where TContract : IContract
            where TAdapter : class, TContract
      {
         // for performance, if we are on the same side, shortcut. this is an optimization
         if (!RemotingServices.IsObjectOutOfAppDomain(view) && view.GetType().Equals(typeof(TAdapter)))
         {
            // return the real object, don't bother adapting
            return (TContract)(object)(view as TAdapter);
         }
         // else we are on opposite sides, need to adapt
         ConstructorInfo info = typeof(TAdapter).GetConstructor(new Type[] { typeof(TView) });
         // return the adapter
         return (TContract)(object)(info.Invoke(new object[] { view }) as TAdapter);
      }
   }
}
