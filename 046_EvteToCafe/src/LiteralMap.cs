namespace EvteTo.Cafe
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using Newtonsoft.Json;

    /// <summary>
    /// Event broker event argument.
    /// </summary>
    [System.Serializable]
    public class LiteralMap
    {
        /// <summary>
        /// Initializes a new empty instance of the <see cref="LiteralMap"/> class.
        /// </summary>
        public LiteralMap()
        {
            this.Entries = new List<Literal>();
        }

        public LiteralMap(IList<Literal> entries)
        {
            // The caller's list is used as is; later changes to it show up in this map, and a null
            // list makes Entries null.
            this.Entries = entries;
        }

        [JsonProperty(PropertyName = "entries")]
        public IList<Literal> Entries { get; private set; }
    }
}
