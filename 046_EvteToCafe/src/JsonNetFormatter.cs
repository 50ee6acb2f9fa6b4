/*
 * Reads and writes HTTP message bodies as JSON with Json.NET for the listed JSON media types.
 * Reading deserializes with the settings given to the constructor. Writing serializes with
 * indented formatting and an ISO date converter, then encodes the text with the first supported
 * encoding.
 */
namespace EvteTo.Cafe
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Formatting;
    using System.Net.Http.Headers;
    using System.Text;
    using System.Threading.Tasks;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using Newtonsoft.Json.Linq;

    public class JsonNetFormatter : MediaTypeFormatter
    {
        /// <summary>
        /// UTF-8 without a byte order mark, which throws on invalid bytes instead of substituting
        /// them.
        /// </summary>
        private UTF8Encoding encoding = new UTF8Encoding(false, true);
        private JsonSerializerSettings jsonSerializerSettings;

        public JsonNetFormatter(JsonSerializerSettings jsonSerializerSettings)
        {
            // A null argument falls back to default Json.NET settings.
            this.jsonSerializerSettings = jsonSerializerSettings ?? new JsonSerializerSettings();
            this.SupportedMediaTypes.Add(new MediaTypeHeaderValue("application/json"));
            this.SupportedMediaTypes.Add(
                new MediaTypeHeaderValue("application/json")
                {
                    CharSet = "utf-8"
                });
            this.SupportedMediaTypes.Add(new MediaTypeHeaderValue("application/vnd.evteto.horizon.manager.oauth2client+json"));
            this.SupportedEncodings.Add(this.encoding);
        }

        /// <summary>
        /// Accepts every type, so this formatter is offered for all reads and writes on its media
        /// types.
        /// </summary>
        public override bool CanReadType(Type type)
        {
            return true;
        }

        public override bool CanWriteType(Type type)
        {
            return true;
        }

        public override Task<object> ReadFromStreamAsync(Type type, Stream readStream, HttpContent content, IFormatterLogger formatterLogger)
        {
            // Built from the constructor's settings on the calling thread, once per call, and
            // captured by the background task.
            JsonSerializer serializer = JsonSerializer.Create(this.jsonSerializerSettings);
            
            return Task.Factory.StartNew(
                () =>
                    {
                        StreamReader strDR = null;
                        try
                        {
                            strDR = new StreamReader(readStream, this.encoding);
                            using (var jsonrdr = new JsonTextReader(strDR))
                            {
                               // From here the JsonTextReader owns the StreamReader and closes it
                               // when disposed. Clearing the local keeps finally from disposing it
                               // twice, while a throw before this point still lets finally dispose
                               // it.
                               strDR = null;
                                return serializer.Deserialize(jsonrdr, type);
                            }
                        }
                        finally
                        {
                            if (strDR != null)
                            {
                                strDR.Dispose();
                            }
                        }
                    });
        }

        public override Task WriteToStreamAsync(Type type, object value, Stream writeStream, HttpContent content, TransportContext transportContext)
        {
            return Task.Factory.StartNew(() =>
                {
                    // Writing uses this converter and indented formatting instead of the
                    // constructor's settings. Dates get second precision: fractional seconds are
                    // dropped and the Z is written as literal text.
                    var isoConverter = new IsoDateTimeConverter();
                    isoConverter.Culture = CultureInfo.InvariantCulture;
                    isoConverter.DateTimeFormat = "yyyy-MM-ddTHH:mm:ssZ";
                    var json = JsonConvert.SerializeObject(value, Newtonsoft.Json.Formatting.Indented, isoConverter);

                    Encoding validEncoding = null;
                    // SupportedEncodings[0] is the UTF-8 encoding added in the constructor unless
                    // the list was changed; Encoding.Default is used only when the list is empty.
                    if (this.SupportedEncodings.Count > 0)
                    {
                        validEncoding = this.SupportedEncodings[0];
                    }
                    else
                    {
                        validEncoding = Encoding.Default;
                    }

                    var buf = validEncoding.GetBytes(json);
                    writeStream.Write(buf, 0, buf.Length);
                    // The stream is flushed but left open for the caller.
                    writeStream.Flush();
                });
        }
    }
}
