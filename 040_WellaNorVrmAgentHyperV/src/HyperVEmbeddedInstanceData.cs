/*
 * Parses an XML string describing an embedded instance once, then answers lookups by property name
 * with an XPath query for that property's VALUE element. A missing property, or one without a
 * VALUE element, gives an empty string instead of null.
 */
using System.Xml;

namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVEmbeddedInstanceData
    {
        private XmlDocument _embeddedInstanceXmlDocument;

        public HyperVEmbeddedInstanceData(string embeddedInstanceXmlString)
        {
            _embeddedInstanceXmlDocument = new XmlDocument();
            // With no resolver, loading does not fetch external entities or DTDs that the XML
            // string refers to.
            _embeddedInstanceXmlDocument.XmlResolver = null;
            _embeddedInstanceXmlDocument.LoadXml(embeddedInstanceXmlString);
        }

        public string this[string propertyName]
        {
            get
            {
                var valueNode = _embeddedInstanceXmlDocument.SelectSingleNode(string.Format("/INSTANCE/PROPERTY[@NAME = '{0}']/VALUE", propertyName));
                if (valueNode == null)
                {
                    return string.Empty;
                }

                return valueNode.InnerText;
            }
        }
    }
}
