namespace EvteTo.RaldaVik.Utilities
{
    using System.Xml.Serialization;

    /// <summary>
    /// Holds metadata information about a single command.
    /// </summary>
    [XmlRoot(ElementName = "command")]
    public class CommandMetadata
    {
        /// <summary>
        /// Gets or sets the name of the command.
        /// </summary>
        [XmlAttribute(AttributeName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the description of the command.
        /// </summary>
        [XmlElement(ElementName = "description")]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the inputs which the command accepts.
        /// </summary>
        [XmlElement(ElementName = "inputs")]
        public InputsMetadata Input { get; set; }
    }
}
