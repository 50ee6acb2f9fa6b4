/*
 * Extends the standard IAsyncResult so callers can read the async state as type T.
 */
using System;

namespace WellaNor.Common.Waiters
{
    public interface IAsyncResult<T> : IAsyncResult
    {
        T AsyncStateT { get; }
    }
}
