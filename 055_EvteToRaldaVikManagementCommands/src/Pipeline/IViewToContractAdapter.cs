namespace EvteTo.RaldaVik.Management.Commands.Pipeline
{
    /// <summary>
    /// Interface for a view to contract adapter.
    /// </summary>
    /// <typeparam name="TView">The type of the view to be adapted to a contract.</typeparam>
    public interface IViewToContractAdapter<TView> 
    {
        /// <summary>
        /// Gets the original view to which the parent uses.
        /// </summary>
        TView SourceView { get; }
    }
}
