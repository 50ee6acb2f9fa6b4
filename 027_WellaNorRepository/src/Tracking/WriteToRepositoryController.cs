using System;

namespace WellaNor.Repository.Tracking
{
    ///--------------------------------------------------------------------------------
    /// <summary>
    ///    Delegate that fills the property collection and adds the object to be saved
    ///    to tracking to the collection.
    /// </summary>
    /// <returns>
    /// result - True if data successfully added to the collection
    /// </returns>
    /// --------------------------------------------------------------------------------
    public delegate bool WriteToRepositoryController();
}
