namespace EvteTo.RaldaVik.Management.Commands.Pipeline
{
    using System.AddIn.Contract;

    /// <summary>
    /// Interface for a contract to view adapter.
    /// </summary>
    /// <typeparam name="TContract">The type of the contract to be adapted to a view.</typeparam>
    public interface IContractToViewAdapter<TContract>
        where TContract : IContract
    {
        /// <summary>
        /// Gets the original contract to which the add-in communicates.
        /// </summary>
        TContract SourceContract { get; }
    }
}
