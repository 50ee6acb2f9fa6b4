using System;

using Newtonsoft.Json;

namespace EvteTo.Cafe.GenericRestClient
{
    /// <summary>
    /// One error of a service's JSON error envelope (ErrorTypes.ErrorResponse).
    /// </summary>
    public class ErrorDescription
    {
        [JsonProperty(PropertyName = "code")]
        public int Code { get; set; }

        [JsonProperty(PropertyName = "message")]
        public string Message { get; set; }

        [JsonProperty(PropertyName = "moreInfoUrl", NullValueHandling = NullValueHandling.Ignore)]
        public Uri MoreInfoUrl { get; set; }
    }
}
