/*
 * Reads and edits XML configuration files on disk, and reads typed settings through
 * System.Configuration. Each XML-editing method loads the file fresh through LoadConfigDocument
 * and locates a node by XPath. It then changes the node in memory and writes the whole document
 * back with SaveConfigDocument, which truncates and rewrites the file. No state is kept between
 * calls, so two edits in a row each do their own load and save. The remaining readers work on a
 * Configuration object opened by GetConfigurationFromFile and return the repository address, the
 * certificate-check flags or a trace listener's file name.
 */
#define CODE_ANALYSIS

using WellaNor.Common.Tracking;
using Microsoft.Practices.EnterpriseLibrary.Logging.Configuration;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Configuration;
using System.Reflection;
using System.Xml;
using EvteTo.RaldaVik.Utilities;

namespace EvteTo.RaldaVik.Installation.Common
{
    public static class ConfigurationFileSettingsHelper
    {
        /// <summary>
        /// Load the xml configuration file.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1059:MembersShouldNotExposeCertainConcreteTypes", MessageId = "System.Xml.XmlNode")]
        public static XmlDocument LoadConfigDocument(string configFullPathFileName)
        {
            // Declared outside the try so the finally block can close the stream if it was opened
            // but the reader never took it over.
            Stream fs = null;
            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs and entities named in the file are not fetched while
            // loading.
            doc.XmlResolver = null;
            try
            {
                fs = new FileStream(configFullPathFileName, FileMode.Open, FileAccess.Read);
                using (StreamReader reader = new StreamReader(fs))
                {
                    // Set null and don't close the stream so that the right exception is raised later in function code.
                    // If we close here an ObjectDisposed exception would get raised instead.
                    fs = null;
                    doc.Load(reader);
                }
            }
            finally
            {
                // Reaching here with a non-null stream means the StreamReader constructor failed;
                // otherwise the reader owns the stream and disposes it.
                if (fs != null)
                {
                    fs.Close();
                }
            }

            return doc;
        }

        /// <summary>
        /// Finds the Attribute Value mapped to a single XPath Node. This method will throw
        /// an exception if the root node is not found or duplicate nodes exist.
        /// </summary>
        public static string GetNodeAttributeValue(string configFullPathFileName, string nodePath, string getAttributeName)
        {
            string value = string.Empty;

            XmlDocument xmlDoc = LoadConfigDocument(configFullPathFileName);
            // SelectSingleNode returns the first match when several exist and null when none does;
            // either a missing node or a missing attribute makes the next line throw a
            // NullReferenceException.
            XmlNode root = xmlDoc.SelectSingleNode(nodePath);
            value = root.Attributes[getAttributeName].Value;
            return value;
        }
        /// <summary>
        /// Finds an Attribute Value mapped to a single node's load attribute - not all nodes may have 
        /// the selected attribute. If no attribute is found then the default (empty) value is returned. 
        /// If the root node is not found an exception will be thrown.
        /// </summary>
        public static string GetNodeAttributeValue(string configFullPathFileName, string parentNodePath,
            string nodeWithAttributeNameValue, string getAttributeName)
        {
            string value = string.Empty;

            XmlDocument xmlDoc = LoadConfigDocument(configFullPathFileName);

            XmlNode root = xmlDoc.SelectSingleNode(parentNodePath);
            if (root == null)
            {
                throw new ArgumentException(
                    CommonStrings.ConfigurationNodeNotFoundTemplate.FormatString(parentNodePath));
            }

            // The leading "//" makes the XPath absolute, so the search covers the whole document
            // rather than only the parent; for example "add[@name='X']" becomes
            // "//add[@name='X']". The parent lookup above therefore only acts as an existence
            // check.
            XmlElement childElement = (XmlElement)root.SelectSingleNode(
                string.Format(CultureInfo.InvariantCulture, "//{0}",
                nodeWithAttributeNameValue));

            // we can't throw because the node may not exist, we'll just exit and return the default value
            if (childElement == null)
            {
                return value;
            }

            // GetAttribute returns an empty string when the element lacks the attribute, so
            // callers get empty text both for a missing node and a missing attribute.
            value = childElement.GetAttribute(getAttributeName);

            return value;
        }

        /// <summary>
        /// Passes true, so a new child is always appended even if one with the same name is already
        /// there.
        /// </summary>
        public static void AddNode(string configFullPathFileName, string parentNodePath, string nodeName)
        {
            AddNode(configFullPathFileName, parentNodePath, nodeName, true);
        }

