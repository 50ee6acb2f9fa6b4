namespace EvteTo.RaldaVik.Management.Commands.Pipeline
{
    using System.AddIn.Contract;
    using System.Runtime.Remoting;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Use this class to adapt contracts to views and vice versa.
    /// </summary>
    public static class Adapt
    {
        /// <summary>
        /// Converts a contract to it's appropriate view type, using an adapter.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter")]
        public static TView ToView<TContract, TView, TAdapter>(TContract contract)
            where TContract : IContract
            where TAdapter : class, TView
        {
            // An adapter of the exact type that lives in this app domain is handed back as is, so
            // a round trip does not wrap it twice; a transparent proxy reports a type, but the
            // object behind it sits in another domain and must still be wrapped.
            if (!RemotingServices.IsObjectOutOfAppDomain(contract) && contract.GetType().Equals(typeof(TAdapter)))
            {
                return contract as TAdapter;
            }

            // The adapter must declare a public constructor taking exactly TContract; without one
            // the lookup yields null and Invoke fails.
            var constructor = typeof(TAdapter).GetConstructor(new[] { typeof(TContract) });
            return constructor.Invoke(new object[] { contract }) as TAdapter;
        }

        /// <summary>
        /// Converts a view to it's appropriate contract type, using an adapter.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter")]
        public static TContract ToContract<TView, TContract, TAdapter>(TView view)
            where TContract : IContract
            where TAdapter : class, TContract
        {
            // Mirror of ToView: a local view that is already the requested adapter is returned
            // unwrapped, anything remote or of another type gets a new adapter.
            if (!RemotingServices.IsObjectOutOfAppDomain(view) && view.GetType().Equals(typeof(TAdapter)))
            {
                return view as TAdapter;
            }

            // The adapter must declare a public constructor taking exactly TView, or this lookup
            // yields null.
            var constructor = typeof(TAdapter).GetConstructor(new[] { typeof(TView) });
            return constructor.Invoke(new object[] { view }) as TAdapter;
        }
    }
}
