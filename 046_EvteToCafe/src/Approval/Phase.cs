namespace EvteTo.Cafe.Approval
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>
    /// [administration] approval phase model.
    /// </summary>
    public class Phase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Phase"/> class.
        /// </summary>
        public Phase()
        {
            // Starts as an empty list so Levels is never null, even when the JSON has no levels
            // field.
            this.Levels = new List<ApprovalLevel>();
        }

        /// <summary>
        /// Gets or sets the phase unique identifier.
        /// </summary>
        /// <value>The id.</value>
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the [administration] approval phase type.
        /// </summary>
        /// <value>The approval phase model.</value>
        [JsonProperty(PropertyName = "phasetype")]
        public PhaseType PhaseType { get; set; }

        /// <summary>
        /// Gets the collection of [administration] approval levels.
        /// </summary>
        /// <value>
        /// The approval phase level collection.
        /// </value>
        [JsonProperty(PropertyName = "levels")]
        public IList<ApprovalLevel> Levels { get; private set; }

        /// <summary>
        /// Gets or sets the description of this <see cref="Phase"/>.
        /// </summary>
        /// <value>The approval phase description.</value>
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the approval phase name.
        /// </summary>
        /// <value>The name.</value>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
    }
}
