using System;
using System.Data.Services.Client;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Xml.Linq;
using WellaNor.Common.Tracking.DistributedTracing;
using WellaNor.Common.Utils;

namespace WellaNor.Repository
{
    /// <summary>
    /// This class contains helpful extension methods to DataServiceContext, adding the ability to perform arbitrary invokes against a repository
    /// </summary>
    public static class DataServiceContextExtensions
    {
        /// <summary>
        /// Invokes are always sent as an XML body with POST.
        /// </summary>
        private const string ServiceRequestMethod = "POST";
        private const string ServiceContentType = "application/xml";
        private const string DataServicesNamespace = "http://schemas.microsoft.com/ado/2007/08/dataservices";
        private const string MetaDataDataservicesNamespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
        private const string MetaDataError = "error";
        private const string MetaDataMessage = "message";

        /// <summary>
        /// Extension method that allows DataServiceContext to perform serialized invokes of the same type
        /// </summary>
        /// <typeparam name="T">The serialized object type</typeparam>
        /// <param name="context">The DataServiceContext that this method extends</param>
        /// <param name="requestUri">The invoke Uri</param>
        /// <param name="requestObject">The serialized object inside the invoke HTTP body</param>
        /// <returns>An instance of the deserialized response type from the invoke operation</returns>
        public static T ExecuteInvoke<T>(this DataServiceContext context, Uri requestUri, T requestObject)
        {
            return context.ExecuteInvoke<T, T>(requestUri, requestObject);
        }

        /// <summary>
        /// Extension method that allows DataServiceContext to perform serialized invokes of potentially different types
        /// </summary>
        /// <typeparam name="TRequest">The request object type</typeparam>
        /// <typeparam name="TResponse">The response object type (required if different from the invoke type)</typeparam>
        /// <param name="context">The DataServiceContext that this method extends</param>
        /// <param name="requestUri">The invoke Uri</param>
        /// <param name="requestObject">The serialized object inside the invoke HTTP body</param>
        /// <returns>An instance of the deserialized response type from the invoke operation</returns>
        public static TResponse ExecuteInvoke<TRequest, TResponse>(this DataServiceContext context,
                                                                   Uri requestUri,
                                                                   TRequest requestObject)
        {
            // By default the XmlSerializer path is used rather than the DataContract one.
            return ExecuteInvoke<TRequest, TResponse>(context, requestUri, requestObject, false);
        }

        /// <summary>
        /// Extension method that allows DataServiceContext to perform serialized invokes of potentially different types
        /// </summary>
        /// <typeparam name="TRequest">The request object type</typeparam>
        /// <typeparam name="TResponse">The response object type (required if different from the invoke type)</typeparam>
        /// <param name="context">The DataServiceContext that this method extends</param>
        /// <param name="requestUri">The invoke Uri</param>
        /// <param name="requestObject">The serialized object inside the invoke HTTP body</param>
        /// <returns>An instance of the deserialized response type from the invoke operation</returns>
        public static TResponse ExecuteInvoke<TRequest, TResponse>(this DataServiceContext context,
                                                                   Uri requestUri,
                                                                   TRequest requestObject,
                                                                   Boolean useDataContractSerializer)
        {
            // The same serializer choice must be used for both request and response, so the flag
            // governs both.
            String serializedRequest;
            if (useDataContractSerializer)
            {
                serializedRequest = SerializeUtils.SerializeEntity(requestObject);
            }
            else
            {
                serializedRequest = SerializeUtils.XmlSerializeObject(requestObject);
            }
            String result = context.ExecuteInvoke(requestUri, serializedRequest);
            // The response body is HTML-decoded before deserializing, because the returned inner
            // XML arrives entity-encoded.
            var serializedResponse = WebUtility.HtmlDecode(result);
            if (useDataContractSerializer)
            {
                return SerializeUtils.DeserializeEntity<TResponse>(serializedResponse);
            }

            return SerializeUtils.XmlDeserializeObject<TResponse>(serializedResponse);
        }

