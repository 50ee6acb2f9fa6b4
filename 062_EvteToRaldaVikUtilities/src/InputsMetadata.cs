/*
 * Maps an XML inputs document onto objects through XmlSerializer attributes: an inputs root holds
 * parameter elements, each with name and required attributes, text child elements and an optional
 * validations element holding validation entries of expression and error text.
 */
namespace EvteTo.RaldaVik.Utilities
{
	using System.Diagnostics.CodeAnalysis;
	using System.Xml.Serialization;

	[XmlRoot(ElementName = "inputs")]
	public class InputsMetadata
	{
		/// <summary>
		/// With XmlElement on the array, each parameter element sits directly under inputs, with no
		/// wrapper element.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "This class is used for serializaation purposes.")]
		[XmlElement(ElementName = "parameter")]
		public ParameterMetadata[] Parameters { get; set; }
	}

	[XmlRoot(ElementName = "parameter")]
	public class ParameterMetadata
	{
		[XmlAttribute(AttributeName = "name")] 
		public string Name { get; set; }
		/// <summary>
		/// A missing required attribute leaves IsRequired false.
		/// </summary>
		[XmlAttribute(AttributeName = "required")]
		public bool IsRequired { get; set; }
		[XmlElement(ElementName = "alternative-name")]
		public string AlternativeName { get; set; }
		[XmlElement(ElementName = "short-name")]
		public string ShortName { get; set; }
		[XmlElement(ElementName = "optional-if-provided")]
		public string OptionalIfProvided { get; set; }
		[XmlElement(ElementName = "description")]
		public string Description { get; set; }
		/// <summary>
		/// is-flag is a child element, not an attribute, unlike required.
		/// </summary>
		[XmlElement(ElementName = "is-flag")]
		[SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Flag", Justification = "This class is used for serializaation purposes.")]
		public bool IsFlag { get; set; }
		/// <summary>
		/// This validations element wraps the list; its validation items sit directly inside it.
		/// </summary>
		[XmlElement(ElementName = "validations")]
		public ValidationsMetadata Validations { get; set; }
	}

	[XmlRoot(ElementName = "validation")]
	public class ValidationMetadata
	{
		[XmlElement(ElementName = "expression")]
		public string Expression { get; set; }
		[XmlElement(ElementName = "error")]
		public string Error { get; set; }
	}

	[XmlRoot(ElementName = "validations")]
	public class ValidationsMetadata
	{
		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "This class is used for serializaation purposes.")]
		[XmlElement(ElementName = "validation")]
		public ValidationMetadata[] Validations { get; set; }
	}
}
