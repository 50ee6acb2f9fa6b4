using System;

namespace WellaNor.Common.Waiters
{
    /// <summary>
    /// Defines the asynchronous waiter callbacks
    /// </summary>
    /// <typeparam name="T">Represents the context</typeparam>
    public interface IAsynchronousWaiterCallbacks<T>
    {
        /// <summary>
        /// Returns true if the waiter condition still exists 
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        bool IsWaitConditionExist(T context);

        /// <summary>
        /// Called when the waiter condition is no longer exist
        /// </summary>
        /// <param name="context"></param>
        void OnWaitComplete(T context);

        /// <summary>
        /// Called when the waiter timeout is expired 
        /// </summary>
        /// <param name="context"></param>
        void OnWaitTimeout(T context);

        /// <summary>
        /// Called when the waiter failed on some error
        /// </summary>
        /// <param name="context"></param>
        /// <param name="exception"></param>
        void OnWaitError(T context, Exception exception);
    }
}
