namespace WellaNor.Web.Common.Refactoring.Logic
{
    using System.Diagnostics.CodeAnalysis;
    using System.Collections.Generic;

    /// <summary>
    /// The IBaseLogic defines the contract implemented by logic classes to perform CRUD operations 
    /// on objects. 
    /// </summary>
    /// <typeparam name="TViewMod">The type of the object to return</typeparam>
    /// <typeparam name="TInputMod">The type of the input to the method create</typeparam>
    public interface IBaseLogic<TViewMod, TInputMod> where TViewMod : TInputMod
    {
        /// <summary>
        /// Returns all the items returned by the call to GetItems that are accepted by Accept.
        /// </summary>
        /// <returns>An IEnumerable with the results of the operation</returns>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1024:UsePropertiesWhereAppropriate")]
        IEnumerable<TViewMod> GetAll(params string[] tasks);

        /// <summary>
        /// Returns the view model item identified by the id of the item.
        /// </summary>
        /// <param name="id">The id of an item</param>
        /// <returns>The item if found or null otherwise</returns>
        TViewMod GetById(object id);

        /// <summary>
        /// Creates a new view item in the underlying storage
        /// </summary>
        /// <param name="item">A view model item</param>
        void Create(TInputMod item);

        /// <summary>
        /// Updates the view item in the underlying storage
        /// </summary>
        /// <param name="item">A view model item</param>
        void Update(TInputMod item);

        /// <summary>
        /// Deletes the view item from the underlying storage
        /// </summary>
        /// <param name="item">A view model item</param>
        void Delete(TInputMod item);
    }
}
