/*
 * Maps the add-in's XML settings file onto a tree of plain classes through XmlSerializer, which
 * fills each public property from the element or attribute of the same name. Instance loads the
 * file through Load on first access and keeps the result in a static field, so later reads share
 * one object. The nested classes mirror the file's nesting: ActiveProject holds project properties
 * and references, and Form holds workflow states and template versions.
 */
namespace WellaNor.VS.Addin
{
    using System.IO;
    using System.Xml.Serialization;

    /// <summary>
    /// The add-in's settings: what it sets in the active project (properties, Microsoft and product
    /// references) and what the window offers (machine states, template versions). Read once from
    /// WellaNorAddinConfiguration.xml in the add-in's install folder (see MainWindow.GetInstallPath).
    /// </summary>
    [XmlRoot("WellaNorAddinConfiguration")]
    public class WellaNorAddinConfiguration
    {
        public const string FileName = "WellaNorAddinConfiguration.xml";

        private static WellaNorAddinConfiguration instance;

        public static WellaNorAddinConfiguration Instance
        {
            // When Load throws, for example because the file is missing or its XML is invalid,
            // nothing is stored, so the next access tries again.
            get { return instance ?? (instance = Load(Path.Combine(MainWindow.GetInstallPath(), FileName))); }
        }

        public static WellaNorAddinConfiguration Load(string path)
        {
            // The using block closes the file even when Deserialize throws.
            using (var stream = File.OpenRead(path))
            {
                return (WellaNorAddinConfiguration)new XmlSerializer(typeof(WellaNorAddinConfiguration)).Deserialize(stream);
            }
        }

        public WellaNorAddinConfigurationActiveProject ActiveProject { get; set; }

        public WellaNorAddinConfigurationForm Form { get; set; }
    }

    public class WellaNorAddinConfigurationActiveProject
    {
        /// <summary>
        /// The Properties element wraps Property elements; when it is absent, the array stays null.
        /// </summary>
        [XmlArrayItem("Property")]
        public WellaNorAddinConfigurationActiveProjectProperty[] Properties { get; set; }

        public WellaNorAddinConfigurationActiveProjectReferences References { get; set; }
    }

    public class WellaNorAddinConfigurationActiveProjectProperty
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Value { get; set; }
    }

    public class WellaNorAddinConfigurationActiveProjectReferences
    {
        [XmlArrayItem("Reference")]
        public WellaNorAddinConfigurationActiveProjectReferencesReference[] MicrosoftReferences { get; set; }

        public WellaNorAddinConfigurationActiveProjectReferencesWellaNorReferences WellaNorReferences { get; set; }
    }

    public class WellaNorAddinConfigurationActiveProjectReferencesReference
    {
        [XmlAttribute]
        public string Name { get; set; }
    }

    public class WellaNorAddinConfigurationActiveProjectReferencesWellaNorReferences
    {
        /// <summary>The folder of the product assemblies; the template folder is used when it does not exist.</summary>
        [XmlAttribute]
        public string Path { get; set; }

        /// <summary>
        /// Unlike MicrosoftReferences, these Reference elements sit directly under
        /// WellaNorReferences with no wrapper element.
        /// </summary>
        [XmlElement("Reference")]
        public WellaNorAddinConfigurationActiveProjectReferencesWellaNorReferencesReference[] Reference { get; set; }
    }

    public class WellaNorAddinConfigurationActiveProjectReferencesWellaNorReferencesReference
    {
        /// <summary>The assembly's file name, e.g. WellaNor.Repository.dll.</summary>
        [XmlAttribute]
        public string Name { get; set; }
    }

    public class WellaNorAddinConfigurationForm
    {
        /// <summary>
        /// The WorkflowStates element wraps State elements, each carrying only a Name attribute; an
        /// absent wrapper leaves the array null.
        /// </summary>
        [XmlArrayItem("State")]
        public WellaNorAddinConfigurationFormState[] WorkflowStates { get; set; }

        public WellaNorAddinConfigurationFormSettings Settings { get; set; }
    }

    public class WellaNorAddinConfigurationFormState
    {
        [XmlAttribute]
        public string Name { get; set; }
    }

    public class WellaNorAddinConfigurationFormSettings
    {
        /// <summary>The template versions; each names a folder under Addin\Templates.</summary>
        [XmlArrayItem("Version")]
        public WellaNorAddinConfigurationFormSettingsVersion[] DcacVersions { get; set; }
    }

    public class WellaNorAddinConfigurationFormSettingsVersion
    {
        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>
        /// The attribute is read as an xs:boolean, so it accepts true, false, 1 or 0; an absent
        /// attribute leaves false.
        /// </summary>
        [XmlAttribute]
        public bool Default { get; set; }
    }
}
