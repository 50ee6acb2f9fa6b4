/*
 * Lazily enumerates the items of a paged REST collection, fetching pages through a caller-supplied
 * request function. Construction starts the first-page request, and its metadata sets the page
 * size, page count and total element count. MoveNext waits for that, starts the next page's
 * request, then advances the position, the page and the in-page index. Current blocks on the
 * current page's task and indexes into its content, while WaitAllAsync requests every remaining
 * page and awaits them all. A single lock guards the position fields and the array of page tasks
 * that these methods share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace EvteTo.Cafe.GenericRestClient
{
    internal class PagedRequestEnumerator<T> : IEnumerator<T>
    {
        /// <summary>
        /// Called with a URI that carries limit and page query parameters; the task it returns is
        /// stored as that page's slot in requests.
        /// </summary>
        public delegate Task<GenericServiceResponse<T>> PerformRequest(Uri requestUri);

        public PagedRequestEnumerator(Uri baseUri, PerformRequest requestFn, int? pageSize)
        {
            this.Uri             = baseUri;
            this.requestFunction = requestFn;
            this.PageSize        = pageSize;

            this.requests        = null;
            this.positionLock    = new object();
            this.currentPosition = -1;
            this.currentPage     = 0;
            this.currentIndex    = -1;
            this.totalPages      = 0;
            this.totalCount      = 0;

            // Creating the enumerator already issues the first request; MoveNext and WaitAllAsync
            // wait on this task before reading the page counts.
            this.InitializeTask = this.InitializeAndGetFirstPage();
        }

        public Uri Uri { get; private set; }
        public int? PageSize { get; private set; }

        private PerformRequest             requestFunction = null;
        private Task<GenericServiceResponse<T>>[] requests = null;
        private object               positionLock    = new object();
        /// <summary>
        /// currentPosition counts elements across all pages, starting at -1 before the first
        /// MoveNext; currentPage and currentIndex locate the same element inside requests.
        /// </summary>
        private int                  currentPosition = -1,
                                     currentPage     = 0,
                                     currentIndex    = -1,

                                     totalPages      = 0,
                                     totalCount      = 0;
        
        private Task<GenericServiceResponse<T>> InitializeTask { get; set; }

        public void Reset()
        {
            // This waits on a fresh first-page request, while InitializeTask still holds the task
            // started by the constructor.
            this.InitializeAndGetFirstPage().Wait();
        }

        public bool MoveNext()
        {
            this.InitializeTask.Wait();
            lock (this.positionLock)
            {
                // Requesting page currentPage + 1 on each step keeps the following page in flight
                // while the current one is read; RequestPage skips slots already filled.
                if (this.currentPage + 1 < this.totalPages) this.RequestPage(this.currentPage + 1);

                this.currentPosition++;
                this.currentIndex++;
                
                // Once the index passes the page size, the finished page's task is dropped (and
                // disposed if completed) so only pages in use stay held. For example, with a page size of 20,
                // the position 20 becomes page 1, index 0.
                if (this.currentIndex >= this.PageSize)
                {
                    var finishedPage = this.requests[this.currentPage];
                    this.requests[this.currentPage] = null;
                    if (finishedPage.IsCompleted) finishedPage.Dispose();
                    this.currentPage++;
                    this.currentIndex = 0;
                }
                
                // Ends once the position reaches totalCount; with 45 elements, the 46th call moves
                // the position to 45 and returns false.
                return this.currentPosition < this.totalCount;
            }
        }

        public async Task<GenericServiceResponse<T>> InitializeAndGetFirstPage()
        {
            lock (this.positionLock)
            {
                this.currentPosition  = -1;
                this.currentPage      = 0;
                this.currentIndex     = -1;

                this.requests         = null;
                
                this.totalPages       = 0;
                this.totalCount       = 0;
            }

            // The first request carries only the limit parameter and no page number; later pages
            // send one-based page numbers.
            var task = this.requestFunction(AddLimitAndPageToUrl(this.Uri, this.PageSize));
            GenericServiceResponse<T> page = await task.ConfigureAwait(false);

            lock (this.positionLock)
            {
                // A null response leaves totalCount at 0, so the first MoveNext returns false.
                if (page == null)
                {
                    this.PageSize   = 0;
                    this.totalPages = 1;
                }
                else if (page.Metadata == null)
                {
                    // Without metadata the response is taken as the whole collection on a single
                    // page, sized by its content count.
                    this.PageSize   = page.Content.Count;
                    this.totalPages = 1;
                    this.totalCount = page.Content.Count;
                }
                else
                {
                    this.PageSize   = page.Metadata.Size;
                    // Math.Max keeps at least one slot, so the first task can always be stored in
                    // requests[0].
                    this.totalPages = Math.Max(1, page.Metadata.TotalPages);
                    this.totalCount = page.Metadata.TotalElements;
                }
                this.requests    = new Task<GenericServiceResponse<T>>[this.totalPages];
                this.requests[0] = task;
            }
            return page;
        }

        public async Task<bool> WaitAllAsync()
        {
            await this.InitializeTask.ConfigureAwait(false);

            lock (this.positionLock)
            {
                // Starts at 1 because slot 0 holds the first-page task; pages that MoveNext has
                // already requested are left as they are.
                for (int i = 1; i < this.totalPages; i++)
                {
                    RequestPage(i);
                }
            }
            // Awaited after the lock is released, since a lock statement cannot contain an await.
            await Task.WhenAll(this.requests).ConfigureAwait(false);

            return true;
        }

        T IEnumerator<T>.Current => GetCurrentElementBlocking();
        object IEnumerator.Current => GetCurrentElementBlocking();

        /// <summary>
        /// A convenience function to parse and cast a URI
        /// and return a new URI object that will always have a
        /// page size designator and the new page
        /// </summary>
        private static Uri AddLimitAndPageToUrl(Uri baseUri, int? limit, int? page = null)
        {
            // Splitting on both '?' and '&' gives the path first and then each name=value pair,
            // and each pair is split at its first '=' only. With "items?sort=name", limit 20 and
            // page 3, the result is "items?sort=name&limit=20&page=3", and an existing limit or
            // page entry is overwritten.
            var uriParts = baseUri.ToString().Split('?', '&');
            var nv = uriParts.Skip(1).Select(x => x.Split(new char[] { '=' }, 2))
                                     .ToDictionary(i => i.First(), i => i.Last());

            if (limit.HasValue)
            {
                // InvariantCulture keeps culture-specific number formatting out of the query
                // string.
                nv["limit"] = limit.Value.ToString(CultureInfo.InvariantCulture);
            }
            if (page.HasValue)
            {
                nv["page"] = page.Value.ToString(CultureInfo.InvariantCulture);
            }

            // With no query parameters at all, the URI passed in is returned unchanged.
            if (nv.Count > 0)
            {
                return new Uri($"{uriParts[0]}?{string.Join("&", nv.Select(kv => $"{kv.Key}={kv.Value}").ToArray())}", UriKind.Relative);
            }
            
            return baseUri;
        }

        private T GetCurrentElementBlocking()
        {
            lock (this.positionLock)
            {
                // Result blocks until the page task finishes, and because this happens under the
                // lock, MoveNext callers wait as well.
                GenericServiceResponse<T> page = this.requests[currentPage].Result;
                return page.Content[currentIndex];
            }
        }

        private void RequestPage(int i)
        {
            if (this.requests[i] == null)
            {
                // Pages are numbered from one in the request, so array slot i asks for page i + 1.
                this.requests[i] = this.requestFunction(AddLimitAndPageToUrl(this.Uri, this.PageSize, i + 1));
            }
        }
        

        #region Boilerplate IEnumerator junk

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool disposed = false;
        protected virtual void Dispose(bool disposing)
        {
            lock (this.positionLock)
            {
                if (!disposed)
                {
                    if (disposing)
                    {
                        // Only completed tasks are disposed, because Task.Dispose throws on a task
                        // that is still running.
                        for (int i = 0; i < this.totalPages; i++)
                        {
                            if (this.requests[i] != null && this.requests[i].IsCompleted)
                            {
                                this.requests[i].Dispose();
                            }
                        }
                        this.requests = null;
                    }

                    // The flag makes later Dispose calls do nothing.
                    disposed = true;
                }
            }
        }

        #endregion
        
        #endregion
        
    }
}