        public static void AddNode(string configFullPathFileName, string parentNodePath, string nodeName, bool addWhenExists)
        {
            XmlDocument xmlDoc = LoadConfigDocument(configFullPathFileName);
            XmlNode root = xmlDoc.SelectSingleNode(parentNodePath);

            if (root == null)
            {
                throw new ArgumentException(CommonStrings.ApplicationConfigurationNodeNotFoundTemplate.FormatString(parentNodePath));
            }

            if (!addWhenExists)
            {
                // nodeName is used as a relative XPath, so only direct children of the parent are
                // checked; when one is found the method returns without saving.
                XmlNode childNode = root.SelectSingleNode(nodeName);
                if (childNode != null)
                {
                    return;
                }
            }

            XmlElement newChild = xmlDoc.CreateElement(nodeName);
            root.AppendChild(newChild);
            SaveConfigDocument(xmlDoc, configFullPathFileName);
        }

        public static void AddAttributeNameValue(string configFullPathFileName, string nodePath,
            string attributeName, string attributeNameValue)
        {
            XmlDocument xmlDoc = LoadConfigDocument(configFullPathFileName);

            XmlNode root = xmlDoc.SelectSingleNode(nodePath);
            if (root == null)
            {
                throw new ArgumentException(CommonStrings.ApplicationConfigurationNodeNotFoundTemplate.FormatString(nodePath));
            }

            XmlAttribute attributeValue = null;
            // The cast assumes the XPath selects an element; any other node kind throws
            // InvalidCastException.
            XmlElement xmlElement = (XmlElement)root;
            if (!xmlElement.HasAttribute(attributeName))
            {
                attributeValue = xmlDoc.CreateAttribute(attributeName);
            }
            else
            {
                attributeValue = root.Attributes[attributeName];
            }

            attributeValue.Value = attributeNameValue;
            // Append places the attribute at the end and removes any attribute of the same name,
            // so both branches end with a single attribute holding the new value.
            root.Attributes.Append(attributeValue);

            SaveConfigDocument(xmlDoc, configFullPathFileName);
        }

        public static void AddNodeWithAttributeNameValue(string configFullPathFileName, string parentNodePath, string nodeName,
            Dictionary<string, string> attributeNameValueDictionary)
        {
            XmlDocument xmlDoc = LoadConfigDocument(configFullPathFileName);
            XmlNode root = xmlDoc.SelectSingleNode(parentNodePath);
            if (root == null)
            {
                throw new ArgumentException(CommonStrings.ApplicationConfigurationNodeNotFoundTemplate.FormatString(parentNodePath));
            }
            // The parent is looked up first, so a missing parent is reported even when the
            // dictionary is also null.
            if (attributeNameValueDictionary == null)
            {
                throw new ArgumentException(CommonStrings.ApplicationConfigurationNullAttributeNameValueDictionaryObjectText);
            }
            //If any of the child nodes already has one of the Attribute Names with the value given in 
            //the Dictionary, then we will skip addition else Add the node
            foreach (KeyValuePair<string, string> entry in attributeNameValueDictionary)
            {
                // A match on any single pair among the existing parentNodePath/nodeName nodes
                // cancels the whole addition. For example, with {name: "A", type: "T"}, an
                // existing node with name="A" blocks the add even if its type differs. An empty
                // dictionary skips this check and appends a bare element.
                if (AttributeExists(xmlDoc, string.Format(CultureInfo.CurrentCulture, "{0}/{1}", parentNodePath, nodeName),
                    entry.Key, entry.Value))
                {
                    return;
                }
            }
            XmlElement newChild = xmlDoc.CreateElement(nodeName);
            foreach (KeyValuePair<string, string> entry in attributeNameValueDictionary)
            {
                newChild.SetAttribute(entry.Key, entry.Value);
            }
            root.AppendChild(newChild);
            SaveConfigDocument(xmlDoc, configFullPathFileName);
        }

        public static void UpdateNodeAttributeValue(string configFullPathFileName, string parentNodePath,
            string nodeWithAttributeNameValue, string updateAttributeName, string updateAttributeNameValue)
        {
            XmlDocument xmlDoc = LoadConfigDocument(configFullPathFileName);
            XmlNode root = xmlDoc.SelectSingleNode(parentNodePath);
            if (root == null)
            {
                throw new ArgumentException(CommonStrings.ApplicationConfigurationNodeNotFoundTemplate.FormatString(parentNodePath));
            }
            // As in the reader overload, "//" searches the whole document; the first matching
            // element is updated.
            XmlElement childElement = (XmlElement)root.SelectSingleNode(string.Format(CultureInfo.InvariantCulture, "//{0}",
                nodeWithAttributeNameValue));
            // nothing to do
            if (childElement == null)
            {
                return;
            }

            // SetAttribute creates the attribute if absent and overwrites it otherwise; nothing is
            // saved when no element matched.
            childElement.SetAttribute(updateAttributeName, updateAttributeNameValue);
            SaveConfigDocument(xmlDoc, configFullPathFileName);
        }