        /// <summary>
        /// Extension method that allows DataServiceContext to perform serialized invokes of potentially different types
        /// </summary>
        /// <param name="context">The DataServiceContext that this method extends</param>
        /// <param name="requestUri">The invoke Uri</param>
        /// <param name="serializedRequest">The HTTP body content to be sent with the request</param>
        /// <returns>The deserialized response type of the invoke operation</returns>
        public static string ExecuteInvoke(this DataServiceContext context, Uri requestUri, string serializedRequest)
        {
            // strip the root requestUri slashes, as the Xml node it selects uses its last value
            string requestUriValue = requestUri.ToString().Replace("/", string.Empty);

            // build the invoke Uri, basic Uri concatenation does not seem to work here as it's always returning a bad Uri
            string invokeUri = string.Format(CultureInfo.InvariantCulture, "{0}{1}", context.BaseUri, requestUri);
            
            // create the HTTP request
            var serviceUri = new Uri(invokeUri);
            var request = (HttpWebRequest)WebRequest.Create(serviceUri);
            request.Credentials = context.Credentials;
            // The context timeout is in seconds, while HttpWebRequest expects milliseconds, e.g.
            // 30 becomes 30000.
            if (context.Timeout > 0)
            {
                request.Timeout = context.Timeout*1000;
            }
            request.Method = ServiceRequestMethod;


            // The trace id header is only added when there is a root trace id.
            var traceId = TraceContextProvider.RootTraceId();
            if (!string.IsNullOrEmpty(traceId))
            {
                request.Headers["trace-id"] = traceId;
            }

            request.ContentType = ServiceContentType;
            var encoding = new UTF8Encoding();
            // ContentLength must be the UTF-8 byte count, not the character count, or non-ASCII
            // bodies are cut short.
            byte[] bytes = encoding.GetBytes(serializedRequest.ToString());
            request.ContentLength = bytes.Length;

            // make the HTTP request and try to get a response
            try
            {
                using (var requestStream = request.GetRequestStream())
                {
                    requestStream.Write(bytes, 0, bytes.Length);
                }

                using (var response = (HttpWebResponse) request.GetResponse())
                {
                    using (var responseStream = response.GetResponseStream())
                    {
                        // We do want to load the entire Xml issue along with doctype, since in rare (but successful) cases of a serialized
                        // string value being returned (e.g. Hyperic GetResourcesByType will sometimes only return ids) the xml does not include
                        // a type to select on
                        // This was causing issues like #536160
                        var xmlSettings = new System.Xml.XmlReaderSettings();
                        // Skipping character checks lets result strings with characters that are
                        // invalid in XML still load.
                        xmlSettings.CheckCharacters = false;
                        xmlSettings.CloseInput = true;
                        xmlSettings.IgnoreWhitespace = true;

                        var xmlReader = System.Xml.XmlReader.Create(
                            new StreamReader(responseStream),
                            xmlSettings
                            );

                        var xmlDoc = new System.Xml.XmlDocument();
                        xmlDoc.Load(xmlReader);

                        // select the node by type of the result
                        return xmlDoc[requestUriValue, DataServicesNamespace].InnerXml;
                    }
                }
            }
            catch (WebException webEx)
            {
                // Attempt to catch and return the error message text only in this exceptional case
                if (webEx.Response != null 
                    && webEx.Response.ContentLength != 0
                    && webEx.Response.ContentType.Contains(ServiceContentType))
                {
                    using (var responseStream = webEx.Response.GetResponseStream())
                    {
                        var responseStreamReader = new StreamReader(responseStream);
                        var xmlResponseString = responseStreamReader.ReadToEnd();
                        var xmld = XDocument.Parse(xmlResponseString);

                        if (xmld != null)
                        {
                            var message = xmld.Descendants(XName.Get(MetaDataMessage, MetaDataDataservicesNamespace));
                            if (message.Any())
                            {
                                // The outer and inner messages are joined when they differ. For
                                // example, "Bad request" and "Name missing" give "Bad request Name
                                // missing".
                                string errorText = !message.First().Value.Equals(message.Last().Value)
                                           ? message.First().Value + " " + message.Last().Value
                                           : message.Last().Value;
                                throw new InvalidOperationException(errorText, webEx);
                            }

                            // If there is no message element, the whole error document becomes the
                            // exception text.
                            throw new InvalidOperationException(xmld.ToString(), webEx);
                        }

                        throw new InvalidOperationException(xmlResponseString, webEx);
                    }
                }
                
                // We encountered another exception that is not parsable, just rethrow it
                throw;
            }
        }
    }
}
