namespace WellaNor.Common.Client
{
  #region Using Directives
  
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Net;
  using System.Net.Http;
  using System.Net.Http.Formatting;
  using System.Text;
  using System.Threading;
  using System.Threading.Tasks;
  using WellaNor.Common.Tracking;
  using System.IO;
  using System.Diagnostics;
  using System.Globalization;
  using DistributedTracing = WellaNor.Common.Tracking.DistributedTracing;
  using System.Diagnostics.CodeAnalysis;
  using WellaNor.Common.Utils;
  
  #endregion
  
  public class RestClient : IDisposable
  {
    #region Fields
    public const string DefaultLogCategory = "WellaNor.Common.Client";

    private static int requestCounter;
    private IEnumerable<MediaTypeFormatter> messageFormatters;
    private bool disposed;
    /// <summary>
    /// A single Stopwatch is shared by all calls on this instance. If calls overlap on one
    /// instance, each Start resets the clock, so logged durations cover only the latest start.
    /// </summary>
    private Stopwatch stopWatch;

    private readonly HttpStatusCode[] HttpStatusCodesOkCreatedAccepted =
      new[]
        {
          HttpStatusCode.OK, HttpStatusCode.Created, HttpStatusCode.Accepted
        };

    private readonly HttpStatusCode[] HttpStatusCodesOk = new[] { HttpStatusCode.OK };
    #endregion
    
    #region Constructor

    /// <summary>Initializes a new instance of the <see cref="RestClient"/> class.
    ///</summary>
    ///<param name="httpClient">HttpClient - Real or Fake httpClient</param>
    /// <param name="mediaTypeFormatter">The media type formatter.</param>
    protected RestClient(HttpClient httpClient, MediaTypeFormatter mediaTypeFormatter)
    {
      MediaTypeFormatter = mediaTypeFormatter;
      // ReadAsAsync is given only this formatter, so replies must be in a media type it can read.
      messageFormatters = new[] { MediaTypeFormatter };
      
      HttpClient = httpClient;
      stopWatch = new Stopwatch();
      LogCategory = DefaultLogCategory;
      // This turns on TLS 1.1 and 1.2 through ServicePointManager, which is process-wide. Creating
      // any client therefore changes the protocols for every HTTP call in the process.
      SslHelper.EnableSslInServicePointManager(SecurityProtocolType.Tls11);
      SslHelper.EnableSslInServicePointManager(SecurityProtocolType.Tls12);
    }

    #endregion

    #region Properties

    public string LogCategory { get; set; }

    /// <summary>Gets or sets the http client.</summary>
    public HttpClient HttpClient { get; protected set; }

    /// <summary>
    /// Interlocked keeps ids unique across every RestClient instance and thread. The ids only label
    /// log lines, so they are not reset and can wrap past int.MaxValue.
    /// </summary>
    protected static int NextRequestId
    {
      get { return Interlocked.Increment(ref requestCounter); }
    }

    protected MediaTypeFormatter MediaTypeFormatter { get; private set; }

    #endregion

    #region Methods

    #region Operators

    /// <summary>The get resource.</summary>
    /// <param name="resource">The resource.</param>
    /// <typeparam name="T">The request generic type.</typeparam>
    /// <returns>The <see cref="Task"/>.</returns>
    public Task<T> GetResource<T>(Uri resource)
    {
      return GetResource<T>(resource, CancellationToken.None);
    }

