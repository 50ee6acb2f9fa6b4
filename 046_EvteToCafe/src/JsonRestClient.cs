using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using EvteTo.Cafe.ErrorTypes;
using EvteTo.Cafe.GenericRestClient;
using WellaNor.Common.Client;
using WellaNor.Common.Tracking;

namespace EvteTo.Cafe
{
    /// <summary>
    /// JSON Rest Client
    /// </summary>
    public class JsonRestClient : WellaNor.Common.Client.RestClient
    {
        /// <summary>
        /// Name of the Log Category
        /// </summary>
        public const string CafeLogCategory = "EvteTo.Cafe";

        /// <summary>
        /// Constructor using an HTTPClient parameter
        /// </summary>
        /// <param name="httpClient">HTTPClient containing default settings such as the base URI</param>
        public JsonRestClient(HttpClient httpClient)
            : base(httpClient,
                new JsonNetFormatter(new JsonSerializerSettings()))
        {
            // Log entries written by this client and by every subclass are filed under this
            // category.
            this.LogCategory = CafeLogCategory;
        }

        #region GET Requests

        /// <summary>
        /// Obtain the paginated results of the provided GET request.
        /// </summary>
        /// <typeparam name="T">The expected type of each resource in the GenericServiceResponse ContentType</typeparam>
        /// <param name="resource">Requested resource</param>
        /// <param name="pageSize">number of records to fetch per call.</param>
        /// <returns>Enumerable Sequence of object T</returns>
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed")]
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public Task<IEnumerable<T>> GetPagedResource<T>(Uri resource, int? pageSize = null)
        {
            CheckDisposed();

            // The request delegate gets a GenericServiceResponse of T for each page, and
            // PagedRequestEnumerable turns those pages into one sequence; a null pageSize is
            // passed through unchanged.
            return PagedRequestEnumerable<T>.Create(resource, GetResource<GenericServiceResponse<T>>, pageSize);
        }

        /// <summary>
        /// Obtain the paginated results of the provided GET request.
        /// </summary>
        /// <typeparam name="T">The expected type of each resource in the GenericServiceResponse ContentType</typeparam>
        /// <param name="resource">Requested resource</param>
        /// <param name="pageSize">number of records to fetch per call.</param>
        /// <returns>Enumerable Sequence of object T</returns>
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed")]
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public Task<IEnumerable<T>> GetPagedResourceOrDefault<T>(Uri resource, int? pageSize = null)
        {
            CheckDisposed();

            // Same as GetPagedResource, except that pages are fetched with GetResourceOrDefault
            // rather than GetResource.
            return PagedRequestEnumerable<T>.Create(resource, GetResourceOrDefault<GenericServiceResponse<T>> , pageSize);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Handles Error Responses from the server
        /// </summary>
        /// <typeparam name="TResponse">The expected type of response</typeparam>
        /// <param name="request">Request that was made</param>
        /// <param name="response">Response Message from the server</param>
        /// <param name="cancellationToken">A cancel token to abort request</param>
        /// <returns>Response type that was provided</returns>
        protected override async Task<TResponse> HandleErrorResponse<TResponse>(ObjectContent request, HttpResponseMessage response, CancellationToken cancellationToken)
        {
            // To get results in cases in which CWP returns error details following authentication errors (e.g. 403 Forbidden), we look for
            // a JSON type to set the content, try to deserialize the content into an ErrorResponse object, and create a
            // JsonResponseException using the content of the ErrorResponse.
            try
            {
                // Only a body whose media type the formatter supports is read as an ErrorResponse.
                // A response with no Content-Type makes this line throw, and the bare catch below
                // sends it on to the base handling.
                if (this.MediaTypeFormatter.SupportedMediaTypes.Select(m => m.MediaType).Contains(response.Content.Headers.ContentType.MediaType))
                {
                    // The client's own formatter is used here so that error bodies are read with
                    // the same JSON settings as normal responses.
                    ErrorResponse errorResponse = await response.Content.ReadAsAsync<ErrorResponse>(new MediaTypeFormatter[] { MediaTypeFormatter }, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                    if (errorResponse != null)
                    {
                        // The server's error list is carried on the exception, so callers see
                        // those errors rather than only the status code.
                        JsonResponseException e = new JsonResponseException(request, errorResponse.Errors, response);

                        Logs.WriteFormatted(TraceEventType.Verbose, LogCategory, "Json Error: ({0})", e.Message);
                        throw e;
                    }
                }
            }
            catch (JsonResponseException)
            {
                // This rethrow is needed because the bare catch below would otherwise swallow the
                // exception built above.
                throw;
            }
            // Ignore other exceptions and proceed with default handling
            catch
            {
            }

            // This line is reached when the body is not JSON, when it deserializes to null, or
            // when reading it failed.
            return await base.HandleErrorResponse<TResponse>(request, response, cancellationToken);
        }

        #endregion
    }
}
