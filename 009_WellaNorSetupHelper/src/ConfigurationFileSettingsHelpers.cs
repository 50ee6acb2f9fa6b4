/*
 * Edits XML configuration files on disk through XPath. Each public static method loads the whole
 * file, finds one node with SelectSingleNode, changes an attribute or a child element, and on the
 * paths that alter it writes the document back to the same path. LoadConfigDocument is the single
 * way in for reading, and it turns load failures into VcacConfigurationException. The two
 * NodeExists overloads test whether the first node matched by a path has an attribute, with or
 * without a required value. For the exception types they list, the public methods return false and
 * put the exception text or a formatted resource message into configMessage instead of throwing.
 * No state is kept between calls, so every call reads the file fresh, and the file changes only
 * when Save succeeds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Xml;

using WellaNor.Setup.Exceptions;

namespace WellaNor.Setup.Helper
{
    /// <summary>
    /// This is a class that has common methods for Configuration Files
    /// </summary>
    internal class ConfigurationFileSettingsHelpers
    {
        #region Constructors

        /// <summary>
        /// The constructor is private and empty, so the class cannot be instantiated. Every member
        /// is static and is called on the class itself.
        /// </summary>
        private ConfigurationFileSettingsHelpers()
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The function will update the Node at node Xpath with one attribute name and it's value (not path)
        /// Example:
        /// nodePath = //configuration/appSettings/add[@key='MachinePrefix']
        /// attributeName = value
        /// attributeNameValue = MyMachineName
        /// </summary>
        /// <param name="configFullPathFileName"></param>
        /// <param name="nodePath"></param>
        /// <param name="attributeName"></param>
        /// <param name="attributeNameValue"></param>
        /// <param name="configMessage"></param>
        /// <returns>True if successful,false otherwise</returns>
        public static bool UpdateNodeAttributeValue(string configFullPathFileName, string nodePath, string attributeName, string attributeNameValue, out string configMessage)
        {
            // The out parameter is cleared first because it must be assigned on every path. A
            // successful update leaves it empty.
            configMessage = string.Empty;
            try
            {
                // A missing or unreadable file reaches this method already wrapped as
                // VcacConfigurationException, and the first catch below returns its message.
                var xmlDoc = LoadConfigDocument(configFullPathFileName);
                // The three-argument NodeExists requires only that the first node matched by
                // nodePath carry attributeName, whatever its current value. That check guarantees
                // the node lookup and the attribute indexer below both find something. A malformed
                // nodePath also comes back from it as VcacConfigurationException.
                if (!NodeExists(xmlDoc, nodePath, attributeName))
                {
                    // Example: nodePath //configuration/appSettings/add[@key='MachinePrefix'] with
                    // attributeName value, where that add element has no value attribute. The
                    // template is filled with those two strings, and the method returns false
                    // without writing the file.
                    configMessage = string.Format(CultureInfo.CurrentCulture, ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationConfigurationNodeAndAttributeNotFoundTemplate"), nodePath, attributeName);
                    return false;
                }
                //select single node will select only one node with the predicate
                XmlNode newNode = xmlDoc.SelectSingleNode(nodePath);
                // Set its Value property to the same as the other attribute 
                // by assigning it the value from the other attribute object.
                newNode.Attributes[attributeName].Value = attributeNameValue;
                // Save writes the whole in-memory document back over the file it was loaded from,
                // so the file on disk is replaced as a unit.
                xmlDoc.Save(configFullPathFileName);
            }
            catch (VcacConfigurationException vcacConfigException)
            {
                // This catch receives load failures from LoadConfigDocument and XPath or argument
                // errors wrapped by NodeExists. Its message names the file or the path; the
                // underlying cause stays in the inner exception.
                configMessage = vcacConfigException.Message;
                return false;
            }
            catch (FileNotFoundException fileNotFoundException)
            {
                configMessage = fileNotFoundException.Message;
                return false;
            }
            catch (XmlException xmlException)
            {
                configMessage = xmlException.Message;
                return false;
            }
            catch (System.Xml.XPath.XPathException xpathException)
            {
                configMessage = xpathException.Message;
                return false;
            }
            catch (ArgumentException argumentException)
            {
                // An ArgumentException from any step also ends as false with its message.
                // Exception types that are not listed in these catches propagate to the caller.
                configMessage = argumentException.Message;
                return false;
            }

            // This line is reached only after Save returned, so true means the file now holds
            // attributeNameValue on the matched node.
            return true;
        }

        /// <summary>
        /// The function will update the Node at node Xpath with one attribute name and it's value (not path),it will update the value of another attribute value
        /// Example:
        /// nodePath = //configuration/appSettings/add[@key='MachinePrefix']
        /// attributeName = value
        /// attributeNameValue = MyMachineName
        /// </summary>
        /// <param name="configFullPathFileName"></param>
        /// <param name="nodePath"></param>
        /// <param name="attributeName"></param>
        /// <param name="attributeNameValue"></param>
        /// <param name="configMessage"></param>
        /// <returns>True if successful,false otherwise</returns>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static bool UpdateNodeAttributeValue(string configFullPathFileName, string nodePath, string attributeName, string attributeNameValue, string updateAttributeName, string updateAttributeNameValue, out string configMessage)
        {
            configMessage = string.Empty;
            try
            {
                var xmlDoc = LoadConfigDocument(configFullPathFileName);
                // Unlike the first overload, this check also requires the attribute's current text
                // to equal attributeNameValue, compared with ordinal string equality. Example:
                // nodePath //appSettings/add[@key='Prefix'], attributeName key and
                // attributeNameValue Prefix pass only if the first such add has key="Prefix". A
                // different attribute on that node is then rewritten.
                if (!NodeExists(xmlDoc, nodePath, attributeName, attributeNameValue))
                {
                    // This template takes three arguments: the path, the attribute name and the
                    // expected value.
                    configMessage = string.Format(CultureInfo.CurrentCulture, ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationConfigurationNodeAndAttributeValueNotFoundTemplate"), nodePath, attributeName, attributeNameValue);

                    return false;
                }
                // The same expression NodeExists used is evaluated again, so this selects the same
                // first node that passed the check.
                XmlNode newNode = xmlDoc.SelectSingleNode(nodePath);
                // Set its Value property 
                // by assigning it the value from the other attribute object.
                XmlAttribute updateAttribute = newNode.Attributes[updateAttributeName];
                // The attribute to rewrite is looked up separately and must already exist. This
                // overload does not create it, unlike the SetAttribute call in the
                // parent-and-child overload.
                if (updateAttribute == null)
                {
                    // This reuses the two-argument node-and-attribute template with
                    // updateAttributeName, and returns before Save, so the file is left untouched.
                    configMessage = string.Format(CultureInfo.CurrentCulture, ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationConfigurationNodeAndAttributeNotFoundTemplate"), nodePath, updateAttributeName);
                    return false;
                }
                updateAttribute.Value = updateAttributeNameValue;
                // The file is written only when both the matching attribute and the target
                // attribute were found.
                xmlDoc.Save(configFullPathFileName);
            }
            catch (VcacConfigurationException vcacConfigException)
            {
                configMessage = vcacConfigException.Message;
                return false;
            }
            catch (FileNotFoundException fileNotFoundException)
            {
                configMessage = fileNotFoundException.Message;
                return false;
            }
            catch (XmlException xmlException)
            {
                configMessage = xmlException.Message;
                return false;
            }
            catch (System.Xml.XPath.XPathException xpathException)
            {
                configMessage = xpathException.Message;
                return false;
            }
            catch (ArgumentException argumentException)
            {
                configMessage = argumentException.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// The function will update the Node under parent node at node Xpath with one attribute name and it's value (not path)
        /// Example:
        /// parentNodePath = //configuration/appSettings/add[@key='MachinePrefix']
        /// nodePath = 
        ///    //appSettings
        ///       add
        ///         key
        ///         value
        ///       add
        ///         key
        ///         value
        ///       
        /// nodeWithAttributeNameValue=[key='Prefix']
        ///   
        /// updateAttributeName = value
        /// updateAttributeNameValue = MyMachineName
        /// </summary>
        /// <param name="configFullPathFileName"></param>
        /// <param name="parentNodePath"></param>
        /// <param name="nodeWithAttributeNameValue"></param>
        /// <param name="updateAttributeName"></param>
        /// <param name="updateAttributeNameValue"></param>
        /// <param name="configMessage"></param>
        /// <returns>True if successful,false otherwise</returns>
        public static bool UpdateNodeAttributeValue(string configFullPathFileName, string parentNodePath, string nodeWithAttributeNameValue, string updateAttributeName, string updateAttributeNameValue, out string configMessage)
        {
            configMessage = String.Empty;

            try
            {
                XmlDocument xmlDoc = LoadConfigDocument(configFullPathFileName);

                // The parent is resolved first so that a missing parent gets its own message,
                // separate from the message for a missing child.
                XmlNode newNode = xmlDoc.SelectSingleNode(parentNodePath);
                if (newNode == null)
                {
                    configMessage = string.Format(CultureInfo.CurrentCulture, ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationConfigurationNodeNotFoundTemplate"), parentNodePath);
                    return false;
                }

                // The child expression is "//" followed by nodeWithAttributeNameValue. An XPath
                // that starts with // is evaluated from the document root even when it is run on
                // newNode, so the first match in document order is taken. Example:
                // add[@key='Prefix'] becomes //add[@key='Prefix']. The cast to XmlElement expects
                // the expression to select an element.
                var childNode = (XmlElement)newNode.SelectSingleNode(
                                                string.Format(CultureInfo.InvariantCulture,
                                                                "//{0}",
                                                                nodeWithAttributeNameValue
                                                             )
                                                );

                // SelectSingleNode gives null when nothing matches. The message template then
                // receives both the parent path and the child expression.
                if (childNode == null)
                {
                    configMessage = string.Format(CultureInfo.CurrentCulture, ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationConfigurationNodePathNotFoundTemplate"), parentNodePath, nodeWithAttributeNameValue);
                    return false;
                }

                // Set its Value property 
                // by assigning it the value from the other attribute object.
                childNode.SetAttribute(updateAttributeName, updateAttributeNameValue);

                // Save runs only after both the parent lookup and the child lookup succeeded.
                xmlDoc.Save(configFullPathFileName);
            }
            catch (VcacConfigurationException vcacConfigException)
            {
                configMessage = vcacConfigException.Message;
                return false;
            }
            catch (FileNotFoundException fileNotFoundException)
            {
                configMessage = fileNotFoundException.Message;
                return false;
            }
            catch (XmlException xmlException)
            {
                configMessage = xmlException.Message;
                return false;
            }
            catch (System.Xml.XPath.XPathException xpathException)
            {
                configMessage = xpathException.Message;
                return false;
            }
            catch (ArgumentException argumentException)
            {
                configMessage = argumentException.Message;
                return false;
            }

            return true;
        }


        /// <summary>
        /// The function will add a Node
        /// Example:
        /// parentNodePath = //configuration/appSettings
        /// nodeName = add
        /// </summary>
        /// <param name="configFullPathFileName"></param>
        /// <param name="parentNodePath"></param>
        /// <param name="nodeName"></param>
        /// <param name="configMessage"></param>
        /// <returns>True if successful,false otherwise</returns>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static bool AddNode(string configFullPathFileName, string parentNodePath, string nodeName, out string configMessage)
        {
            configMessage = String.Empty;

            try
            {
                XmlDocument xmlDoc = LoadConfigDocument(configFullPathFileName);
                // Only the first node matched by parentNodePath receives the new child.
                XmlNode newNode = xmlDoc.SelectSingleNode(parentNodePath);

                if (newNode == null)
                {
                    configMessage = string.Format(CultureInfo.CurrentCulture, ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationConfigurationNodeNotFoundTemplate"), parentNodePath);
                    return false;
                }


                // CreateElement with a plain name makes an element with no namespace and no
                // attributes, and an invalid XML name raises XmlException, which is caught below.
                // No duplicate check is made: each call appends one more empty element as the last
                // child.
                XmlElement element = xmlDoc.CreateElement(nodeName);

                //append the new element we created with the new child node
                newNode.AppendChild(element);

                // Save the document to disk.
                xmlDoc.Save(configFullPathFileName);
            }
            catch (VcacConfigurationException vcacConfigException)
            {
                configMessage = vcacConfigException.Message;
                return false;
            }
            catch (FileNotFoundException fileNotFoundException)
            {
                configMessage = fileNotFoundException.Message;
                return false;
            }
            catch (InvalidOperationException invalidOperationException)
            {
                // AppendChild raises InvalidOperationException when the selected parent is a node
                // type that cannot hold an element child, such as an attribute or a text node.
                // That case also ends as false with the exception's message.
                configMessage = invalidOperationException.Message;
                return false;
            }
            catch (XmlException xmlException)
            {
                configMessage = xmlException.Message;
                return false;
            }
            catch (System.Xml.XPath.XPathException xpathException)
            {
                configMessage = xpathException.Message;
                return false;
            }
            catch (ArgumentException argumentException)
            {
                configMessage = argumentException.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// The function will delete a Node
        /// Example:
        /// nodePath = //configuration/appSettings
        /// </summary>
        /// <param name="configFullPathFileName"></param>
        /// <param name="nodePath"></param>
        /// <param name="configMessage"></param>
        /// <returns>True if successful,false otherwise</returns>
        public static bool DeleteNode(string configFullPathFileName, string nodePath, out string configMessage)
        {
            configMessage = string.Empty;

            try
            {
                var xmlDoc = LoadConfigDocument(configFullPathFileName);
                // The cast means the path must select an element. Only the first match is removed,
                // and later nodes matched by the same path stay in the file.
                var newNode = (XmlElement)xmlDoc.SelectSingleNode(nodePath);
                if (newNode == null)
                {
                    // A path that matches nothing is reported through the node-not-found template,
                    // and the file is not written.
                    configMessage = string.Format(CultureInfo.CurrentCulture, ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationConfigurationNodeNotFoundTemplate"), nodePath);
                    return false;
                }

                //delete the node
                newNode.ParentNode.RemoveChild(newNode);

                // Save the document to disk.
                xmlDoc.Save(configFullPathFileName);

            }
            catch (VcacConfigurationException vcacConfigException)
            {
                configMessage = vcacConfigException.Message;
                return false;
            }
            catch (FileNotFoundException fileNotFoundException)
            {
                configMessage = fileNotFoundException.Message;
                return false;
            }
            catch (XmlException xmlException)
            {
                configMessage = xmlException.Message;
                return false;
            }
            catch (System.Xml.XPath.XPathException xpathException)
            {
                configMessage = xpathException.Message;
                return false;
            }
            catch (ArgumentException argumentException)
            {
                configMessage = argumentException.Message;
                return false;
            }

            // Returning true means the node has been removed and the file saved without it.
            return true;
        }

        /// <summary>
        /// The function will add a Node with attribute name and value
        /// Example:
        /// parentNodePath = //configuration/appSettings
        /// nodeName = add
        /// attributeName = key
        /// attributeNameValue = MachinePrefix
        /// </summary>
        /// <param name="configFullPathFileName"></param>
        /// <param name="parentNodePath"></param>
        /// <param name="nodeName"></param>
        /// <param name="attributeName"></param>
        /// <param name="attributeNameValue"></param>
        /// <param name="configMessage"></param>
        /// <returns>True if successful,false otherwise</returns>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static bool AddNodeWithAttributeNameValue(string configFullPathFileName, string parentNodePath, string nodeName, string attributeName, string attributeNameValue, out string configMessage)
        {
            configMessage = string.Empty;

            try
            {
                var xmlDoc = LoadConfigDocument(configFullPathFileName);
                XmlNode newNode = xmlDoc.SelectSingleNode(parentNodePath);
                if (newNode == null)
                {
                    configMessage = string.Format(CultureInfo.CurrentCulture, ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationConfigurationNodeNotFoundTemplate"), parentNodePath);
                    return false;
                }
                // The probe path is parentNodePath/nodeName, so only the first child of that name
                // under the first parent is compared. Example: parent //configuration/appSettings,
                // nodeName add, key = MachinePrefix. If the first add already has
                // key="MachinePrefix", the existing-node branch runs. Otherwise a new add is
                // appended, even when a later add holds that key.
                if (NodeExists(xmlDoc, String.Format(CultureInfo.CurrentCulture, "{0}/{1}", parentNodePath, nodeName), attributeName, attributeNameValue))
                {
                    // The warning is stored in configMessage, but the method still returns true,
                    // so callers see success together with a non-empty message.
                    configMessage = string.Format(CultureInfo.CurrentCulture, ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationConfigurationWarningNodeAndAttributeValueExistsTemplate"), nodeName, attributeName, attributeNameValue);
                    //update it and do not create a new node
                    var childNode = xmlDoc.SelectSingleNode(string.Format(CultureInfo.CurrentCulture, "{0}/{1}", parentNodePath, nodeName));
                    // This selects the same first child that NodeExists matched, so the attribute
                    // lookup below finds the attribute it checked.
                    if (childNode != null)
                    {
                        childNode.Attributes[attributeName].Value = attributeNameValue;
                    }
                }
                else
                {
                    // When no match was found, a new element carrying only this one attribute is
                    // appended as the last child of the parent.
                    XmlElement element = xmlDoc.CreateElement(nodeName);
                    element.SetAttribute(attributeName, attributeNameValue);
                    newNode.AppendChild(element);
                }
                // Save the document to disk.
                xmlDoc.Save(configFullPathFileName);
            }
            catch (VcacConfigurationException vcacConfigException)
            {
                configMessage = vcacConfigException.Message;
                return false;
            }
            catch (FileNotFoundException fileNotFoundException)
            {
                configMessage = fileNotFoundException.Message;
                return false;
            }
            catch (InvalidOperationException invalidOperationException)
            {
                configMessage = invalidOperationException.Message;
                return false;
            }
            catch (XmlException xmlException)
            {
                configMessage = xmlException.Message;
                return false;
            }
            catch (System.Xml.XPath.XPathException xpathException)
            {
                configMessage = xpathException.Message;
                return false;
            }
            catch (ArgumentException argumentException)
            {
                configMessage = argumentException.Message;
                return false;
            }

            // Both branches reach Save, so true covers either a newly appended element or the
            // existing matching one.
            return true;
        }
        /// <summary>
        /// The function will add a Node with attribute name and values
        /// Example:
        /// parentNodePath = //configuration/appSettings
        /// nodeName = add
        /// attributeNameValueDictionary = Name-Value pair of attribute names to be added to the node. Eg. key,value
        /// attributeNameValueDictionary["key"] = MachinePrefix
        /// attributeNameValueDictionary["value"] = MachinePrefix
        /// </summary>
        /// <param name="configFullPathFileName"></param>
        /// <param name="parentNodePath"></param>
        /// <param name="nodeName"></param>
        /// <param name="attributeNameValueDictionary"></param>
        /// <param name="configMessage"></param>
        /// <returns>True if successful,false otherwise</returns>
        public static bool AddNodeWithAttributeNameValue(string configFullPathFileName, string parentNodePath, string nodeName, Dictionary<string,string> attributeNameValueDictionary, out string configMessage)
        {
            configMessage = string.Empty;

            try
            {
                var xmlDoc = LoadConfigDocument(configFullPathFileName);
                XmlNode newNode = xmlDoc.SelectSingleNode(parentNodePath);

                if (newNode == null)
                {
                    configMessage = string.Format(CultureInfo.CurrentCulture, ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationConfigurationNodeNotFoundTemplate"), parentNodePath);
                    return false;
                }

                // The null check comes after the file load and the parent lookup, so a missing
                // file or a missing parent is reported ahead of a null dictionary.
                if (attributeNameValueDictionary == null)
                {
                    // This message is taken straight from resources, with no formatting arguments.
                    configMessage = ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationConfigurationNullAttributeNameValueDictionaryObjectText");
                    return false;
                }

                // Each pair is tested on its own against the first nodeName child of the parent,
                // and any single attribute equal to its value counts as an existing node. Example:
                // {key: MachinePrefix, value: X} returns true when the first add has
                // key="MachinePrefix", even if its value is Y.
                foreach (KeyValuePair<string,

                string> attNameValue in attributeNameValueDictionary)
                {

                    //check for the existence of the node do not add a duplicate
                    if (NodeExists(xmlDoc, String.Format(CultureInfo.CurrentCulture, "{0}/{1}", parentNodePath, nodeName), attNameValue.Key, attNameValue.Value))
                    {
                        configMessage = string.Format(CultureInfo.CurrentCulture, ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationConfigurationWarningNodeAndAttributeValueExistsTemplate"), nodeName, attNameValue.Key, attNameValue.Value);
                        // This returns before Save, so the file is left unchanged. The message
                        // names the first pair that matched.
                        return true;
                    }
                }
                {
                    // The bare braces only scope this block, which runs when no pair matched. An
                    // empty dictionary skips both loops, so an element with no attributes is
                    // appended and saved.
                    XmlElement element = xmlDoc.CreateElement(nodeName);
                    foreach (KeyValuePair<string, string> attNameValue in attributeNameValueDictionary)
                    {
                        // Dictionary keys are unique, so each attribute is set once. The
                        // dictionary's enumeration order decides the order of the attributes in
                        // the written element.
                        element.SetAttribute(attNameValue.Key, attNameValue.Value);
                    }
                    // The new element becomes the last child of the first node matched by
                    // parentNodePath.
                    newNode.AppendChild(element);

                    // Save the document to disk.
                    xmlDoc.Save(configFullPathFileName);
                }
            }
            catch (VcacConfigurationException vcacConfigException)
            {
                configMessage = vcacConfigException.Message;
                return false;
            }
            catch (FileNotFoundException fileNotFoundException)
            {
                configMessage = fileNotFoundException.Message;
                return false;
            }
            catch (InvalidOperationException invalidOperationException)
            {
                configMessage = invalidOperationException.Message;
                return false;
            }
            catch (XmlException xmlException)
            {
                configMessage = xmlException.Message;
                return false;
            }
            catch (System.Xml.XPath.XPathException xpathException)
            {
                configMessage = xpathException.Message;
                return false;
            }
            catch (ArgumentException argumentException)
            {
                configMessage = argumentException.Message;
                return false;
            }

            // The method returns true after Save, or earlier with a warning message when a
            // matching node was found.
            return true;
        }

        /// <summary>
        /// The function will add a Node with attribute name and values
        /// Example:
        /// parentNodePath = //configuration/appSettings
        /// nodePath =
        ///       appSettings
        ///          add[key=key1]
        ///          add[key=key2]
        /// nodeWithAttributeNameValue=[key='key1']
        /// nodeName = add
        /// attributeNameValueDictionary = Name-Value pair of attribute names to be added to the node. Eg. key,value
        /// attributeNameValueDictionary["key"] = MachinePrefix
        /// attributeNameValueDictionary["value"] = MachinePrefix
        /// </summary>
        /// <param name="configFullPathFileName"></param>
        /// <param name="parentNodePath"></param>
        /// <param name="nodeWithAttributeNameValue"></param>
        /// <param name="nodeName"></param>
        /// <param name="attributeNameValueDictionary"></param>
        /// <param name="configMessage"></param>
        /// <returns>True if successful,false otherwise</returns>
        public static bool AddNodeWithAttributeNameValue(string configFullPathFileName, string parentNodePath, string nodeWithAttributeNameValue, string nodeName, Dictionary<string, string> attributeNameValueDictionary, out string configMessage)
        {
            configMessage = string.Empty;

            try
            {
                var xmlDoc = LoadConfigDocument(configFullPathFileName);
                XmlNode newNode = xmlDoc.SelectSingleNode(parentNodePath);

                if (newNode == null)
                {
                    configMessage = string.Format(CultureInfo.CurrentCulture, ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationConfigurationNodeNotFoundTemplate"), parentNodePath);
                    return false;
                }

                // As in the child-update overload, the "//" prefix makes the lookup start at the
                // document root and take the first element in document order matching
                // nodeWithAttributeNameValue. That element becomes the parent of the new element.
                var childNode = (XmlElement)newNode.SelectSingleNode(
                                                string.Format(CultureInfo.InvariantCulture,
                                                                "//{0}",
                                                                nodeWithAttributeNameValue
                                                             )
                                                );

                if (childNode == null)
                {
                    configMessage = string.Format(CultureInfo.CurrentCulture, ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationConfigurationNodePathNotFoundTemplate"), parentNodePath, nodeWithAttributeNameValue);
                    // When no element matches, the method returns true with the not-found message
                    // set. This happens before the dictionary is checked and without saving.
                    return true;
                }

                // The dictionary is checked only after a child element was found.
                if (attributeNameValueDictionary == null)
                {
                    configMessage = ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationConfigurationNullAttributeNameValueDictionaryObjectText");
                    return false;
                }

                // The probe path "(//{0})[1]/{1}" wraps the child expression in parentheses and
                // takes [1], the first match in document order. That is the same element
                // SelectSingleNode chose above, and /{1} then steps to its nodeName children.
                // Example: add[@key='key1'] with nodeName setting gives
                // (//add[@key='key1'])[1]/setting, and NodeExists checks the first such setting.
                foreach (KeyValuePair<string, string> attNameValue in attributeNameValueDictionary)
                {

                    //check for the existence of the node do not add a duplicate
                    if (NodeExists(xmlDoc, string.Format(CultureInfo.InvariantCulture, "(//{0})[1]/{1}", nodeWithAttributeNameValue, nodeName), attNameValue.Key, attNameValue.Value))
                    {
                        configMessage = string.Format(CultureInfo.CurrentCulture, ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationConfigurationWarningNodeAndAttributeValueExistsTemplate"), nodeName, attNameValue.Key, attNameValue.Value);
                        // The method returns true without saving as soon as one pair matches, and
                        // the remaining pairs are not checked.
                        return true;
                    }
                }
                {
                    // The element is built the same way as in the dictionary overload, and an
                    // empty dictionary gives an element with no attributes.
                    XmlElement element = xmlDoc.CreateElement(nodeName);
                    foreach (KeyValuePair<string, string> attNameValue in attributeNameValueDictionary)
                    {
                        element.SetAttribute(attNameValue.Key, attNameValue.Value);
                    }
                    // The element is attached as the last child of the element found by
                    // nodeWithAttributeNameValue, not of the node at parentNodePath.
                    childNode.AppendChild(element);

                    // Save the document to disk.
                    xmlDoc.Save(configFullPathFileName);
                }
            }
            catch (VcacConfigurationException vcacConfigException)
            {
                configMessage = vcacConfigException.Message;
                return false;
            }
            catch (FileNotFoundException fileNotFoundException)
            {
                configMessage = fileNotFoundException.Message;
                return false;
            }
            catch (InvalidOperationException invalidOperationException)
            {
                configMessage = invalidOperationException.Message;
                return false;
            }
            catch (XmlException xmlException)
            {
                configMessage = xmlException.Message;
                return false;
            }
            catch (System.Xml.XPath.XPathException xpathException)
            {
                configMessage = xpathException.Message;
                return false;
            }
            catch (ArgumentException argumentException)
            {
                configMessage = argumentException.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// The function will delete and Attribute and it's value
        /// Example:
        /// nodePath = //configuration/appSettings/add[@key='MachinePrefix']
        /// attributeName = value
        /// </summary>
        /// <param name="configFullPathFileName"></param>
        /// <param name="nodePath"></param>
        /// <param name="attributeName"></param>
        /// <param name="configMessage"></param>
        /// <returns>True if successful,false otherwise</returns>
        public static bool DeleteAttribute(string configFullPathFileName, string nodePath, string attributeName, out string configMessage)
        {
            configMessage = string.Empty;

            try
            {
                var xmlDoc = LoadConfigDocument(configFullPathFileName);
                // Only the first node matched by nodePath is edited.
                var newNode = xmlDoc.SelectSingleNode(nodePath);
                if (newNode == null)
                {
                    configMessage = string.Format(CultureInfo.CurrentCulture, ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationConfigurationNodeNotFoundTemplate"), nodePath);
                    return false;
                }
                XmlAttribute attribute = null;
                // The cast requires the path to select an element, and HasAttribute then tests for
                // the attribute by its name.
                var element = (XmlElement)newNode;
                // When the attribute is absent, nothing is saved and the method still returns
                // true, so deleting a missing attribute counts as success. Example: removing value
                // from <add key="A"/> leaves the file untouched and returns true.
                if (element.HasAttribute(attributeName))
                {
                    attribute = newNode.Attributes[attributeName];
                    // Remove detaches the attribute in memory only; the file changes when Save
                    // runs next.
                    if (attribute != null) { newNode.Attributes.Remove(attribute); }
                    // Save the document to disk.
                    xmlDoc.Save(configFullPathFileName);

                }
            }
            catch (VcacConfigurationException vcacConfigException)
            {
                configMessage = vcacConfigException.Message;
                return false;
            }
            catch (FileNotFoundException fileNotFoundException)
            {
                configMessage = fileNotFoundException.Message;
                return false;
            }
            catch (XmlException xmlException)
            {
                configMessage = xmlException.Message;
                return false;
            }
            catch (System.Xml.XPath.XPathException xpathException)
            {
                configMessage = xpathException.Message;
                return false;
            }
            catch (ArgumentException argumentException)
            {
                configMessage = argumentException.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// The function will add a new Attribute and it's value if the attribute is not already present.
        /// Example:
        /// nodePath = //configuration/appSettings/add[@key='MachinePrefix']
        /// attributeName = value
        /// attributeNameValue = MyMachinePrefix
        /// </summary>
        /// <param name="configFullPathFileName"></param>
        /// <param name="nodePath"></param>
        /// <param name="attributeName"></param>
        /// <param name="attributeNameValue"></param>
        /// <param name="configMessage"></param>
        /// <returns>True if successful,false otherwise</returns>
        public static bool AddAttributeNameValue(string configFullPathFileName, string nodePath, string attributeName, string attributeNameValue, out string configMessage)
        {
            configMessage = string.Empty;

            try
            {
                var xmlDoc = LoadConfigDocument(configFullPathFileName);
                // Only the first node matched by nodePath receives the attribute.
                var newNode = xmlDoc.SelectSingleNode(nodePath);

                if (newNode == null)
                {
                    configMessage = string.Format(CultureInfo.CurrentCulture, ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationConfigurationNodeNotFoundTemplate"), nodePath);
                    return false;
                }

                XmlAttribute attribute = null;
                var element = (XmlElement)newNode;
                // A new, unattached attribute is created when it is missing; otherwise the
                // existing attribute object is reused, so one assignment covers both adding and
                // overwriting. Example: <add key="A"/> with value=B gains value="B", and <add
                // key="A" value="C"/> has its value changed to B.
                if (!element.HasAttribute(attributeName))
                {
                    attribute = xmlDoc.CreateAttribute(attributeName);
                }
                else
                {
                    attribute = newNode.Attributes[attributeName];
                }
                attribute.Value = attributeNameValue;
                // Append attaches a newly created attribute. When an attribute with the same name
                // is already on the element, the collection removes that one before adding, so the
                // reused attribute does not appear twice.
                newNode.Attributes.Append(attribute);

                // Save the document to disk.
                xmlDoc.Save(configFullPathFileName);
            }
            catch (VcacConfigurationException vcacConfigException)
            {
                configMessage = vcacConfigException.Message;
                return false;
            }
            catch (FileNotFoundException fileNotFoundException)
            {
                configMessage = fileNotFoundException.Message;
                return false;
            }
            catch (XmlException xmlException)
            {
                configMessage = xmlException.Message;
                return false;
            }
            catch (System.Xml.XPath.XPathException xpathException)
            {
                configMessage = xpathException.Message;
                return false;
            }
            catch (ArgumentException argumentException)
            {
                configMessage = argumentException.Message;
                return false;
            }

            // Returning true means the file was saved with the attribute set to
            // attributeNameValue.
            return true;
        }



        #endregion
        #region Private Helpers

        /// <summary>
        /// This will load the XmlDocument from the Location
        /// </summary>
        /// <param name="configFullPathFileName"></param>
        /// <returns></returns>
        private static XmlDocument LoadConfigDocument(string configFullPathFileName)
        {
            XmlDocument doc = null;
            try
            {
                doc = new XmlDocument();
                // With no resolver set, external resources such as a referenced DTD or external
                // entities are not fetched while loading.
                doc.XmlResolver = null;
                // Load reads the whole file into memory, and every public method works on this
                // fresh copy.
                doc.Load(configFullPathFileName);
                return doc;
            }
            catch (XmlException xmlException)
            {
                // Every listed load failure is rethrown as VcacConfigurationException, using the
                // same file-name template and keeping the original exception as the inner
                // exception. Callers therefore see one exception type for any load problem.
                throw new VcacConfigurationException(string.Format(CultureInfo.CurrentCulture, ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationConfigurationUnableToLoadConfigurationFileTemplate"), 
                                                        configFullPathFileName), 
                                                    xmlException);
            }
            catch (ArgumentException argException)
            {
                // ArgumentException and its subclasses raised while handling the path are wrapped
                // in the same way.
                throw new VcacConfigurationException(string.Format(CultureInfo.CurrentCulture, ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationConfigurationUnableToLoadConfigurationFileTemplate"), 
                                                        configFullPathFileName), 
                                                    argException);
            }
            catch (IOException ioException)
            {
                // FileNotFoundException and DirectoryNotFoundException derive from IOException, so
                // a missing file or folder lands in this handler and leaves as
                // VcacConfigurationException.
                throw new VcacConfigurationException(string.Format(CultureInfo.CurrentCulture, ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationConfigurationUnableToLoadConfigurationFileTemplate"), 
                                                        configFullPathFileName), 
                                                    ioException);
            }
            catch (System.Security.SecurityException secuException)
            {
                // SecurityException and UnauthorizedAccessException cover a file that the process
                // is not permitted to read.
                throw new VcacConfigurationException(string.Format(CultureInfo.CurrentCulture, 
                                                                    ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationConfigurationUnableToLoadConfigurationFileTemplate"), 
                                                                    configFullPathFileName),
                                                    secuException);
            }
            catch (UnauthorizedAccessException unAuthException)
            {
                throw new VcacConfigurationException(string.Format(CultureInfo.CurrentCulture, ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationConfigurationUnableToLoadConfigurationFileTemplate"),
                                                        configFullPathFileName), 
                                                    unAuthException);
            }
            catch (NotSupportedException notSuppException)
            {
                // NotSupportedException covers a path string in a format the file system does not
                // accept. Exception types not listed here propagate unwrapped.
                throw new VcacConfigurationException(string.Format(CultureInfo.CurrentCulture, ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationConfigurationUnableToLoadConfigurationFileTemplate"), 
                                                        configFullPathFileName), 
                                                    notSuppException);
            }
        }

        /// <summary>
        /// Checks for the node and attribute name and value if exists fo a proper checking
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <param name="nodePath"></param>
        /// <param name="attributeName"></param>
        /// <param name="attributeNameValue"></param>
        /// <returns></returns>
        private static bool NodeExists(XmlDocument xmlDoc, string nodePath, string attributeName, string attributeNameValue)
        {
            try
            {
                // Only the first node matched is examined, and other nodes on the same path are
                // not considered.
                XmlNode newNode = xmlDoc.SelectSingleNode(nodePath);
                if (newNode == null)
                {
                    return false;
                }
                // The value is compared with ==, an ordinal, case-sensitive string comparison, and
                // a missing attribute yields false rather than an exception. Example: a stored
                // key="MachinePrefix" compared with machineprefix gives false.
                if (newNode.Attributes[attributeName] != null && newNode.Attributes[attributeName].Value == attributeNameValue)
                {
                    return true;
                }
            }
            catch (System.Xml.XPath.XPathException xpathException)
            {
                // An invalid expression becomes VcacConfigurationException with the path in its
                // message. The public methods catch that type first and return its message.
                throw new VcacConfigurationException(string.Format(CultureInfo.CurrentCulture, ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationConfigurationExceptionNodeNotFoundTemplate"), 
                                                                    nodePath), 
                                                    xpathException);
            }
            catch (ArgumentException argException)
            {
                throw new VcacConfigurationException(string.Format(CultureInfo.CurrentCulture, 
                                                                    ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationConfigurationExceptionNodeNotFoundTemplate"),
                                                                    nodePath),
                                                     argException);
            }
            // This is reached when the node exists but its attribute is missing or holds a
            // different value.
            return false;
        }
        /// <summary>
        /// Checks the node and attribute name and if attributeValue exists irrespective of the value is expected later
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <param name="nodePath"></param>
        /// <param name="attributeName"></param>
        /// <returns></returns>
        private static bool NodeExists(XmlDocument xmlDoc, string nodePath, string attributeName)
        {
            try
            {
                XmlNode newNode = xmlDoc.SelectSingleNode(nodePath);
                if (newNode == null)
                {
                    return false;
                }
                // The check returns true when the first matched node carries the attribute at all,
                // whatever its value.
                if (newNode.Attributes[attributeName] != null && newNode.Attributes[attributeName].Name == attributeName)
                {
                    return true;
                }
            }
            catch (System.Xml.XPath.XPathException xpathException)
            {
                // XPath and argument errors are wrapped exactly as in the other overload, so
                // callers handle both overloads the same way.
                throw new VcacConfigurationException(string.Format(CultureInfo.CurrentCulture, ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationConfigurationExceptionNodeNotFoundTemplate"),
                                                                    nodePath),
                                                    xpathException);
            }
            catch (ArgumentException argException)
            {
                throw new VcacConfigurationException(string.Format(CultureInfo.CurrentCulture,
                                                                    ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationConfigurationExceptionNodeNotFoundTemplate"),
                                                                    nodePath),
                                                     argException);
            }
            // This gives false for a node that exists but does not carry the attribute.
            return false;
        }

        #endregion

    }
}