    /// <summary>The get resource.</summary>
    /// <param name="resource">The resource.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <typeparam name="T">The request generic type.</typeparam>
    /// <returns>The <see cref="Task"/>.</returns>
    public async Task<T> GetResource<T>(Uri resource, CancellationToken cancellationToken)
    {
      CheckDisposed();
      cancellationToken.ThrowIfCancellationRequested();

      var id = NextRequestId;

      StartStopWatch();

      HttpResponseMessage result = await RetryWebRequestWrapper(id, async () =>
      {
        cancellationToken.ThrowIfCancellationRequested();

        Logs.WriteFormatted(TraceEventType.Verbose, LogCategory, "({0}) GET {1}", id, resource.ToString());

        return await HttpClient.GetAsync(resource, cancellationToken).ConfigureAwait(false);
      }, cancellationToken).ConfigureAwait(false);

      Logs.WriteFormatted(TraceEventType.Verbose, LogCategory, CommonStrings.ResponseStatusCodeFormat, id, result.StatusCode, (int)result.StatusCode, EndStopWatch());
      
      if (result.StatusCode == HttpStatusCode.OK)
      {
        // Only 200 is read as a body. Any other status, including other 2xx codes, goes to
        // HandleErrorResponse, which throws.
        return await result.Content.ReadAsAsync<T>(messageFormatters, cancellationToken).ConfigureAwait(false);
      }

      return await HandleErrorResponse<T>(result, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>The get resource.</summary>
    /// <param name="resource">The resource.</param>
    /// <typeparam name="T">The request generic type.</typeparam>
    /// <returns>The <see cref="Task"/>.</returns>
    public Task<T> GetResourceOrDefault<T>(Uri resource)
    {
      return GetResourceOrDefault<T>(resource, CancellationToken.None);
    }

    /// <summary>The get resource.</summary>
    /// <param name="resource">The resource.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <typeparam name="T">The request generic type.</typeparam>
    /// <returns>The <see cref="Task"/>.</returns>
    public async Task<T> GetResourceOrDefault<T>(Uri resource, CancellationToken cancellationToken)
    {
      CheckDisposed();
      cancellationToken.ThrowIfCancellationRequested();

      var id = NextRequestId;

      StartStopWatch();

      HttpResponseMessage result = await RetryWebRequestWrapper(id, async () =>
      {
        cancellationToken.ThrowIfCancellationRequested();

        Logs.WriteFormatted(TraceEventType.Verbose, LogCategory, "({0}) GET {1}", id, resource.ToString());

        return await HttpClient.GetAsync(resource, cancellationToken).ConfigureAwait(false);
      }, cancellationToken).ConfigureAwait(false);

      Logs.WriteFormatted(TraceEventType.Verbose, LogCategory, CommonStrings.ResponseStatusCodeFormat, id, result.StatusCode, (int)result.StatusCode, EndStopWatch());
      
      if (result.StatusCode == HttpStatusCode.OK)
      {
        return await result.Content.ReadAsAsync<T>(messageFormatters, cancellationToken).ConfigureAwait(false);
      }

      // A 404 gives default(T): null for reference types, or zero/false for value types. The
      // caller cannot tell this apart from a real default body.
      if (result.StatusCode == HttpStatusCode.NotFound)
      {
        return default(T);
      }
      
      return await HandleErrorResponse<T>(result, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>The update or create resource.</summary>
    /// <param name="resource">The resource.</param>
    /// <param name="value">The value.</param>
    /// <typeparam name="T">The request generic type.</typeparam>
    /// <returns>The <see cref="Task"/>.</returns>
    public Task<bool> UpdateOrCreateResource<T>(Uri resource, T value)
    {
      return UpdateOrCreateResource<T>(resource, value, CancellationToken.None);
    }

    /// <summary>The update or create resource.</summary>
    /// <param name="resource">The resource.</param>
    /// <param name="value">The value.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <typeparam name="T">The request generic type.</typeparam>
    /// <returns>The <see cref="Task"/>.</returns>
    public async Task<bool> UpdateOrCreateResource<T>(Uri resource, T value, CancellationToken cancellationToken)
    {
      CheckDisposed();
      cancellationToken.ThrowIfCancellationRequested();

      var id = NextRequestId;
      StartStopWatch();

      HttpResponseMessage result = await RetryWebRequestWrapper(id, async () =>
      {
        cancellationToken.ThrowIfCancellationRequested();

        // A new ObjectContent is built on each try because the content from a failed try has been
        // disposed.
        using (var request = BuildRequestContent(id, value))
        {
          Logs.WriteFormatted(TraceEventType.Verbose, LogCategory, "({0}) POST {1}", id, resource.ToString());

          return await HttpClient.PostAsync(resource, request, cancellationToken).ConfigureAwait(false);
        }
      }, cancellationToken).ConfigureAwait(false);

      Logs.WriteFormatted(TraceEventType.Verbose, LogCategory, CommonStrings.ResponseStatusCodeFormat, id, result.StatusCode, (int)result.StatusCode, EndStopWatch());

      // 201 means the resource was created and 204 means an existing one was updated. The method
      // returns true for created and false for updated.
      if (result.StatusCode == HttpStatusCode.Created)
      {
        return true;
      }

      if (result.StatusCode == HttpStatusCode.NoContent)
      {
        return false;
      }

      // The request content is built again here only so it can be attached to the error. The
      // content sent inside the retry delegate was already disposed by its using block.
      using (var request = BuildRequestContent(id, value))
      {
        return await HandleErrorResponse<bool>(request, result, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>The create resource.</summary>
    /// <param name="resource">The resource.</param>
    /// <param name="value">The value.</param>
    /// <typeparam name="T">The request generic type.</typeparam>
    /// <returns>The <see cref="Task"/>.</returns>
    public Task<Uri> CreateResource<T>(Uri resource, T value)
    {
      return CreateResource<T>(resource, value, CancellationToken.None);
    }

    /// <summary>The create resource.</summary>
    /// <param name="resource">The resource.</param>
    /// <param name="value">The value.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <typeparam name="T">The request generic type.</typeparam>
    /// <returns>The <see cref="Task"/>.</returns>
    public async Task<Uri> CreateResource<T>(Uri resource, T value, CancellationToken cancellationToken)
    {
      CheckDisposed();
      cancellationToken.ThrowIfCancellationRequested();

      var id = NextRequestId;
      StartStopWatch();

      HttpResponseMessage result = await RetryWebRequestWrapper(id, async () =>
      {
        cancellationToken.ThrowIfCancellationRequested();

        using (var request = BuildRequestContent(id, value))
        {
          Logs.WriteFormatted(TraceEventType.Verbose, LogCategory, "({0}) POST {1}", id, resource.ToString());

          return await HttpClient.PostAsync(resource, request, cancellationToken).ConfigureAwait(false);
        }
      }, cancellationToken).ConfigureAwait(false);

      Logs.WriteFormatted(TraceEventType.Verbose, LogCategory, CommonStrings.ResponseStatusCodeFormat, id, result.StatusCode, (int)result.StatusCode, EndStopWatch());

      if (result.StatusCode == HttpStatusCode.Created)
      {
        // Location may be null if the server sends 201 without the header.
        return result.Headers.Location;
      }

      using (var request = BuildRequestContent(id, value))
      {
        return await HandleErrorResponse<Uri>(request, result, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>The put resource.</summary>
    /// <param name="resource">The resource.</param>
    /// <param name="value">The value.</param>
    /// <typeparam name="TRequest">The request generic type.</typeparam>
    /// <typeparam name="TResponse">The response generic type.</typeparam>
    /// <returns>The <see cref="Task"/>.</returns>
    public Task<TResponse> PutResource<TRequest, TResponse>(Uri resource, TRequest value)
    {
      return PutResource<TRequest, TResponse>(resource, value, CancellationToken.None);
    }

    /// <summary>The put resource.</summary>
    /// <param name="resource">The resource.</param>
    /// <param name="value">The value.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <typeparam name="TRequest">The request generic type.</typeparam>
    /// <typeparam name="TResponse">The response generic type.</typeparam>    
    /// <returns>The <see cref="Task"/>.</returns>
    public async Task<TResponse> PutResource<TRequest, TResponse>(Uri resource, TRequest value, CancellationToken cancellationToken)
    {
      CheckDisposed();
      cancellationToken.ThrowIfCancellationRequested();

      var id = NextRequestId;
      StartStopWatch();

      HttpResponseMessage result = await RetryWebRequestWrapper(id, async () =>
      {
        cancellationToken.ThrowIfCancellationRequested();

        using (var request = BuildRequestContent(id, value))
        {
          Logs.WriteFormatted(TraceEventType.Verbose, LogCategory, "({0}) PUT {1}", id, resource.ToString());

          return await HttpClient.PutAsync(resource, request, cancellationToken).ConfigureAwait(false);
        }
      }, cancellationToken).ConfigureAwait(false);

      Logs.WriteFormatted(TraceEventType.Verbose, LogCategory, CommonStrings.ResponseStatusCodeFormat, id, result.StatusCode, (int)result.StatusCode, EndStopWatch());

      // A PUT that replies 201 or 200 must carry a body that can be read as TResponse.
      if (result.StatusCode == HttpStatusCode.Created || result.StatusCode == HttpStatusCode.OK)
      {
        return await result.Content.ReadAsAsync<TResponse>(messageFormatters, cancellationToken).ConfigureAwait(false);
      }
      
      using (var request = BuildRequestContent(id, value))
      {
        return await HandleErrorResponse<TResponse>(request, result, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>The put resource.</summary>
    /// <param name="resource">The resource.</param>
    /// <param name="value">The value.</param>
    /// <typeparam name="TRequest">The request generic type.</typeparam>
    /// <returns>The <see cref="Task"/>.</returns>
    public Task<bool> PutResource<TRequest>(Uri resource, TRequest value)
    {
      return PutResource<TRequest>(resource, value, CancellationToken.None);
    }

    /// <summary>The put resource.</summary>
    /// <param name="resource">The resource.</param>
    /// <param name="value">The value.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <typeparam name="TRequest">The request generic type.</typeparam>
    /// <returns>The <see cref="Task"/>.</returns>
    public async Task<bool> PutResource<TRequest>(Uri resource, TRequest value, CancellationToken cancellationToken)
    {
      CheckDisposed();
      cancellationToken.ThrowIfCancellationRequested();

      var id = NextRequestId;
      StartStopWatch();

      HttpResponseMessage result = await RetryWebRequestWrapper(id, async () =>
      {
        cancellationToken.ThrowIfCancellationRequested();

        using (var request = BuildRequestContent(id, value))
        {
          Logs.WriteFormatted(TraceEventType.Verbose, LogCategory, "({0}) PUT {1}", id, resource.ToString());

          return await HttpClient.PutAsync(resource, request, cancellationToken).ConfigureAwait(false);
        }
      }, cancellationToken).ConfigureAwait(false);

      Logs.WriteFormatted(TraceEventType.Verbose, LogCategory, CommonStrings.ResponseStatusCodeFormat, id, result.StatusCode, (int)result.StatusCode, EndStopWatch());

      if (result.StatusCode == HttpStatusCode.Created)
      {
        return true;
      }
      
      if (result.StatusCode == HttpStatusCode.NoContent)
      {
        return false;
      }

      // 200 counts the same as 204: the resource existed and was updated.
      if (result.StatusCode == HttpStatusCode.OK)
      {
        return false;
      }

      using (var request = BuildRequestContent(id, value))
      {
        return await HandleErrorResponse<bool>(request, result, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>The put resource.</summary>
    /// <param name="resource">The resource.</param>
    /// <returns>The <see cref="Task"/>.</returns>
    public Task<bool> PutResource(Uri resource)
    {
      return PutResource(resource, CancellationToken.None);
    }

    /// <summary>The put resource.</summary>
    /// <param name="resource">The resource.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>The <see cref="Task"/>.</returns>
    public async Task<bool> PutResource(Uri resource, CancellationToken cancellationToken)
    {
      CheckDisposed();
      cancellationToken.ThrowIfCancellationRequested();

      var id = NextRequestId;
      StartStopWatch();

      HttpResponseMessage result = await RetryWebRequestWrapper(id, async () =>
      {
        cancellationToken.ThrowIfCancellationRequested();

        Logs.WriteFormatted(TraceEventType.Verbose, LogCategory, "({0}) PUT {1}", id, resource.ToString());

        // Sends a PUT with no body. No trace-id header is added, because that header is only set
        // by BuildRequestContent.
        return await HttpClient.PutAsync(resource, null, cancellationToken).ConfigureAwait(false);
      }, cancellationToken).ConfigureAwait(false);

      Logs.WriteFormatted(TraceEventType.Verbose, LogCategory, CommonStrings.ResponseStatusCodeFormat, id, result.StatusCode, (int)result.StatusCode, EndStopWatch());
      
      if (result.StatusCode == HttpStatusCode.Created)
      {
        return true;
      }

      if (result.StatusCode == HttpStatusCode.NoContent)
      {
        return false;
      }
      
      if (result.StatusCode == HttpStatusCode.OK)
      {
        return false;
      }

      return await HandleErrorResponse<bool>(result, cancellationToken).ConfigureAwait(false);                
    }

    /// <summary>The post resource.</summary>
    /// <param name="resource">The resource.</param>
    /// <param name="value">The value.</param>
    /// <typeparam name="TRequest">The request generic type.</typeparam>
    /// <typeparam name="TResponse">The response generic type.</typeparam>
    /// <returns>The <see cref="Task"/>.</returns>
    public Task<TResponse> PostResource<TRequest, TResponse>(Uri resource, TRequest value)
    {
      return PostResource<TRequest, TResponse>(resource, value, CancellationToken.None);
    }

    /// <summary>The post resource accept created.</summary>
    /// <param name="resource">The resource.</param>
    /// <param name="value">The value.</param>
    /// <typeparam name="TRequest">The request generic type.</typeparam>
    /// <typeparam name="TResponse">The response generic type.</typeparam>
    /// <returns>The <see cref="Task"/>.</returns>
    public Task<TResponse> PostResourceAcceptCreated<TRequest, TResponse>(Uri resource, TRequest value)
    {
      return PostResourceInternal<TRequest, TResponse>(resource, value, CancellationToken.None, HttpStatusCodesOkCreatedAccepted);
    }

    /// <summary>The post resource.</summary>
    /// <param name="resource">The resource.</param>
    /// <param name="value">The value.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <typeparam name="TRequest">The request generic type.</typeparam>
    /// <typeparam name="TResponse">The response generic type.</typeparam>
    /// <returns>The <see cref="Task"/>.</returns>
    public async Task<TResponse> PostResource<TRequest, TResponse>(
      Uri resource, TRequest value, CancellationToken cancellationToken)
    {
      return await PostResourceInternal<TRequest, TResponse>(resource, value, cancellationToken, HttpStatusCodesOk);
    }

    /// <summary>The post resource.</summary>
    /// <param name="resource">The resource.</param>
    /// <param name="keyValuePairs">The key value pairs.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <typeparam name="TResponse">The response generic type.</typeparam>
    /// <returns>The <see cref="Task"/>.</returns>
    public async Task<TResponse> PostResource<TResponse>(
      Uri resource, Dictionary<string, string> keyValuePairs, CancellationToken cancellationToken)
    {
      CheckDisposed();
      cancellationToken.ThrowIfCancellationRequested();

      var id = NextRequestId;
      StartStopWatch();

      HttpResponseMessage result = await RetryWebRequestWrapper(id, async () =>
      {
        cancellationToken.ThrowIfCancellationRequested();
        
        using (var request = new FormUrlEncodedContent(keyValuePairs))
        {
          Logs.WriteFormatted(TraceEventType.Verbose, LogCategory, "({0}) POST {1}", id, resource.ToString());

          return await HttpClient.PostAsync(resource, request, cancellationToken).ConfigureAwait(false);
        }
      }, cancellationToken).ConfigureAwait(false);

      Logs.WriteFormatted(TraceEventType.Verbose, LogCategory, CommonStrings.ResponseStatusCodeFormat, id, result.StatusCode, (int)result.StatusCode, EndStopWatch());
      
      if (result.StatusCode == HttpStatusCode.OK)
      {
        return await result.Content.ReadAsAsync<TResponse>(messageFormatters, cancellationToken).ConfigureAwait(false);
      }

      return await HandleErrorResponse<TResponse>(result, cancellationToken).ConfigureAwait(false);
    }
    
    /// <summary>The post resource stream.</summary>
    /// <param name="resource">The resource.</param>
    /// <param name="inputStream">The input stream.</param>
    /// <typeparam name="TRequestStream">The request stream type</typeparam>
    /// <returns>The <see cref="Task"/>.</returns>
    public Task<bool> PostResourceStream<TRequestStream>(Uri resource, TRequestStream inputStream)
      where TRequestStream : Stream
    {
      return PostResourceStream(resource, inputStream, CancellationToken.None);
    }
    
    /// <summary>The post resource stream.</summary>
    /// <param name="resource">The resource.</param>
    /// <param name="inputStream">The input stream.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <typeparam name="TRequestStream">The request stream type</typeparam>
    /// <returns>The <see cref="Task"/>.</returns>
    public async Task<bool> PostResourceStream<TRequestStream>(Uri resource, TRequestStream inputStream, CancellationToken cancellationToken)
      where TRequestStream : Stream
    {
      return await PostResourceStream(resource, inputStream, cancellationToken, false).ConfigureAwait(false);
    }

    /// <summary>The post resource stream.</summary>
    /// <param name="resource">The resource.</param>
    /// <param name="inputStream">The input stream.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <param name="multipartContentType">The multipart flag.</param>
    /// <typeparam name="TRequestStream">The request stream type</typeparam>
    /// <returns>The <see cref="Task"/>.</returns>
    public async Task<bool> PostResourceStream<TRequestStream>(Uri resource, TRequestStream inputStream, CancellationToken cancellationToken, bool multipartContentType)
        where TRequestStream : Stream
    {
      // The stream is rewound and copied again on every try, so it must support Seek and Read.
      // Null is rejected here too, before the dispose and cancel checks.
      if (inputStream == null || !inputStream.CanSeek || !inputStream.CanRead)
      {
        throw new ArgumentException("The input stream needs to allow Seek and Read.");
      }

      CheckDisposed();
      cancellationToken.ThrowIfCancellationRequested();
      
      var id = NextRequestId;
      StartStopWatch();

      HttpResponseMessage result = await RetryWebRequestWrapper(id, async () =>
      {
        cancellationToken.ThrowIfCancellationRequested();

        Logs.WriteFormatted(TraceEventType.Verbose, LogCategory, "({0}) POST {1}", id, resource.ToString());

        // Rewinding matters because a copy made on an earlier try leaves the source at its end.
        inputStream.Position = 0;
        using (var stream = new MemoryStream())
        {
          inputStream.CopyTo(stream);
          stream.Position = 0;

          HttpContent streamContent;

          // This is needed when POSTing an HttpContent that doesn't have a ContentType header and don't want to use the MultipartFormDataContent class
          if (multipartContentType)
          {
            // The part is named "file", which the receiving endpoint reads as the form field name.
            streamContent = new MultipartFormDataContent();
            ((MultipartFormDataContent)streamContent).Add(new StreamContent(stream), "file");
          }
          else
          {
            streamContent = new StreamContent(stream);
            // Without an explicit Content-Type, StreamContent would be sent with no media type.
            streamContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
          }
          // This overload is not given the cancellation token, so a cancel only takes effect at
          // the checks before the send.
          return await HttpClient.PostAsync(resource, streamContent).ConfigureAwait(false);
        }
      }, cancellationToken).ConfigureAwait(false);

      Logs.WriteFormatted(TraceEventType.Verbose, LogCategory, CommonStrings.ResponseStatusCodeFormat, id, result.StatusCode, (int)result.StatusCode, EndStopWatch());
      
      if (result.StatusCode == HttpStatusCode.OK)
      {
        return true;
      }
            
      // The error is raised without the request content or the caller's token.
      return await HandleErrorResponse<bool>(result).ConfigureAwait(false);
    }

    /// <summary>The post resource.</summary>
    /// <param name="resource">The resource.</param>
    /// <param name="value">The value.</param>
    /// <typeparam name="TRequest">The request generic type.</typeparam>
    /// <returns>The <see cref="Task"/>.</returns>
    public Task<bool> PostResource<TRequest>(Uri resource, TRequest value)
    {
      return PostResource<TRequest>(resource, value, CancellationToken.None);
    }

    /// <summary>The post resource.</summary>
    /// <param name="resource">The resource.</param>
    /// <param name="value">The value.</param>
    /// <param name="cancellationToken">The cancellation Token.</param>
    /// <typeparam name="TRequest">The request generic type.</typeparam>
    /// <returns>The <see cref="Task"/>.</returns>
    public async Task<bool> PostResource<TRequest>(Uri resource, TRequest value, CancellationToken cancellationToken)
    {
      CheckDisposed();
      cancellationToken.ThrowIfCancellationRequested();

      var id = NextRequestId;
      StartStopWatch();

      HttpResponseMessage result = await RetryWebRequestWrapper(id, async () =>
      {
        cancellationToken.ThrowIfCancellationRequested();

        using (var request = BuildRequestContent(id, value))
        {
          Logs.WriteFormatted(TraceEventType.Verbose, LogCategory, "({0}) POST {1}", id, resource.ToString());

          return await HttpClient.PostAsync(resource, request, cancellationToken).ConfigureAwait(false);
        }
      }, cancellationToken).ConfigureAwait(false);

      Logs.WriteFormatted(TraceEventType.Verbose, LogCategory, CommonStrings.ResponseStatusCodeFormat, id, result.StatusCode, (int)result.StatusCode, EndStopWatch());
      
      if (result.StatusCode == HttpStatusCode.OK)
      {
        return true;
      }

      using (var request = BuildRequestContent(id, value))
      {
        return await HandleErrorResponse<bool>(request, result, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>The post resource.</summary>
    /// <param name="resource">The resource.</param>
    /// <returns>The <see cref="Task"/>.</returns>
    public Task<bool> PostResource(Uri resource)
    {
      return PostResource(resource, CancellationToken.None);
    }

    /// <summary>The post resource.</summary>
    /// <param name="resource">The resource.</param>
    /// <typeparam name="TResponse">The response generic type.</typeparam>
    /// <returns>The <see cref="Task"/>.</returns>
    public async Task<TResponse> PostResource<TResponse>(Uri resource)
    {
      // 200, 201 and 202 are all accepted here. A 202 with an empty body makes ReadAsAsync return
      // default(TResponse).
      HttpResponseMessage result = await PostResourceInternal(resource, CancellationToken.None, HttpStatusCodesOkCreatedAccepted);

      return await result.Content.ReadAsAsync<TResponse>(messageFormatters, CancellationToken.None).ConfigureAwait(false);
    }

    /// <summary>The post resource get header.</summary>
    /// <param name="resource">The resource.</param>
    /// <returns>The <see cref="Task"/>.</returns>
    public Task<HttpResponseMessage> PostResourceGetHeader(Uri resource)
    {
      // The raw response is returned undisposed. The caller owns it and reads headers such as
      // Location.
      return PostResourceInternal(resource, CancellationToken.None, HttpStatusCodesOkCreatedAccepted);
    }

    /// <summary>The post resource.</summary>
    /// <param name="resource">The resource.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>The <see cref="Task"/>.</returns>
    public async Task<bool> PostResource(Uri resource, CancellationToken cancellationToken)
    {
      // Only 204 is accepted, and any other status throws. So true is the only value ever
      // returned.
      await PostResourceInternal(resource, cancellationToken, new[] { HttpStatusCode.NoContent });

      return true;
    }

    /// <summary>The delete resource.</summary>
    /// <param name="resource">The resource.</param>
    /// <returns>The <see cref="Task"/>.</returns>
    public Task<bool> DeleteResource(Uri resource)
    {
      return DeleteResource(resource, CancellationToken.None);
    }

    /// <summary>The delete resource.</summary>
    /// <param name="resource">The resource.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>The <see cref="Task"/>.</returns>
    public async Task<bool> DeleteResource(Uri resource, CancellationToken cancellationToken)
    {
      // There is no CheckDisposed here, because GetDeleteResourceResponse does that check itself.
      cancellationToken.ThrowIfCancellationRequested();

      HttpResponseMessage result = await GetDeleteResourceResponse(resource, cancellationToken).ConfigureAwait(false);
      
      if (result.StatusCode == HttpStatusCode.NoContent)
      {
        return true;
      }
      
      if (result.StatusCode == HttpStatusCode.NotFound)
      {
        return false;
      }
      
      return await HandleErrorResponse<bool>(result, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>The delete resource.</summary>
    /// <param name="resource">The resource.</param>
    /// <typeparam name="T">The response generic type.</typeparam>
    /// <returns>The <see cref="Task"/>.</returns>
    public Task<T> DeleteResource<T>(Uri resource)
    {
      return DeleteResource<T>(resource, CancellationToken.None);
    }

    /// <summary>The delete resource.</summary>
    /// <param name="resource">The resource.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <typeparam name="T">The response generic type.</typeparam>
    /// <returns>The <see cref="Task"/>.</returns>
    public async Task<T> DeleteResource<T>(Uri resource, CancellationToken cancellationToken)
    {
      cancellationToken.ThrowIfCancellationRequested();

      HttpResponseMessage result = await GetDeleteResourceResponse(resource, cancellationToken).ConfigureAwait(false);
      
      if (result.StatusCode == HttpStatusCode.OK || result.StatusCode == HttpStatusCode.NoContent)
      {
        // A 204 has no body, so ReadAsAsync then yields default(T).
        return await result.Content.ReadAsAsync<T>(messageFormatters, cancellationToken).ConfigureAwait(false);
      }
      
      return await HandleErrorResponse<T>(result, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>The delete resource via POST.</summary>
    /// <param name="resource">The resource.</param>
    /// <param name="contentType">The type of data that we are deleting.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>The <see cref="Task"/>.</returns>
    public async Task<bool> DeleteResource(Uri resource, string contentType, CancellationToken cancellationToken)
    {
      CheckDisposed();
      cancellationToken.ThrowIfCancellationRequested();

      var id = NextRequestId;
      StartStopWatch();

      HttpResponseMessage result = await RetryWebRequestWrapper(id, async () =>
      {
        cancellationToken.ThrowIfCancellationRequested();

        Logs.WriteFormatted(TraceEventType.Verbose, LogCategory, "({0}) DELETE {1}", id, resource.ToString());

        // The DELETE carries an empty body only so the Content-Type header can be sent. This
        // message is not disposed after SendAsync.
        var request = new HttpRequestMessage(HttpMethod.Delete, resource);
        request.Content = new StringContent(string.Empty, Encoding.UTF8, contentType);
        return await HttpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);

      }, cancellationToken).ConfigureAwait(false);

      Logs.WriteFormatted(TraceEventType.Verbose, LogCategory, CommonStrings.ResponseStatusCodeFormat, id, result.StatusCode, (int)result.StatusCode, EndStopWatch());

      if (result.StatusCode == HttpStatusCode.OK || result.StatusCode == HttpStatusCode.NoContent)
      {
        return true;
      }

      if (result.StatusCode == HttpStatusCode.NotFound)
      {
        return false;
      }

      return await HandleErrorResponse<bool>(result, cancellationToken).ConfigureAwait(false);
    }

    #endregion

    #region Utility Methods

    /// <summary>The dispose.</summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>The handle error response.</summary>
    /// <param name="response">The response.</param>
    /// <typeparam name="TResponse">The response generic type.</typeparam>
    /// <returns>The <see cref="Task"/>.</returns>
    protected Task<TResponse> HandleErrorResponse<TResponse>(HttpResponseMessage response)
    {
      return HandleErrorResponse<TResponse>(response, CancellationToken.None);
    }

    /// <summary>The handle error response.</summary>
    /// <param name="response">The response.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <typeparam name="TResponse">The response generic type.</typeparam>
    /// <returns>The <see cref="Task"/>.</returns>
    protected async Task<TResponse> HandleErrorResponse<TResponse>(HttpResponseMessage response, CancellationToken cancellationToken)
    {
      return await HandleErrorResponse<TResponse>(null, response, cancellationToken);
    }

    /// <summary>
    /// The handle error response.
    /// </summary>
    /// <param name="request">
    /// The request.
    /// </param>
    /// <param name="response">
    /// The response.
    /// </param>
    /// <typeparam name="TResponse">
    /// The response generic type
    /// </typeparam>
    /// <returns>
    /// The <see cref="Task"/>.
    /// </returns>
    protected Task<TResponse> HandleErrorResponse<TResponse>(ObjectContent request, HttpResponseMessage response)
    {
      return HandleErrorResponse<TResponse>(request, response, CancellationToken.None);
    }

    /// <summary>
    /// The handle error response.
    /// </summary>
    /// <param name="request">
    /// The request.
    /// </param>
    /// <param name="response">
    /// The response.
    /// </param>
    /// <param name="cancellationToken">
    /// The cancellation token.
    /// </param>
    /// <typeparam name="TResponse">
    /// The response generic type
    /// </typeparam>
    /// <returns>
    /// The <see cref="Task"/>.
    /// </returns>
    protected virtual Task<TResponse> HandleErrorResponse<TResponse>(ObjectContent request, HttpResponseMessage response, CancellationToken cancellationToken)
    {
      // This always throws, so the Task is never completed with a value. Callers' "return await"
      // lines exist only to satisfy the return type. Overrides may map errors to values instead.
      var httpResponseException = new HtmlResponseException(request, response);

      Logs.WriteFormatted(TraceEventType.Verbose, LogCategory, "Http Error: {0}", httpResponseException.Message);

      throw httpResponseException;
    }

    /// <summary>The dispose.</summary>
    /// <param name="disposing">The disposing.</param>
    protected virtual void Dispose(bool disposing)
    {
      if (!disposed)
      {
        if (disposing)
        {
          if (HttpClient != null)
          {
            HttpClient.Dispose();
          }

          // Clearing the formatters means any later read would fail. CheckDisposed stops new calls
          // first.
          MediaTypeFormatter = null;
          messageFormatters = null;
        }

        disposed = true;
      }
    }

    protected virtual void OnResponseComplete(HttpStatusCode responseStatus)
    {
    }

    protected virtual void OnRequestFailure(HttpRequestException exception)
    {
    }

    /// <summary>The retry web request wrapper.</summary>
    /// <param name="id">The id.</param>
    /// <param name="requestFunction">Http client request delegate.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>The <see cref="Task"/>.</returns>
    [SuppressMessage(
      "Microsoft.Design",
      "CA1006:DoNotNestGenericTypesInMemberSignatures")]
    protected async Task<HttpResponseMessage> RetryWebRequestWrapper(int id, Func<Task<HttpResponseMessage>> requestFunction, CancellationToken cancellationToken)
    {
      // Currently there is a bug in .net that returns an HttpRequestException if it attempts to reuse
      // a connection that the server side closes. Initially this issue was believed to have only been caused by HTTP/1.1 but as of 3/23/2012
      // there were reported issues from clients that were HTTP/1.0
      var numTries = 2;

      while (true)
      {
        try
        {
          // The counter drops before the call, so after the first try numTries is 1 and after the
          // second it is 0. "numTries > 0" therefore means "a retry is still left".
          numTries--;

          var responseMessage = await requestFunction().ConfigureAwait(false);
          // The 503 response is dropped without being disposed before the retry.
          // OnResponseComplete is only raised for the response that is finally returned.
          if (numTries > 0 && responseMessage.StatusCode == HttpStatusCode.ServiceUnavailable)
          {
            Logs.WriteFormatted(TraceEventType.Verbose, LogCategory, "({0}) Busy Response, retrying: {1}", id, responseMessage.StatusCode.ToString());
            continue;
          }

          OnResponseComplete(responseMessage.StatusCode);

          return responseMessage;
        }
        catch (HttpRequestException exception)
        {
          // A certificate failure is never retried, because a second call would fail the same way.
          // Every other HttpRequestException gets one more try.
          if (numTries <= 0 || exception.GetBaseException() is UntrustedCertificateException)
          {
            Logs.WriteFormatted(TraceEventType.Verbose, LogCategory, "({0}) Request Exception: {1}", id, exception.ToString());
            OnRequestFailure(exception);
            throw;
          }
          
          Logs.WriteFormatted(TraceEventType.Verbose, LogCategory, "({0}) Request Exception, retrying: {1}", id, exception.ToString());
        }
        catch (TaskCanceledException canceled)
        {
          // HttpClient also raises TaskCanceledException when its own timeout expires. Only a
          // cancel from the caller's token is passed straight through. A timeout is retried once.
          if (cancellationToken.IsCancellationRequested)
          {
            throw;
          }
          
          if (numTries <= 0)
          {
            Logs.WriteFormatted(TraceEventType.Verbose, LogCategory, "({0}) Canceled Exception: {1}", id, canceled.ToString());
            throw;
          }
          
          Logs.WriteFormatted(TraceEventType.Verbose, LogCategory, "({0}) Canceled Exception, retrying: {1}", id, canceled.ToString());
        }
        catch (Exception e)
        {
          Logs.WriteFormatted(TraceEventType.Verbose, LogCategory, "({0}) Exception: {1}", id, e.ToString());
          throw;
        }
      }
    }

    /// <summary>The check disposed.</summary>
    protected void CheckDisposed()
    {
      if (disposed)
      {
        throw new ObjectDisposedException(GetType().FullName);
      }
    }

    /// <summary>The build request content.</summary>
    /// <param name="id">The id.</param>
    /// <param name="request">The request.</param>
    /// <typeparam name="TRequest">The response generic type.</typeparam>
    /// <returns>The <see cref="ObjectContent"/>.</returns>
    [SuppressMessage(
      "Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Object is returned by function")]
    protected ObjectContent<TRequest> BuildRequestContent<TRequest>(int id, TRequest request)
    {
      try
      {
        var httpContent = new ObjectContent<TRequest>(request, MediaTypeFormatter);

        // The trace-id header goes only on bodies built here. Bodiless GET, DELETE, PUT and POST
        // calls do not carry it.
        var traceId = DistributedTracing.TraceContextProvider.RootTraceId();
        if (!string.IsNullOrEmpty(traceId))
        {
          // Send our distributed tracing trace-id in a request header
          httpContent.Headers.Add("trace-id", traceId);
        }

        return httpContent;
      }
      catch (Exception e)
      {
        // This logs serializer or header errors with the request id before rethrowing. Inside the
        // retry delegate, an exception of this kind is not retried.
        Logs.WriteFormatted(TraceEventType.Verbose, LogCategory, "({0}) Exception: {1}", id, e.ToString());
        throw;
      }
    }

    /// <summary>
    /// The get delete resource response.
    /// </summary>
    /// <param name="resource">
    /// The resource.
    /// </param>
    /// <param name="cancellationToken">
    /// The cancellation token.
    /// </param>
    /// <returns>
    /// The <see cref="Task"/>.
    /// </returns>
    protected async Task<HttpResponseMessage> GetDeleteResourceResponse(Uri resource, CancellationToken cancellationToken)
    {
      CheckDisposed();
      cancellationToken.ThrowIfCancellationRequested();

      var id = NextRequestId;

      StartStopWatch();

      HttpResponseMessage result = await RetryWebRequestWrapper(id, async () =>
      {
        cancellationToken.ThrowIfCancellationRequested();

        Logs.WriteFormatted(TraceEventType.Verbose, LogCategory, "({0}) DELETE {1}", id, resource.ToString());

        return await HttpClient.DeleteAsync(resource, cancellationToken).ConfigureAwait(false);
      }, cancellationToken).ConfigureAwait(false);

      Logs.WriteFormatted(TraceEventType.Verbose, LogCategory, CommonStrings.ResponseStatusCodeFormat, id, result.StatusCode, (int)result.StatusCode, EndStopWatch());

      return result;
    }

    /// <summary>
    /// The post resource internal.
    /// </summary>
    /// <param name="resource">
    /// The resource
    /// </param>
    /// <param name="cancellationToken">
    /// The cancellation token.
    /// </param>
    /// <param name="acceptableHttpStatusCodes">
    /// The acceptable http status codes.
    /// </param>
    /// <returns>
    /// The <see cref="Task"/>.
    /// </returns>
    private async Task<HttpResponseMessage> PostResourceInternal(Uri resource, CancellationToken cancellationToken, HttpStatusCode[] acceptableHttpStatusCodes)
    {
      CheckDisposed();
      cancellationToken.ThrowIfCancellationRequested();

      var id = NextRequestId;
      StartStopWatch();

      HttpResponseMessage result = await RetryWebRequestWrapper(id, async () =>
      {
        cancellationToken.ThrowIfCancellationRequested();

        Logs.WriteFormatted(TraceEventType.Verbose, LogCategory, "({0}) POST {1}", id, resource.ToString());

        return await HttpClient.PostAsync(resource, null, cancellationToken).ConfigureAwait(false);
      }, cancellationToken).ConfigureAwait(false);

      Logs.WriteFormatted(TraceEventType.Verbose, LogCategory, CommonStrings.ResponseStatusCodeFormat, id, result.StatusCode, (int)result.StatusCode, EndStopWatch());

      // The acceptable list is chosen by the caller. Any status not in it throws, even a 2xx code.
      if (acceptableHttpStatusCodes.Contains(result.StatusCode))
      {
        return result;
      }
      
      return await HandleErrorResponse<HttpResponseMessage>(result, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// The post resource internal.
    /// </summary>
    /// <param name="resource">
    /// The resource
    /// </param>
    /// <param name="value">
    /// The value
    /// </param>
    /// <param name="cancellationToken">
    /// The cancellation token.
    /// </param>
    /// <param name="acceptableHttpStatusCodes">
    /// The acceptable http status codes.
    /// </param>
    /// <typeparam name="TRequest">
    /// The request generic type
    /// </typeparam>
    /// <typeparam name="TResponse">
    /// The response generic type
    /// </typeparam>
    /// <returns>
    /// The <see cref="Task"/>.
    /// </returns>
    private async Task<TResponse> PostResourceInternal<TRequest, TResponse>(Uri resource, TRequest value, CancellationToken cancellationToken, HttpStatusCode[] acceptableHttpStatusCodes)
    {
      CheckDisposed();
      cancellationToken.ThrowIfCancellationRequested();

      var id = NextRequestId;
      StartStopWatch();

      HttpResponseMessage result = await RetryWebRequestWrapper(id, async () =>
      {
        cancellationToken.ThrowIfCancellationRequested();

        using (var request = BuildRequestContent(id, value))
        {
          Logs.WriteFormatted(TraceEventType.Verbose, LogCategory, "({0}) POST {1}", id, resource.ToString());

          return await HttpClient.PostAsync(resource, request, cancellationToken).ConfigureAwait(false);
        }
      }, cancellationToken).ConfigureAwait(false);

      Logs.WriteFormatted(TraceEventType.Verbose, LogCategory, CommonStrings.ResponseStatusCodeFormat, id, result.StatusCode, (int)result.StatusCode, EndStopWatch());

      if (acceptableHttpStatusCodes.Contains(result.StatusCode))
      {
        return await result.Content.ReadAsAsync<TResponse>(messageFormatters, cancellationToken).ConfigureAwait(false);
      }

      using (var request = BuildRequestContent(id, value))
      {
        return await HandleErrorResponse<TResponse>(request, result, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>The start stop watch.</summary>
    private void StartStopWatch()
    {
      stopWatch.Reset();
      stopWatch.Start();
    }

    /// <summary>The end stop watch.</summary>
    private string EndStopWatch()
    {
      stopWatch.Stop();

      var time = stopWatch.Elapsed;
      // Formats as minutes:seconds.milliseconds. For example, 75.042 seconds gives "1:15.042".
      // Minutes are not capped at 59, because TotalMinutes is truncated rather than taken modulo.
      return string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}.{2:000}", (int)time.TotalMinutes, time.Seconds, time.Milliseconds);
    }

    #endregion

    #endregion
  }
}
