using System.Collections.Generic;

using EvteTo.Cafe.GenericRestClient;
using Newtonsoft.Json;

namespace EvteTo.Cafe.ErrorTypes
{
    /// <summary>
    /// The JSON error envelope a service sends with a failed request:
    /// { "errors": [ { "code": 10101, "message": "...", "moreInfoUrl": "..." } ] }.
    /// </summary>
    public class ErrorResponse
    {
        public ErrorResponse()
        {
            this.Errors = new List<ErrorDescription>();
        }

        [JsonProperty(PropertyName = "errors")]
        public IList<ErrorDescription> Errors { get; set; }
    }
}
