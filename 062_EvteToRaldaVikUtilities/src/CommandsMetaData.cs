namespace EvteTo.RaldaVik.Utilities
{
    using System.Diagnostics.CodeAnalysis;
    using System.Xml.Serialization;

    /// <summary>
    /// Holds metadata information about a collection of commands.
    /// </summary>
    [XmlRoot(ElementName = "commands", Namespace = "http://www.evteto.com/vra/management/command-package-metadata.xsd")]
    public class CommandsMetadata
    {
        /// <summary>
        /// Gets or sets a collection of commands.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
        [XmlElement(ElementName = "command")]
        public CommandMetadata[] Commands { get; set; }
    }
}
