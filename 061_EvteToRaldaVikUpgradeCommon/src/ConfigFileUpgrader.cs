/*
 * Upgrades XML config files by loading an old and a new version as LINQ to XML documents, copying
 * chosen sections from the new one into the old one, and saving the result to a merged path. Each
 * public upgrade method builds its own XPath lists and then calls the shared private helpers in a
 * fixed order: replace whole elements, rewrite attribute text, merge entries the old file lacks,
 * and remove obsolete elements or attributes. The old document is the one edited and written out,
 * except in the encryption key method, which edits the new file in place. Saving is always the
 * last step, so an exception from a helper that cannot find a required node ends the run before
 * any file is written.
 */
namespace EvteTo.RaldaVik.Upgrade.Common
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.XPath;
    using EvteTo.RaldaVik.Installation.Common;

    /// <summary>
    /// helper class containing common functionalities required for upgrading different kind of config files
    /// 
    /// Logic to upgrade dem config to the latest version
    /// step 1.  replace protected data, metrics category source, file formatter and system.net sections with those of the latest version
    /// step 2.  copy logging listener and category filter <add> entries that exist in the latest version of dem config, but dont exist in the previous dem config
    /// 
    /// Logic to upgrade manager service config files to the latest version
    /// step 1.  replace server placeholder value in the endpoint address and metadata url of the latest version with the host of the previous version
    /// step 2.  copy services, bindings, behaviors, cafe category source and system.net from the latest version of manager service and paste into the service configuration file that we are upgrading
    /// step 3.  copy <add> entries that exist in the latest version of manager service config file, but dont exist in the previous manager service config file
    ///          e.g. appSettings, connectionStrings
    /// step 4.  remove obsolete authorization store attributes
    /// 
    /// Logic to upgrade agent configuration files
    /// step 1.  copy "bindings", "client" and "configProtectedData" sections from the latest version of agent config file, and paste into the old version of same file
    /// step 2.  replace the vrm url placeholder with the proxy value
    /// step 3.  remove the "applicationSettings" section
    /// </summary>
    static public class ConfigFileUpgrader
    {
        /// <summary>
        /// Agent flow: timeouts and certificate trust on the old file's serviceConfiguration are
        /// forced to fixed values, whole sections come from the new file, the vrmUrl text is
        /// rewritten, applicationSettings is dropped, and the merged file is saved and then handed
        /// to the version helper.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static void UpgradeAgentConfigFileToLatest(string pathToOldConfigFile, string pathToNewConfigFile, string pathToMergedConfigFile, string oldVersion, string newVersion)
        {
            string[] agentXPathsToReplace = new string[] { @"configuration/system.serviceModel/bindings", @"configuration/system.serviceModel/client", @"configuration/configProtectedData" };
            string[] agentXPathsToUpdate = new string[] { @"configuration/serviceConfiguration/@vrmUrl" };
            string[] agentXPathsToRemove = new string[] { @"configuration/applicationSettings" };

            var newConfigDoc = ConfigFileUpgrader.GetXDocFromConfigFile(pathToNewConfigFile);
            var oldConfigDoc = ConfigFileUpgrader.GetXDocFromConfigFile(pathToOldConfigFile);

            // Each SetAttributeValue overwrites whatever value the old file held, or adds the
            // attribute if it is absent; only the first serviceConfiguration element is touched.
            oldConfigDoc.XPathSelectElement("configuration/serviceConfiguration").SetAttributeValue("trustAllCertificates", "false");
            oldConfigDoc.XPathSelectElement("configuration/serviceConfiguration").SetAttributeValue("clonevmTimeout", "02:00:00");
            oldConfigDoc.XPathSelectElement("configuration/serviceConfiguration").SetAttributeValue("createvmTimeout", "02:10:00");
        
            ConfigFileUpgrader.ReplaceConfigurationElements(newConfigDoc, oldConfigDoc, agentXPathsToReplace);

            // The vrmUrl attribute is edited in the old document, so it keeps its own host while
            // "VMPS2" becomes "VMPS2Proxy".
            ConfigFileUpgrader.UpdateConfigurationAttributes(oldConfigDoc, agentXPathsToUpdate, "VMPS2", "VMPS2Proxy");

            ConfigFileUpgrader.RemoveConfigurationElements(oldConfigDoc, agentXPathsToRemove);

            ConfigFileUpgrader.SaveConfiguration(oldConfigDoc, pathToMergedConfigFile);
            // The merged file is passed as both source and target, together with both version
            // strings.
            FileOperationsHelper.CopyFileReplaceVersion(pathToMergedConfigFile, pathToMergedConfigFile, oldVersion, newVersion, true);
        }

        /// <summary>
        /// DEM flow: four sections are replaced wholesale from the new file, then listener and
        /// category filter entries missing from the old file are appended.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static void UpgradeDemConfigFileToLatest(string pathToOldConfigFile, string pathToNewConfigFile, string pathToMergedConfigFile, string oldVersion, string newVersion)
        {
            string[] demXPathsToReplace = new string[] { @"configuration/configProtectedData", @"configuration/loggingConfiguration/categorySources/add[@name='EvteTo.Metrics']", @"configuration/loggingConfiguration/formatters/add[@name='FileFormatter']", @"configuration/system.net" };
            string[] demLoggingXPathsForMerge = new string[] { @"configuration/loggingConfiguration/listeners/add", @"configuration/loggingConfiguration/logFilters/add/categoryFilters/add" };

            var newConfigDoc = ConfigFileUpgrader.GetXDocFromConfigFile(pathToNewConfigFile);
            var oldConfigDoc = ConfigFileUpgrader.GetXDocFromConfigFile(pathToOldConfigFile);

            ConfigFileUpgrader.ReplaceConfigurationElements(newConfigDoc, oldConfigDoc, demXPathsToReplace);
            ConfigFileUpgrader.MergeConfigurationElements(newConfigDoc, oldConfigDoc, demLoggingXPathsForMerge);

            ConfigFileUpgrader.SaveConfiguration(oldConfigDoc, pathToMergedConfigFile);
            FileOperationsHelper.CopyFileReplaceVersion(pathToMergedConfigFile, pathToMergedConfigFile, oldVersion, newVersion, true);
        }

        /// <summary>
        /// Manager service flow; unlike the other two, this one makes no call to the version helper
        /// after saving.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters")]
        public static void UpgradeManagerServiceConfigFileToLatest(string pathToOldConfigFile, string pathToNewConfigFile, string pathToMergedConfigFile)
        {
            string[] managerServiceXPathsToReplace = new string[] { @"configuration/system.serviceModel/services", @"configuration/system.serviceModel/bindings", @"configuration/system.serviceModel/behaviors", @"configuration/loggingConfiguration/categorySources/add[@name='EvteTo.Cafe']", @"configuration/system.net" };
            string[] managerServiceXPathsToUpdate = new string[] { @"configuration/system.serviceModel/services/service/endpoint/@address", @"configuration/system.serviceModel/behaviors/serviceBehaviors/behavior/serviceMetadata/@httpsGetUrl" };
            string[] managerServiceXPathsForMerge = new string[] { @"configuration/appSettings/add", @"configuration/connectionStrings/add" };
            Dictionary<string, string> managerServiceAttributesToRemove = new Dictionary<string, string>
                { { "authorizationStore", "configuration/serviceConfiguration" },
                  { "authorizationStoreCacheRefreshInterval", "configuration/serviceConfiguration" }};

            var newConfigDoc = ConfigFileUpgrader.GetXDocFromConfigFile(pathToNewConfigFile);
            var oldConfigDoc = ConfigFileUpgrader.GetXDocFromConfigFile(pathToOldConfigFile);

            oldConfigDoc.XPathSelectElement("configuration/workflowTimeoutConfigurationSection").SetAttributeValue("InstallOSTimeout", "02:10:00");

            var newHost = ConfigFileUpgrader.GetServiceHostNameAndPortFromServiceModelConfiguration(newConfigDoc);
            var oldHost = ConfigFileUpgrader.GetServiceHostNameAndPortFromServiceModelConfiguration(oldConfigDoc);
            // This must run before the replace step: it rewrites the new document's endpoint
            // addresses and metadata URLs to the old host, so the services and behaviors copied
            // next already point at the old server. For example, with "newsrv:8080" in the new
            // file and "oldsrv:8080" in the old one, the copied addresses contain "oldsrv:8080".
            ConfigFileUpgrader.UpdateConfigurationAttributes(newConfigDoc, managerServiceXPathsToUpdate, newHost, oldHost);

            ConfigFileUpgrader.ReplaceConfigurationElements(newConfigDoc, oldConfigDoc, managerServiceXPathsToReplace);
            ConfigFileUpgrader.MergeConfigurationElements(newConfigDoc, oldConfigDoc, managerServiceXPathsForMerge);

            // Each dictionary key is an attribute name and its value the XPath of the element that
            // holds it.
            ConfigFileUpgrader.RemoveConfigurationAttributes(oldConfigDoc, managerServiceAttributesToRemove);

            ConfigFileUpgrader.SaveConfiguration(oldConfigDoc, pathToMergedConfigFile);
        }

        /// <summary>
        /// SetLineInfo records line and column positions on each node as it is read.
        /// </summary>
        public static XDocument GetXDocFromConfigFile(string fileName)
        {
            //LoadOptions.PreserveWhitespace will stop whitespace being discared.

            XDocument doc = XDocument.Load(fileName, LoadOptions.PreserveWhitespace | LoadOptions.SetLineInfo);

            return doc;
        }
        public static void SaveConfiguration(XDocument doc, string fileName)
        {
            // NewLineHandling.None writes newline characters as they are, so the whitespace kept
            // at load time is not normalised on save.
            XmlWriterSettings settings = new XmlWriterSettings { NewLineHandling = NewLineHandling.None, Indent = true };
            using (XmlWriter writer = XmlWriter.Create(fileName, settings))
            {
                doc.Save(writer);
            }
        }

        /// <summary>
        /// Opens the given file through the System.Configuration API instead of XDocument, which
        /// gives access to section metadata such as whether a section is protected.
        /// </summary>
        public static System.Configuration.Configuration GetConfigurationFromConfigFile(string fileName)
        {
            var map = new ExeConfigurationFileMap {ExeConfigFilename = fileName};
            var configuration = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);

            return configuration;
        }

        /// <summary>
        /// Reads the host, plus the port when the URL states one, from the address of the last
        /// endpoint that has an address attribute; it throws InvalidOperationException when no
        /// endpoint has one.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA2204:Literals should be spelled correctly", MessageId = "serviceModel")]
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        public static string GetServiceHostNameAndPortFromServiceModelConfiguration(XDocument doc)
        {
            string hostNameXpath = @"configuration/system.serviceModel/services/service/endpoint";

            var attributes = doc.XPathSelectElements(hostNameXpath).Attributes("address").ToList();
            if (!attributes.Any())
            {
                throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "could not read path {0} from configuration", hostNameXpath));
            }

            string url = attributes.Last().Value;
            var uri = new Uri(url);
            var host = url.Substring(url.IndexOf(uri.Host, StringComparison.OrdinalIgnoreCase), uri.Host.Length);

            if (url.Contains(":" + uri.Port))
            {
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}:{1}", host, uri.Port);
            }

            return host;
        }

        /// <summary>
        /// When the encryptionKey section of the new file is not protected, the section from the
        /// old file replaces it and the new file is saved over itself.
        /// </summary>
        public static void UpdateModelManagerWebConfigFileEncryptionKeyIfMissing(string pathToOldConfigFile, string pathToNewConfigFile)
        {
            var newConfigDoc = ConfigFileUpgrader.GetXDocFromConfigFile(pathToNewConfigFile);
            var oldConfigDoc = ConfigFileUpgrader.GetXDocFromConfigFile(pathToOldConfigFile);

            var sectionGroupName = @"configuration";
            var sectionName = @"encryptionKey";

            // Only the new file is opened this way; the as cast means the section must be an
            // AppSettingsSection for the IsProtected check to be reached.
            var config = GetConfigurationFromConfigFile(pathToNewConfigFile);
            var appSettings = config.GetSection(sectionName) as AppSettingsSection;
            if (appSettings.SectionInformation.IsProtected == false)
            {
                // The argument order is the reverse of the upgrade methods: the old document is
                // the source here.
                ConfigFileUpgrader.ReplaceConfigurationElements(oldConfigDoc, newConfigDoc,
                    new[] { sectionGroupName + "/" + sectionName });
                ConfigFileUpgrader.SaveConfiguration(newConfigDoc, pathToNewConfigFile);
            }
        }

        /// <summary>
        /// Removes every element each XPath matches; an XPath that matches nothing is skipped
        /// without error.
        /// </summary>
        private static void RemoveConfigurationElements(XDocument configurationToUpdate, string[] xpathsToRemove)
        {
            foreach (string xpath in xpathsToRemove)
            {
                var allMatches = configurationToUpdate.XPathSelectElements(xpath);
                foreach (XElement elementToRemove in allMatches)
                {
                    // An element with no parent element, such as the document root, is left in
                    // place.
                    if (elementToRemove.Parent != null)
                    {
                        elementToRemove.Remove();
                    }
                }
            }
        }

        /// <summary>
        /// Only the first element matching each parent XPath is checked, and a missing parent or
        /// attribute is ignored.
        /// </summary>
        private static void RemoveConfigurationAttributes(XDocument configurationToUpdate, Dictionary<string, string> attributesToRemove)
        {
            foreach (var kvp in attributesToRemove)
            {
                var parentXPath = kvp.Value;
                var attributeToRemove = kvp.Key;

                var parentElement = configurationToUpdate.XPathSelectElements(parentXPath).FirstOrDefault();
                if (parentElement != null)
                {
                    var foundAttribute = parentElement.Attributes(attributeToRemove).FirstOrDefault();
                    if (foundAttribute != null)
                    {
                        foundAttribute.Remove();
                    }
                }
            }
        }


        /// <summary>
        /// For each XPath, the first element it matches in the source replaces the first match in
        /// the target, or is appended under the target's parent path when the target lacks it; the
        /// source element must exist.
        /// </summary>
        private static void ReplaceConfigurationElements(XDocument copyFromConfiguration, XDocument copyToConfiguration, string[] arrayOfXPaths)
        {
            foreach (string xpath in arrayOfXPaths)
            {
                XElement copyFromSelectedNode = copyFromConfiguration.XPathSelectElement(xpath);
                if (copyFromSelectedNode == null)
                {
                    throw new ArgumentException("element not found:" + xpath);
                }

                XElement copyToSelectedNode = copyToConfiguration.XPathSelectElement(xpath);
                if (copyToSelectedNode == null)
                {
                    // If null then add the element from the new file to that path
                    var pathUptoReplacedElement = xpath.Contains("/") ? xpath.Substring(0, xpath.LastIndexOf('/')) : xpath;
                    // The last step is trimmed to find the parent: "configuration/system.net"
                    // gives "configuration", and a path with no slash is looked up unchanged.
                    var copyToParentNode = copyToConfiguration.XPathSelectElement(pathUptoReplacedElement);

                    if (copyToParentNode == null)
                    {
                        throw new InvalidOperationException("path not found in source configuration " + xpath);
                    }

                    // The source element still has a parent, so LINQ to XML adds a copy and the
                    // source document keeps its node; ReplaceWith below does the same.
                    copyToParentNode.Add(copyFromSelectedNode);
                }
                else
                {
                    // Element Found. Just replace the element.
                    copyToSelectedNode.ReplaceWith(copyFromSelectedNode);
                }
            }
        }

        /// <summary>
        /// Appends to the target every source element that has no equal in the target, judged by
        /// element name and first attribute; both documents must match each XPath at least once or
        /// ArgumentException is thrown.
        /// </summary>
        private static void MergeConfigurationElements(XDocument copyFromConfiguration, XDocument copyToConfiguration, string[] arrayOfXPaths)
        {
            foreach (string xpath in arrayOfXPaths)
            {
                var copyFromSelectedNodes = ((System.Collections.IEnumerable)copyFromConfiguration.XPathEvaluate(xpath)).Cast<XElement>().ToList();
                if (!copyFromSelectedNodes.Any())
                {
                    throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "selection identified by {0} not found in source configuration", xpath));
                }

                var copyToSelectedNodes = ((System.Collections.IEnumerable)copyToConfiguration.XPathEvaluate(xpath)).Cast<XElement>().ToList();
                if (!copyToSelectedNodes.Any())
                {
                    throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "selection identified by {0} not found in target configuration", xpath));
                }

                // For example, source entries with key "A" and "B" against a target entry with key
                // "a" leave only "B", since values compare case-insensitively; Except also drops
                // repeats within the source.
                var seletedNodesNotPresentInCopyFrom = copyFromSelectedNodes.Except(copyToSelectedNodes, NameAndFirstAttributeComparer.Instance);

                // All new entries go under the parent of the first target match, even when the
                // XPath matches elements under several parents.
                copyToSelectedNodes.First().Parent.Add(seletedNodesNotPresentInCopyFrom);
            }
        }

        /// <summary>
        /// Replaces the placeholder text inside every attribute each XPath selects; the XPaths must
        /// select attributes, and at least one must match or ArgumentException is thrown.
        /// </summary>
        private static void UpdateConfigurationAttributes(XDocument copyToConfiguration, string[] xpathsToUpdate, string placeholderValue, string newValue)
        {
            foreach (string xpath in xpathsToUpdate)
            {
                var copyToSelectedNodes = ((System.Collections.IEnumerable)copyToConfiguration.XPathEvaluate(xpath)).Cast<XAttribute>().ToList();

                if (!copyToSelectedNodes.Any())
                {
                    throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "config attribute {0} not found", xpath));
                }
                foreach (var copyToSelectedNode in copyToSelectedNodes)
                {
                    if (!copyToSelectedNode.Value.Contains(newValue))
                    {
                        copyToSelectedNode.Value = copyToSelectedNode.Value.Replace(placeholderValue, newValue);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Treats two elements as equal when they share an element name, a first attribute name, and a
    /// first attribute value ignoring case, which matches entries like add key="..." across two
    /// files.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "This class is used in a narrow context and, ideally, would be defined inline.")]
    internal class NameAndFirstAttributeComparer : IEqualityComparer<XElement>
    {
        /// <summary>
        /// The comparer holds no state, so one shared instance serves every call.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes")]
        public static readonly IEqualityComparer<XElement> Instance = new NameAndFirstAttributeComparer();

        public bool Equals(XElement x, XElement y)
        {
            var nameMatch = x.Name == y.Name;
            // Both elements must carry at least one attribute, because FirstAttribute is
            // dereferenced without a check.
            var attributeMatch = x.FirstAttribute.Name == y.FirstAttribute.Name;
            var valueMatch = String.Compare(x.FirstAttribute.Value, y.FirstAttribute.Value, StringComparison.CurrentCultureIgnoreCase) == 0;

            return nameMatch && attributeMatch && valueMatch;
        }

        /// <summary>
        /// Hashing on the name alone stays consistent with Equals, since equal elements always
        /// share a name; elements with the same name then fall through to Equals.
        /// </summary>
        public int GetHashCode(XElement obj)
        {
            return obj.Name.GetHashCode();
        }
    }
}
