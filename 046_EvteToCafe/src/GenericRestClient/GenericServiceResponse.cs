using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Newtonsoft.Json;

namespace EvteTo.Cafe.GenericRestClient
{
    /// <summary>
    /// One page of a listing: { "content": [ ... ], "metadata": { "size", "totalElements", "totalPages" } }.
    /// A listing without "metadata" is one whole page.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Paged response types")]
    public class GenericServiceResponse<T>
    {
        public GenericServiceResponse()
        {
            this.Content = new List<T>();
        }

        [JsonProperty(PropertyName = "content")]
        public IList<T> Content { get; set; }

        [JsonProperty(PropertyName = "metadata", NullValueHandling = NullValueHandling.Ignore)]
        public PageMetadata Metadata { get; set; }
    }

    /// <summary>
    /// Paging figures of a listing page.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Paged response types")]
    public class PageMetadata
    {
        [JsonProperty(PropertyName = "size")]
        public int Size { get; set; }

        [JsonProperty(PropertyName = "totalElements")]
        public int TotalElements { get; set; }

        [JsonProperty(PropertyName = "totalPages")]
        public int TotalPages { get; set; }
    }
}
