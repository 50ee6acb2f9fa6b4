/*
 * Defines an exception for a failed data store allocation, with the three standard constructors
 * that pass the message and inner exception to Exception.
 */
using System;

namespace WellaNor.Common.Exceptions
{
    public class DataStoreAllocationFailedException : Exception
    {
        public DataStoreAllocationFailedException() { }
        public DataStoreAllocationFailedException(string message) : base(message) { }
        public DataStoreAllocationFailedException(string message, Exception inner) : base(message, inner) { }
    }
}