        /// <summary>
        /// Update the value of a specified config node attribute
        /// </summary>
        public static void UpdateNodeAttributeValue(string configFullPathFileName, string nodePath,
            string attributeName, string attributeNameValue)
        {
            XmlDocument xmlDoc = LoadConfigDocument(configFullPathFileName);

            // Unlike the five-argument overload, this one refuses to create anything: both the
            // node and the attribute must already exist, or an ArgumentException is thrown before
            // any write.
            if (!NodeExists(xmlDoc, nodePath, attributeName))
            {
                throw new ArgumentException(CommonStrings.ApplicationConfigurationNodeAndAttributeNotFoundTemplate.FormatString(nodePath, attributeName));
            }

            XmlNode node = xmlDoc.SelectSingleNode(nodePath);
            node.Attributes[attributeName].Value = attributeNameValue;
            SaveConfigDocument(xmlDoc, configFullPathFileName);
        }

        public static void UpdateNodesAttributeValue(string configFullPathFileName, string nodePath,
            string attributeName, string attributeNameValue, Func<string, string, bool> condition)
        {
            // Every node matching the path is processed. A missing attribute is always added,
            // whatever the condition says. An existing attribute is overwritten only when
            // condition is null or returns true for (current value, new value), so (old, new) =>
            // old != new would skip nodes already holding the new value.
            var xmlDoc = LoadConfigDocument(configFullPathFileName);

            var nodes = xmlDoc.SelectNodes(nodePath);
            foreach (XmlNode node in nodes)
            {
                //add the attributeName when it doesn't exist
                if (node.Attributes[attributeName] == null)
                {
                    var xmlAttribute = xmlDoc.CreateAttribute(attributeName);
                    xmlAttribute.Value = attributeNameValue;
                    node.Attributes.Append(xmlAttribute);
                }
                else
                {
                    if (condition == null || condition(node.Attributes[attributeName].Value, attributeNameValue))
                    {
                        node.Attributes[attributeName].Value = attributeNameValue;
                    }
                }
            }
            // The file is rewritten even when the path matched no nodes or no value changed.
            SaveConfigDocument(xmlDoc, configFullPathFileName);
        }

        public static void UpdateNodesAttributeValue(string configFullPathFileName, string nodePath,
            string attributeName, string attributeNameValue)
        {
            UpdateNodesAttributeValue(configFullPathFileName, nodePath, attributeName, attributeNameValue, null);
        }

        public static System.Configuration.Configuration GetConfigurationFromFile(string configFileFullPath)
        {
            // ConfigurationUserLevel.None opens only the named file, without merging any per-user
            // configuration.
            return ConfigurationManager.OpenMappedExeConfiguration(
                new ExeConfigurationFileMap
                {
                    ExeConfigFilename = configFileFullPath
                }, ConfigurationUserLevel.None);
        }

        public static Uri GetRepositoryAddressFromConfigFile(System.Configuration.Configuration config)
        {
            Uri uri = null;

            if (config != null)
            {
                KeyValueConfigurationCollection settings = config.AppSettings.Settings;
                // Returns null when config is null or the key is absent; a present value that is
                // not an absolute URI makes the Uri constructor throw UriFormatException.
                bool condition = settings.AllKeys.Contains("repositoryAddress");
                if (condition)
                {
                    string rawUri = settings["repositoryAddress"].Value;

                    uri = new Uri(rawUri);
                }
            }
            return uri;
        }

        public static Uri GetRepositoryAddressFromConfigFile(string configFileFullPath)
        {
            System.Configuration.Configuration config = ConfigurationFileSettingsHelper.GetConfigurationFromFile(configFileFullPath);
            return ConfigurationFileSettingsHelper.GetRepositoryAddressFromConfigFile(config);
        }

        public static bool IsSuppressedCertMismatchInConfigFile(System.Configuration.Configuration config)
        {
            bool rtn = false;

            if (config != null)
            {
                // Reads the servicePointManager settings of the first NetSectionGroup (system.net)
                // in the file.
                var serviceSettings = config.SectionGroups.OfType<NetSectionGroup>().FirstOrDefault().Settings.ServicePointManager;
                // True only for the combination of certificate-name checking off and
                // revocation-list checking on; any other combination gives false.
                rtn = serviceSettings.CheckCertificateName == false && serviceSettings.CheckCertificateRevocationList == true;
            }

            return rtn;
        }

        public static string GetLogFilePathFromConfigFile(System.Configuration.Configuration config)
        {
            // Looks up the trace listener registered under the name "LogFileListener".
            return ConfigurationFileSettingsHelper.GetLogFilePathFromConfigFile<CompressedRollingFlatFileTraceListenerData>(config, "LogFileListener");
        }

