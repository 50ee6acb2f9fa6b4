using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;

namespace EvteTo.Cafe.GenericRestClient
{
    /**
     * Implements a synchronous IEnumerable whose elements are fetched asynchronously in pages
     * using a batching GET endpoint of a RESTful server.
     *  e.g.:
     *     GET /v1/zone
     */
    class PagedRequestEnumerable<T> : IEnumerable<T>
    {
        /// <summary>
        /// One enumerator is created here and handed to the first GetEnumerator call; every later
        /// call gets a new enumerator, so each loop makes its own pass through the pages.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Enumerator is disposed by this class")]
        public PagedRequestEnumerable(Uri baseUri, PagedRequestEnumerator<T>.PerformRequest requestFn, int? pageSize)
        {
            this.Enumerator = new PagedRequestEnumerator<T>(baseUri, requestFn, pageSize);
            this.newEnumerator = () => new PagedRequestEnumerator<T>(baseUri, requestFn, pageSize);
        }

        public PagedRequestEnumerator<T> Enumerator { get; private set; }

        private readonly Func<PagedRequestEnumerator<T>> newEnumerator;
        private bool enumeratorTaken;

        /**
         * Factory method that does not preload the pages.
         *  - It's okay to call this from a non-async method
         */
        public static Task<IEnumerable<T>> Create(Uri baseUri, PagedRequestEnumerator<T>.PerformRequest requestFn)
        {
            // No request is made here. The first page is fetched when enumeration starts, and a
            // null pageSize leaves the page size to the enumerator.
            return Task.FromResult<IEnumerable<T>>(new PagedRequestEnumerable<T>(baseUri, requestFn, null));
        }

        public static Task<IEnumerable<T>> Create(Uri baseUri, PagedRequestEnumerator<T>.PerformRequest requestFn, int? pageSize)
        {
            return Task.FromResult<IEnumerable<T>>(new PagedRequestEnumerable<T>(baseUri, requestFn, pageSize));
        }

        /**
         * Factory method that will preload all pages as soon as possible
         *  - It's okay to call this from a non-async method.
         */
        public static Task<IEnumerable<T>> CreateAndPreload(Uri baseUri, PagedRequestEnumerator<T>.PerformRequest requestFn)
        {
            var enumerable = new PagedRequestEnumerable<T>(baseUri, requestFn, null);
            // The Task returned by WaitAllAsync is already running, as async methods return it,
            // so it is not started again here.
            enumerable.Enumerator.WaitAllAsync();
            return Task.FromResult<IEnumerable<T>>(enumerable);
        }       

        #region IEnumerable<T> implementations

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            if (this.enumeratorTaken)
            {
                return this.newEnumerator();
            }

            this.enumeratorTaken = true;
            return this.Enumerator;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<T>)this).GetEnumerator();
        }

        #endregion
    }
}
