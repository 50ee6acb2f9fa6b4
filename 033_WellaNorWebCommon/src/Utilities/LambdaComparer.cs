/*
 * Adapts equality and hash delegates to IEqualityComparer<T>, so a lambda can be passed where LINQ
 * set operators expect a comparer. Equals and GetHashCode forward to the stored delegates.
 */
using System;
using System.Collections.Generic;

namespace WellaNor.Web.Common.Utilities
{
    public class LambdaComparer<T> : IEqualityComparer<T>
    {
        private readonly Func<T, T, bool> lambdaComparer;
        private readonly Func<T, int> lambdaHash;

        /// <summary>
        /// The default hash returns 0 for every item, so all items share one bucket and hash-based
        /// operators must call the equality lambda pair by pair, which keeps results correct but
        /// makes lookups linear.
        /// </summary>
        public LambdaComparer(Func<T, T, bool> lambdaComparer) :
            this(lambdaComparer, o => 0)
        {
        }

        public LambdaComparer(Func<T, T, bool> lambdaComparer, Func<T, int> lambdaHash)
        {
            if (lambdaComparer == null)
            {
                throw new ArgumentNullException("lambdaComparer");
            }
            if (lambdaHash == null)
            {
                throw new ArgumentNullException("lambdaHash");
            }

            this.lambdaComparer = lambdaComparer;
            this.lambdaHash = lambdaHash;
        }

        public bool Equals(T x, T y)
        {
            return lambdaComparer(x, y);
        }

        public int GetHashCode(T obj)
        {
            return lambdaHash(obj);
        }
    }
}