        public static void UpdateLogFileConfiguration(string configFileName, string logFileFullPath)
        {
            // Goes through the five-argument UpdateNodeAttributeValue, so the listener element is
            // searched document-wide. The call throws if the listeners element is missing, and
            // changes nothing if no listener with that name exists.
            string nodePath = @"configuration/loggingConfiguration/listeners";
            string getAttributeName = "fileName";
            string nodeWithAttributeNameValue = @"add[@name='Rolling Flat File Trace Listener']";

            ConfigurationFileSettingsHelper.UpdateNodeAttributeValue(configFileName, nodePath, nodeWithAttributeNameValue, getAttributeName, logFileFullPath);
        }

        public static void UpdateModulesConfiguration(string configFileName)
        {
            string nodePath = @"configuration/system.webServer";
            string getAttributeName = @"runAllManagedModulesForAllRequests";
            string nodeWithAttributeNameValue = @"modules";

            // Sets runAllManagedModulesForAllRequests="true" on the modules element; a missing
            // system.webServer section raises ArgumentException and a missing modules element
            // leaves the file untouched.
            ConfigurationFileSettingsHelper.UpdateNodeAttributeValue(configFileName, nodePath, nodeWithAttributeNameValue, getAttributeName, "true");
        }

        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter")]
        public static string GetLogFilePathFromConfigFile<T>(System.Configuration.Configuration config, string logListenerName)
        {
            string rtn = null;

            if (config != null)
            {
                var section = config.Sections.OfType<LoggingSettings>().FirstOrDefault();
                var traceListeners = section.TraceListeners;
                var traceListener = traceListeners.Get(logListenerName);

                if (traceListener != null)
                {
                    // The value is read by reflection, so any listener data type with a public
                    // FileName property works. A property whose value is not a string, or a
                    // listener without that property, yields null.
                    PropertyInfo property = traceListener.GetType().GetProperty("FileName");

                    if (property != null)
                    {
                        rtn = property.GetGetMethod().Invoke(traceListener, null) as string;
                    }
                }
            }

            return rtn;
        }

        private static bool AttributeExists(XmlDocument xmlDoc, string nodePath, string attributeName, string attributeNameValue)
        {
            // nodePath is evaluated against the document root. Attribute values are compared with
            // ==, which is case-sensitive.
            XmlNodeList nodes = xmlDoc.SelectNodes(nodePath);

            XmlNode boolNode = nodes.Cast<XmlNode>()
                .FirstOrDefault(n => n.Attributes[attributeName] != null && n.Attributes[attributeName].Value == attributeNameValue);

            if (boolNode != null)
            {
                return true;
            }
            return false;
        }

        private static bool NodeExists(XmlDocument xmlDoc, string nodePath, string attributeName)
        {
            // Returns false for a missing node or a missing attribute instead of throwing, letting
            // the caller choose the error.
            XmlNode root = xmlDoc.SelectSingleNode(nodePath);

            if (root == null)
            {
                return false;
            }

            if (root.Attributes[attributeName] == null)
            {
                return false;
            }

            if (root.Attributes[attributeName].Name == attributeName)
            {
                return true;
            }

            return false;
        }

        private static void SaveConfigDocument(XmlDocument xmlDoc, string configFullPathFileName)
        {
            Stream fs = null;

            try
            {
                // Up to 20 attempts with 2000 ms between them. Only IOException is retried; after
                // the 19th failure there have been 19 sleeps (about 38 seconds), and the 20th
                // failure is rethrown. Other exceptions leave at once.
                int curIterations = 1, maxIterations = 20, sleepInterval = 2000;
                while (curIterations <= maxIterations)
                {
                    try
                    {
                        fs = new FileStream(configFullPathFileName, FileMode.Create, FileAccess.Write);
                        using (StreamWriter writer = new StreamWriter(fs))
                        {
                            // Set null and don't close the stream so that the right exception is raised later in function code.
                            // If we close here an ObjectDisposed exception would get raised instead.
                            fs = null;
                            xmlDoc.Save(writer);
                            // Leaving the using block disposes the writer, which flushes the XML
                            // and closes the file before the loop exits.
                            break;
                        }
                    }
                    catch (IOException ex)
                    {
                        curIterations++;
                        if (curIterations > maxIterations)
                        {
                            throw;
                        }

                        // Every failed attempt except the last is logged before sleeping, with the
                        // file name and the exception message.
                        Logs.WriteError(CommonStrings.ErrorSavingConfigurationRetryingFileMessage.FormatString(Environment.NewLine, configFullPathFileName, ex.Message));
                        System.Threading.Thread.Sleep(sleepInterval);
                    }
                }
            }
            finally
            {
                // Non-null only if the StreamWriter constructor failed after the file was opened;
                // otherwise the writer already closed the stream.
                if (fs != null)
                {
                    fs.Close();
                }
            }
        }
    }
}
