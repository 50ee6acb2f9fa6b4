/*
 * Declares per-key coordination of concurrent transactions. A thread asks GetCompletionEvent for a
 * key: a null result means it may proceed, while a returned event means another thread holds the
 * key until the given deadline. The holder calls SetCompletionEvent when done, which removes the
 * event so later callers see the key as free. Waiters learn only that the transaction ended, not
 * whether it succeeded.
 */
using System;
using System.Threading;

namespace WellaNor.Common.Synchronization
{
    /// <summary>
    /// The deadline out value means something only when the returned event is non-null, and
    /// WaitTimeout bounds how long a thread may wait on that event.
    /// </summary>
    public interface IDuplicateKeyManager<TKey>
    {
        /// <summary>
        /// The amount of time a thread may wait for another concurrent thread
        /// to complete a transaction on a particular key.
        /// </summary>
        TimeSpan WaitTimeout { get; set; }

        /// <summary>
        /// Obtain the completion ManualResetEvent for a particular key and a deadline.
        /// 
        /// If the ManualResetEvent isn't in the collection, the key is not being
        /// used in another transaction, and GetCompletionEvent returns null.
        /// The deadline out parameter is undefined.
        /// 
        /// If the ManualResetEvent is in the collection, then the transaction is
        /// in progress and the deadline out parameter is set to the time at which
        /// the transaction will finish.  GetCompletionEvent returns the ManualResetEvent.
        /// </summary>
        /// <param name="key">Key to look up the ManualResetEvent</param>
        /// <param name="deadline">The time at which the transaction will finish</param>
        ManualResetEvent GetCompletionEvent(TKey key, out DateTime deadline);

        /// <summary>
        /// Remove the ManualResetEvent associated with a key indicating that the 
        /// transaction is considered complete.
        /// 
        /// No notification of the transaction's real success/failure is provided.
        /// The team that uses DuplicateKeyManager may query the transaction table(s)
        /// to determine if a transaction was successful by other means.
        /// </summary>
        /// <param name="key">Key to remove the ManualResetEvent on.</param>
        void SetCompletionEvent(TKey key);
    }
}
