/*
 * JSON shapes for resolving links: a request holds a list of paths, each a place with key/value
 * parameters, and the response holds a list of href strings. JsonProperty maps each property to a
 * lowercase JSON key.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace EvteTo.Cafe
{
    namespace LinkResolveTypes
    {
        /// <summary>
        /// One key/value pair in a path; either string may be null.
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass")]
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Param")]
        public class Param
        {
            [JsonProperty(PropertyName = "key")]
            public string Key { get; set; }

            [JsonProperty(PropertyName = "value")]
            public string Value { get; set; }
        }

        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass")]
        public class Path
        {
            /// <summary>
            /// Params is created here and has a private setter, so callers add to this list rather
            /// than replace it.
            /// </summary>
            public Path() 
            {
                this.Params = new List<Param>();
            }

            [JsonProperty(PropertyName = "place")]
            public string Place { get; set; }

            [JsonProperty(PropertyName = "params")]
            [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Params")]
            public IList<Param> Params { get; private set; }
        }

        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass")]
        public class LinkResolveRequest
        {
            /// <summary>
            /// Starts with an empty list, so a new request has a links array with no entries.
            /// </summary>
            public LinkResolveRequest() 
            {
                this.Links = new List<Path>();
            }

            [JsonProperty(PropertyName = "links")]
            public IList<Path> Links { get; private set; }
        }

        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass")]
        public class ResolvedLinks
        {
            /// <summary>
            /// Hrefs is empty, never null, until items are added.
            /// </summary>
            public ResolvedLinks() 
            {
                this.Hrefs = new List<string>();
            }

            [JsonProperty(PropertyName = "hrefs")]
            [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Hrefs")]
            public IList<string> Hrefs { get; private set; }
        }
    }
}
