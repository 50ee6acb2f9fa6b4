/*
 * Keeps WAPI setup state in process-wide collections: a map from feature to string, a map of
 * install properties read from an XML file, and lists of allowed property and feature names.
 * LoadConfigurationProperties and LoadConfigurationFeatures must run first, because
 * IsValidProperty and IsValidFeature check those lists and reject everything while they are empty.
 * InitializeConfigProperties parses each child element name under fixed paths into WAPI_PROPERTY
 * and stores its text. The getters throw VcacConfigurationException for keys never stored. Whether
 * a feature is configured is read from the registry instead.
 */
namespace WellaNor.Setup.Helper
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using System.Xml.XPath;
    using Microsoft.Win32;

    public class WapiConfigurationProperties
    {
        /// <summary>
        /// Allowed properties for IsValidProperty; it is empty until LoadConfigurationProperties
        /// runs, so every XML property is rejected before then.
        /// </summary>
        private static List<WAPI_PROPERTY> propertyList = new List<WAPI_PROPERTY>();

        /// <summary>
        /// Allowed feature names for IsValidFeature; it is empty until LoadConfigurationFeatures
        /// runs, so each feature-string parser throws before then.
        /// </summary>
        private static List<string> featureList = new List<string>();

        /// <summary>
        /// Process-wide map from feature to a caller-supplied string, filled only through
        /// AddInstalledFeature.
        /// </summary>
        private static Dictionary<WAPI_FEATURE, string> installedFeatureDictionary = new Dictionary<WAPI_FEATURE, string>();

        /// <summary>
        /// Process-wide map filled by InitializeConfigProperties and AddInstallProperties; nothing
        /// here clears it, so values from earlier loads persist.
        /// </summary>
        private static Dictionary<WAPI_PROPERTY, string> installationPropertyDictionary = new Dictionary<WAPI_PROPERTY, string>();

        /// <summary>
        /// Private, so the class is used only through its static members.
        /// </summary>
        private WapiConfigurationProperties()
        {
        }

        /// <summary>
        /// Replaces any existing value, so the last call for a key wins; removing before adding
        /// avoids the ArgumentException that Add throws on a duplicate key.
        /// </summary>
        public static void AddInstalledFeature(WAPI_FEATURE key, string value)
        {
            if (WapiConfigurationProperties.installedFeatureDictionary.ContainsKey(key))
            {
                WapiConfigurationProperties.installedFeatureDictionary.Remove(key);
                WapiConfigurationProperties.installedFeatureDictionary.Add(key, value);
            }
            else
            {
                WapiConfigurationProperties.installedFeatureDictionary.Add(key, value);
            }
        }

        /// <summary>
        /// Throws VcacConfigurationException instead of returning null for an absent key; the
        /// message names the feature through Enum.GetName, e.g. "WAPI".
        /// </summary>
        public static string GetInstalledFeatureValue(WAPI_FEATURE key)
        {
            if (installedFeatureDictionary == null)
            {
                throw new Exceptions.VcacConfigurationException(ConfigurationHelperResource.ConfigurationToolApplicationInstallFeatureDictionaryObjectIsNullText);
            }

            bool hasKey = false;

            try
            {
                hasKey = installedFeatureDictionary.ContainsKey(key);
            }
            catch (ArgumentNullException ex)
            {
                throw new Exceptions.VcacConfigurationException(ex.Message);
            }

            if (!hasKey)
            {
                throw new Exceptions.VcacConfigurationException(string.Format(CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationNotExistInstallFeatureTemplate, Enum.GetName(typeof(WAPI_FEATURE), key)));
            }

            return installedFeatureDictionary[key];
        }

        public static bool ContainsFeatureKey(WAPI_FEATURE feature)
        {
            return installedFeatureDictionary.ContainsKey(feature);
        }

        public static int InstalledFeatureCount()
        {
            return installedFeatureDictionary.Count;
        }

        /// <summary>
        /// The order follows the dictionary's enumeration;
        /// CommonUtilities.ConvertFeatureEnumToString turns each key into text.
        /// </summary>
        public static List<string> GetInstalledFeatureStringList()
        {
            List<string> featureList = new List<string>();

            foreach (var item in installedFeatureDictionary)
            {
                featureList.Add(CommonUtilities.ConvertFeatureEnumToString(item.Key));
            }

            return featureList;
        }

        /// <summary>
        /// Reads the configured state from the registry, not from the in-memory map. For each
        /// WAPI_FEATURE it opens HKLM under the app-settings root plus the member name, e.g.
        /// root\WAPI, and reads the DWORD ConfiguredStatus. Only a value of 1 counts, and the
        /// feature is left out whenever GetRegistryValue returns false. A missing
        /// VcacInstallRootKey setting gives a null root, which makes Path.Combine throw
        /// ArgumentNullException.
        /// </summary>
        public static List<string> GetConfiguredFeatureStringList()
        {

            string root = System.Configuration.ConfigurationManager.AppSettings["VcacInstallRootKey"];
            int status;

            List<string> configureFeatures = new List<string>();
            foreach (WAPI_FEATURE item in Enum.GetValues(typeof(WAPI_FEATURE)).Cast<WAPI_FEATURE>().ToList())
            {

                if (CommonUtilities.GetRegistryValue<int>(RegistryHive.LocalMachine, Path.Combine(root, Enum.GetName(typeof(WAPI_FEATURE), item)), "ConfiguredStatus", RegistryValueKind.DWord, out status))
                {
                    if (status == 1)
                    {
                        configureFeatures.Add(CommonUtilities.ConvertFeatureEnumToString(item));
                    }
                }
            }

            return configureFeatures;
        }

        /// <summary>
        /// Queries the registry on every call and compares converted feature strings, so the result
        /// reflects the current registry rather than installedFeatureDictionary.
        /// </summary>
        public static bool IsFeatureConfigured(WAPI_FEATURE feature)
        {
            return GetConfiguredFeatureStringList().Contains(CommonUtilities.ConvertFeatureEnumToString(feature));
        }

        /// <summary>
        /// Lists every WAPI_FEATURE name taken from the enum itself, independent of featureList or
        /// of what is installed.
        /// </summary>
        public static List<string> GetInstallFeatureStringList()
        {
            List<string> featureList = new List<string>();
            featureList = Enum.GetValues(typeof(WAPI_FEATURE)).Cast<WAPI_FEATURE>().Select(f => f.ToString()).ToList();
            return featureList;
        }

        public static List<WAPI_FEATURE> GetInstalledFeatureList()
        {
            List<WAPI_FEATURE> list = new List<WAPI_FEATURE>();
            foreach (var item in installedFeatureDictionary)
            {
                list.Add(item.Key);
            }

            return list;
        }

        /// <summary>
        /// Lists every WAPI_PROPERTY name from the enum, whether or not a value has been loaded for
        /// it.
        /// </summary>
        public static List<string> GetInstallPropertyStringList()
        {
            List<string> propertyList = new List<string>();
            propertyList = Enum.GetValues(typeof(WAPI_PROPERTY)).Cast<WAPI_PROPERTY>().Select(e => e.ToString()).ToList();
            return propertyList;
        }

        /// <summary>
        /// Last write wins. InitializeConfigProperties reads common before database, so a property
        /// present under both ends up with the database value.
        /// </summary>
        public static void AddInstallProperties(WAPI_PROPERTY key, string value)
        {
            if (WapiConfigurationProperties.installationPropertyDictionary.ContainsKey(key))
            {
                WapiConfigurationProperties.installationPropertyDictionary.Remove(key);
                WapiConfigurationProperties.installationPropertyDictionary.Add(key, value);
            }
            else
            {
                WapiConfigurationProperties.installationPropertyDictionary.Add(key, value);
            }
        }

        public static bool ContainsPropertyKey(WAPI_PROPERTY property)
        {
            return WapiConfigurationProperties.installationPropertyDictionary.ContainsKey(property);
        }

        /// <summary>
        /// Throws VcacConfigurationException naming the property when no value has been loaded;
        /// ContainsPropertyKey is the non-throwing check.
        /// </summary>
        public static string GetInstallPropertyValue(WAPI_PROPERTY key)
        {
            if (WapiConfigurationProperties.installationPropertyDictionary == null)
            {
                throw new Exceptions.VcacConfigurationException(ConfigurationHelperResource.ConfigurationToolApplicationInstallPropertyDictionaryObjectIsNullText);
            }

            bool hasKey = false;

            try
            {
                hasKey = WapiConfigurationProperties.installationPropertyDictionary.ContainsKey(key);
            }
            catch (ArgumentNullException ex)
            {
                throw new Exceptions.VcacConfigurationException(ex.Message);
            }

            if (!hasKey)
            {
                throw new Exceptions.VcacConfigurationException(string.Format(CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationNotExistInstallPropertyTemplate, Enum.GetName(typeof(WAPI_PROPERTY), key)));
            }

            return WapiConfigurationProperties.installationPropertyDictionary[key];
        }

        /// <summary>
        /// Must run before InitializeConfigProperties, whose IsValidProperty check reads the list
        /// built here.
        /// </summary>
        public static void LoadConfigurationProperties()
        {
            WapiConfigurationProperties.propertyList.Clear();

            // Fill propertyList with the values of the property enumeration.
            WapiConfigurationProperties.propertyList = Enum.GetValues(typeof(WAPI_PROPERTY)).Cast<WAPI_PROPERTY>().ToList();
        }

        /// <summary>
        /// Must run before the feature-string parsers. If building the list fails, the error is
        /// only written to the console and featureList stays empty, so every later feature string
        /// is rejected.
        /// </summary>
        public static void LoadConfigurationFeatures()
        {
            WapiConfigurationProperties.featureList.Clear();

            try
            {
                // Fill featureList with the names of the feature enumeration.
                WapiConfigurationProperties.featureList = Enum.GetValues(typeof(WAPI_FEATURE)).Cast<WAPI_FEATURE>().Select(f => f.ToString()).ToList();
            }
            catch (ArgumentException ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Returns true with one line per loaded property in configMessage, or false with an error
        /// text. Values stored before a failure stay in the property map.
        /// </summary>
        public static bool InitializeConfigProperties(string configFullPathFileName, WAPI_FEATURE feature, out string configMessage)
        {
            List<string> rootNodes = new List<string>();
            configMessage = string.Empty;
            // Only WAPI has root nodes; any other value returns false and leaves configMessage
            // empty.
            switch (feature)
            {
                case WAPI_FEATURE.WAPI:
                    rootNodes.Add("vCACProperties/common");
                    rootNodes.Add("vCACProperties/database");
                    break;
                default:
                    return false;

            }

            try
            {
                // Load the configuration properties from file.
                XmlDocument xmlDocument = LoadConfigDocument(configFullPathFileName);

                StringBuilder builder = new StringBuilder();
                foreach (string rootNode in rootNodes)
                {
                    // The XPath is evaluated against the document node, so the root element must
                    // be vCACProperties.
                    XmlNode rootXmlNode = xmlDocument.SelectSingleNode(rootNode);

                    if (rootXmlNode == null)
                    {
                        throw new Exceptions.VcacConfigurationException(string.Format(CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationNotFoundConfigurationPropertyFileRootNodeTemplate, rootNode));
                    }

                    // Only comment nodes are skipped. Any other child, such as text placed
                    // directly under the root, has a name like #text that Enum.Parse rejects.
                    foreach (XmlNode detailNode in rootXmlNode.ChildNodes)
                    {
                        if (detailNode.NodeType != XmlNodeType.Comment)
                        {
                            // The match is case-sensitive; an unknown element name throws
                            // ArgumentException, which is caught below and returned as the
                            // message.
                            WAPI_PROPERTY prop = (WAPI_PROPERTY)Enum.Parse(typeof(WAPI_PROPERTY), detailNode.Name);
                            // Returns false here when LoadConfigurationProperties has not filled
                            // propertyList.
                            if (!IsValidProperty(prop))
                            {
                                configMessage = string.Format(CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationInvalidInstallPropertyTemplate, detailNode.Name);
                                return false;
                            }

                            builder.Append(string.Format(CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationInitializeConfigurationPropertyInConsoleModeTemplate, CommonUtilities.ConvertFeatureEnumToString(feature), detailNode.Name)).AppendLine();
                            AddInstallProperties(prop, detailNode.InnerText);
                        }
                    }
                }

                configMessage = builder.ToString();
            }
            catch (Exceptions.VcacConfigurationException ex)
            {
                configMessage = ex.Message;
                return false;
            }
            catch (XPathException ex)
            {
                configMessage = ex.Message;
                return false;
            }
            catch (ArgumentException ex)
            {
                configMessage = ex.Message;
                return false;
            }
            catch (OverflowException ex)
            {
                configMessage = ex.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Splits without trimming or dropping empty entries. With ',' as the delimiter, "WAPI,
        /// WAPI" yields " WAPI" and throws, and an empty string yields one empty entry that also
        /// throws. Duplicates pass through unchanged.
        /// </summary>
        public static List<string> GetFeatureList(string stringFeatureList, char delimiter)
        {
            List<string> featureList = new List<string>();
            string[] features = stringFeatureList.Split(delimiter);
            featureList = features.Select(sf => sf).ToList();
            foreach (var item in featureList)
            {
                if (!IsValidFeature(item))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationInvalidFeatureTemplate, item));
                }
            }

            return featureList;
        }

        /// <summary>
        /// Uses the same split and validation as GetFeatureList.
        /// </summary>
        public static List<string> GetWapiFeatureList(string stringFeatureList, char delimiter)
        {
            List<string> featureList = new List<string>();
            string[] features = stringFeatureList.Split(delimiter);
            featureList = features.Select(sf => sf).ToList();
            foreach (var item in featureList)
            {
                if (!IsValidFeature(item))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationInvalidFeatureTemplate, item));
                }
            }

            return featureList;
        }

        /// <summary>
        /// Behaves the same as GetFeatureList and GetWapiFeatureList.
        /// </summary>
        public static List<string> GetAllFeatureListFromString(string stringFeatureList, char delimiter)
        {
            List<string> featureList = new List<string>();
            string[] features = stringFeatureList.Split(delimiter);
            featureList = features.Select(sf => sf).ToList();
            foreach (var item in featureList)
            {
                if (!IsValidFeature(item))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationInvalidFeatureTemplate, item));
                }
            }

            return featureList;
        }

        /// <summary>
        /// Setting XmlResolver to null stops the load from fetching external DTDs or entities that
        /// the file references. Every listed load failure, including a missing file (an
        /// IOException), is rewrapped as VcacConfigurationException with the original message and
        /// the path, and InitializeConfigProperties catches it.
        /// </summary>
        private static XmlDocument LoadConfigDocument(string configFullPathFileName)
        {
            XmlDocument doc = null;

            try
            {
                doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(configFullPathFileName);
                return doc;
            }
            catch (XmlException ex)
            {
                throw new Exceptions.VcacConfigurationException(string.Format(CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationConfigurationFileNotFoundTemplate, ex.Message, configFullPathFileName));
            }
            catch (ArgumentException ex)
            {
                throw new Exceptions.VcacConfigurationException(string.Format(CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationConfigurationFileNotFoundTemplate, ex.Message, configFullPathFileName));
            }
            catch (IOException ex)
            {
                throw new Exceptions.VcacConfigurationException(string.Format(CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationConfigurationFileNotFoundTemplate, ex.Message, configFullPathFileName));
            }
            catch (UnauthorizedAccessException ex)
            {
                throw new Exceptions.VcacConfigurationException(string.Format(CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationConfigurationFileNotFoundTemplate, ex.Message, configFullPathFileName));
            }
            catch (System.Security.SecurityException ex)
            {
                throw new Exceptions.VcacConfigurationException(string.Format(CultureInfo.CurrentCulture, ConfigurationHelperResource.ConfigurationToolApplicationConfigurationFileNotFoundTemplate, ex.Message, configFullPathFileName));
            }
        }

        private static bool IsValidProperty(WAPI_PROPERTY prop)
        {
            return WapiConfigurationProperties.propertyList.Contains(prop);
        }

        private static bool IsValidFeature(string feature)
        {
            return WapiConfigurationProperties.featureList.Contains(feature);
        }
    }
}
