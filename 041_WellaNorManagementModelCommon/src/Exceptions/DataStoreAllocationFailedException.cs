/*
 * Declares an Exception subclass whose three constructors pass an optional message and inner
 * exception straight to the base Exception.
 */
using System;

namespace WellaNor.ManagementModel.Common.Exceptions
{
    public class DataStoreAllocationFailedException : Exception
    {
        public DataStoreAllocationFailedException() {}
        public DataStoreAllocationFailedException(string message) : base(message) { }
        public DataStoreAllocationFailedException(string message, Exception inner) : base(message, inner) { }
    }
}
