/*
 * Declares a typed Begin/End wait pattern whose callbacks receive the caller's state as T.
 */
using System;

namespace WellaNor.Common.Waiters
{
    public delegate bool AsyncWaitContinueCallback<T>(T state);
    public delegate void AsyncCallback<T>(IAsyncResult<T> ar);

    public interface IAsyncWait<T>
    {
        IAsyncResult<T> BeginWait(TimeSpan interval, TimeSpan timeout, AsyncWaitContinueCallback<T> waitContinueCallback, AsyncCallback<T> waitCompletionCallback, T state);
        /// <summary>
        /// Takes the typed result that BeginWait returns.
        /// </summary>
        void EndWait(IAsyncResult<T> asyncResult);
    }
}
