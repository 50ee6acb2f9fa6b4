#region Import Directives
using System;
using System.Collections.Generic;
using System.Configuration;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Text;
using System.Xml;
using WellaNor.Setup.Exceptions;
using Microsoft.Win32;

#endregion

namespace WellaNor.Setup.Helper
{
    /// <summary>
    /// self service configuration Properties
    /// </summary>
    public static class SelfServiceConfigurationProperties
    {
        #region Properties

        /// <summary>
        /// List contains valid property
        /// </summary>
        static List<SELFSERVICE_PROPERTY> propertyList = new List<SELFSERVICE_PROPERTY>();

        /// <summary>
        /// List contains valid configured features
        /// </summary>
        static List<string> featureList = new List<string>();

        /// <summary>
        /// Dictionary contains installed features and their paths
        /// </summary>
        static Dictionary<SELFSERVICE_FEATURE, string> installedFeatureDictionary = new Dictionary<SELFSERVICE_FEATURE, string>();

        /// <summary>
        /// The installation property dictionary
        /// </summary>
        static Dictionary<SELFSERVICE_PROPERTY, string> installationPropertyDictionary = new Dictionary<SELFSERVICE_PROPERTY, string>();

        #endregion

        #region Methods

        /// <summary>
        /// Adds the installed feature.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public static void AddInstalledFeature(SELFSERVICE_FEATURE key, string value)
        {
            // Last write wins: an existing key is replaced, so calling this again with a new path
            // never throws for a duplicate feature.
            if (installedFeatureDictionary.ContainsKey(key))
            {
                installedFeatureDictionary.Remove(key);
                installedFeatureDictionary.Add(key, value);
            }
            else
            {
                installedFeatureDictionary.Add(key, value);
            }
        }

        /// <summary>
        /// Gets the installed feature value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>The value.</returns>
        public static string GetInstalledFeatureValue(SELFSERVICE_FEATURE key)
        {
            if (installedFeatureDictionary == null)
            {
                throw new VcacConfigurationException(
                    ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationInstallFeatureDictionaryObjectIsNullText"));
            }

            var containsKey = false;
            try
            {
                containsKey = installedFeatureDictionary.ContainsKey(key);
            }
            catch (ArgumentNullException ex)
            {
                throw new VcacConfigurationException(ex.Message);
            }

            // An absent key throws a VcacConfigurationException whose message names the enum
            // member. Use ContainsFeatureKey first when absence is expected.
            if (!containsKey)
            {
                throw new VcacConfigurationException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        ConfigurationHelperResource.ResourceManager.GetString(
                            "ConfigurationToolApplicationNotExistInstallFeatureTemplate"),
                        Enum.GetName(typeof(SELFSERVICE_FEATURE), key)));
            }

            return installedFeatureDictionary[key];
        }

        /// <summary>
        /// Contains the feature key.
        /// </summary>
        /// <param name="feature">The feature.</param>
        /// <returns>True if the feature is installed, else false.</returns>
        public static bool ContainsFeatureKey(SELFSERVICE_FEATURE feature)
        {
            return installedFeatureDictionary.ContainsKey(feature);
        }

        /// <summary>
        /// Installed the feature count.
        /// </summary>
        /// <returns>The feature count.</returns>
        public static int InstalledFeatureCount()
        {
            return installedFeatureDictionary.Count;
        }

        /// <summary>
        /// Gets the installed feature string list.
        /// </summary>
        /// <returns>The installed feature list.</returns>
        public static List<string> GetInstalledFeatureStringList()
        {
            var installedFeatureList = new List<string>();

            // The order follows the dictionary's enumeration, which is not a guaranteed insertion
            // or enum order.
            foreach (var feature in installedFeatureDictionary)
            {
                installedFeatureList.Add(CommonUtilities.ConvertFeatureEnumToString(feature.Key));
            }

            return installedFeatureList;
        }

        /// <summary>
        /// Gets the configured feature string list.
        /// </summary>
        /// <returns>The configured feature list.</returns>
        public static List<string> GetConfiguredFeatureStringList()
        {
            var vcacInstallRootReg = ConfigurationManager.AppSettings["VcacInstallRootKey"];
            int configuredStatus;

            List<string> list = new List<string>();

            foreach (SELFSERVICE_FEATURE enumValue in ((IEnumerable<SELFSERVICE_FEATURE>)(Enum.GetValues(typeof(SELFSERVICE_FEATURE)))).ToList())
            {   
                // The registry path is the app setting joined with the enum member name. For
                // example, a setting of "Software\Root" and the member SelfService give
                // "Software\Root\SelfService", read from HKLM. A missing setting makes
                // Path.Combine throw ArgumentNullException. A feature counts as configured only
                // when ConfiguredStatus reads as a DWORD equal to exactly 1. A missing value, or
                // any other number, leaves it out.
                if (CommonUtilities.GetRegistryValue<int>(RegistryHive.LocalMachine, (Path.Combine(vcacInstallRootReg,Enum.GetName(typeof(SELFSERVICE_FEATURE),enumValue))),"ConfiguredStatus",RegistryValueKind.DWord,out configuredStatus))
                {
                    if (configuredStatus == 1 ) {
                        list.Add(CommonUtilities.ConvertFeatureEnumToString(enumValue));
                    }                    
                } 
           }

            return list;
        }
        
        /// <summary>
        /// Determines whether [is feature configured] [the specified feature].
        /// </summary>
        /// <param name="feature">The feature.</param>
        /// <returns>
        ///   <c>true</c> if [is feature configured] [the specified feature]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsFeatureConfigured(SELFSERVICE_FEATURE feature)
        {
            // Each call rereads the registry for every feature, so the result reflects the current
            // registry state rather than anything cached in this class.
            return GetConfiguredFeatureStringList().Contains(CommonUtilities.ConvertFeatureEnumToString(feature));
        }

        /// <summary>
        /// Get the installable feature list.
        /// </summary>
        /// <returns>The installed feature list.</returns>
        public static List<string> GetInstallFeatureStringList()
        {
            var stringList = new List<string>();
            // This lists every SELFSERVICE_FEATURE member name, whether or not it is installed or
            // configured.
            stringList = ((IEnumerable<SELFSERVICE_FEATURE>)(Enum.GetValues(typeof(SELFSERVICE_FEATURE)))).ToList().Select(f => f.ToString()).ToList();
            return stringList;
        }
        
        /// <summary>
        /// Gets the installed feature list.
        /// </summary>
        /// <returns>the list</returns>
        public static List<SELFSERVICE_FEATURE> GetInstalledFeatureList()
        {
            var featureList = new List<SELFSERVICE_FEATURE>();

            // The order follows the dictionary's enumeration, which is not guaranteed to match the
            // enum order. The local list shadows the static featureList field.
            foreach (var feature in installedFeatureDictionary)
            {
                featureList.Add(feature.Key);
            }

            return featureList;
        }

        /// <summary>
        /// Gets the installable property list.
        /// </summary>
        /// <returns>The installable property list.</returns>
        public static List<string> GetInstallPropertyStringList()
        {
            var stringList = new List<string>();
            // This lists every SELFSERVICE_PROPERTY member name, whether or not a value has been
            // stored for it.
            stringList = ((IEnumerable<SELFSERVICE_PROPERTY>)(Enum.GetValues(typeof(SELFSERVICE_PROPERTY)))).ToList().Select(e => e.ToString()).ToList();

            return stringList;
        }

        /// <summary>
        /// Adds the installation properties.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public static void AddInstallProperties(SELFSERVICE_PROPERTY key, string value)
        {
            // Same replace-on-duplicate rule as AddInstalledFeature. The value from the most
            // recent call is kept.
            if (installationPropertyDictionary.ContainsKey(key))
            {
                installationPropertyDictionary.Remove(key);
                installationPropertyDictionary.Add(key, value);
            }
            else
            {
                installationPropertyDictionary.Add(key, value);
            }
        }

        /// <summary>
        /// Contains the property key.
        /// </summary>
        /// <param name="property">The property.</param>
        /// <returns>case contains</returns>
        public static bool ContainsPropertyKey(SELFSERVICE_PROPERTY property)
        {
            return installationPropertyDictionary.ContainsKey(property);
        }

        /// <summary>
        /// Gets the install property value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>the value</returns>
        public static string GetInstallPropertyValue(SELFSERVICE_PROPERTY key)
        {
            if (installationPropertyDictionary == null)
            {
                throw new VcacConfigurationException(
                    ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationInstallPropertyDictionaryObjectIsNullText"));
            }

            var containsKey = false;
            try
            {
                containsKey = installationPropertyDictionary.ContainsKey(key);
            }
            catch (ArgumentNullException ex)
            {
                throw new VcacConfigurationException(ex.Message);
            }

            // An absent key throws a VcacConfigurationException naming the property. Use
            // ContainsPropertyKey first when absence is expected.
            if (!containsKey)
            {
                throw new VcacConfigurationException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        ConfigurationHelperResource.ResourceManager.GetString(
                            "ConfigurationToolApplicationNotExistInstallPropertyTemplate"),
                        Enum.GetName(typeof(SELFSERVICE_PROPERTY), key)));
            }

            return installationPropertyDictionary[key];
        }

        /// <summary>
        /// The loads the configuration properties.
        /// </summary>
        public static void LoadConfigurationProperties()
        {
            // The list is replaced by the full set of enum members, so it is the list
            // IsValidProperty consults afterwards. Calling this again gives the same contents.
            propertyList.Clear();
            //Load All Properties Name
            propertyList = ((IEnumerable<SELFSERVICE_PROPERTY>)(Enum.GetValues(typeof(SELFSERVICE_PROPERTY)))).ToList();
        }

        /// <summary>
        /// The loads the configuration features.
        /// </summary>
        public static void LoadConfigurationFeatures()
        {
            featureList.Clear();

            //Read Supported Features
            try
            {
                // If this throws, featureList is left empty after the Clear above, and every later
                // feature name then fails IsValidFeature.
                featureList = ((IEnumerable<SELFSERVICE_FEATURE>)(Enum.GetValues(typeof(SELFSERVICE_FEATURE)))).ToList().Select(f => f.ToString()).ToList();
            }
            catch (ArgumentException ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Initializes the configuration properties.
        /// </summary>
        /// <param name="configFullPathFileName">Full name of the configuration file.</param>
        /// <param name="configMessage">The configuration message.</param>
        /// <param name="feature">The feature.</param>
        /// <returns>True if the default values are assigned successfully to the configuration properties, else false.</returns>
        public static bool InitializeConfigProperties(string configFullPathFileName, SELFSERVICE_FEATURE feature, out string  configMessage)
        {

            var featureMainRootList= new List<string>();
            configMessage = string.Empty;

            //Building Entry Main XML configuration root node based on Feature-Type
            switch (feature)
            {
                case SELFSERVICE_FEATURE.SelfService:
                    featureMainRootList.Add("vCACProperties/website");
                    break;
                default:
                    return false;
            }

            try
            {
               
                XmlDocument xmlDocument = LoadConfigDocument(configFullPathFileName);
                var stringBuilder = new StringBuilder();

                foreach (string featueRoot in featureMainRootList)
                {
                    // The path is evaluated from the document node, so it needs a root element
                    // vCACProperties with a website child. Only the first matching website node is
                    // read.
                    var rootNode = xmlDocument.SelectSingleNode(featueRoot);

                    if (rootNode == null)
                    {
                        throw new VcacConfigurationException(
                            string.Format(
                            CultureInfo.CurrentCulture,
                            ConfigurationHelperResource.ResourceManager.GetString(
                                "ConfigurationToolApplicationNotFoundConfigurationPropertyFileRootNodeTemplate"),
                            featueRoot));
                    }


                    // Only comment nodes are skipped. Any other non-element child, such as a text
                    // node named "#text", reaches Enum.Parse and fails the whole call. Properties
                    // stored by AddInstallProperties before that failure stay in the dictionary,
                    // so a failed run can leave it partly filled.
                    foreach (XmlNode configPropertyNode in rootNode.ChildNodes)
                    {
                        //skip comment node
                        if (configPropertyNode.NodeType != XmlNodeType.Comment)
                        {
                            // Enum.Parse is case-sensitive here, so an element name must match a
                            // SELFSERVICE_PROPERTY member exactly. An unknown name throws
                            // ArgumentException, which the catch below turns into a false result
                            // carrying the exception text. A numeric name such as "7" also parses,
                            // but it yields an undefined value that IsValidProperty then rejects.
                            var property = (SELFSERVICE_PROPERTY)(Enum.Parse(typeof(SELFSERVICE_PROPERTY), configPropertyNode.Name));

                            //Stop and send out the message that the config is invalid

                            if (!IsValidProperty(property))
                            {
                                configMessage = string.Format(
                                        CultureInfo.CurrentCulture,
                                        ConfigurationHelperResource.ResourceManager.GetString(
                                            "ConfigurationToolApplicationInvalidInstallPropertyTemplate"),
                                        configPropertyNode.Name);
                                return false;
                            }

                            // On success, configMessage ends up holding one formatted line per
                            // property that was read, in document order.
                            stringBuilder.Append( string.Format(
                                    CultureInfo.CurrentCulture,
                                    ConfigurationHelperResource.ResourceManager.GetString(
                                        "ConfigurationToolApplicationInitializeConfigurationPropertyInConsoleModeTemplate"),
                                        CommonUtilities.ConvertFeatureEnumToString(feature), configPropertyNode.Name)).AppendLine();

                                // A property that appears twice in the file keeps its last
                                // InnerText, because AddInstallProperties replaces existing
                                // entries.
                                AddInstallProperties(property, configPropertyNode.InnerText);

                        }
                    }

                }
                // The message is assigned only after every node has been processed. The earlier
                // return sets configMessage to the invalid-property text instead.
                configMessage = stringBuilder.ToString();
            }

            catch (VcacConfigurationException ex)
            {
                configMessage = ex.Message;
                return false;
            }
            catch (System.Xml.XPath.XPathException ex)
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
        /// Gets the feature list.
        /// </summary>
        /// <param name="stringFeatureList">The string input feature list.</param>
        /// <param name="delimiter">The delimiter used to delimit string input feature list.</param>
        /// <returns>A list of the delimitted features.</returns>
        public static List<string> GetFeatureList(string stringFeatureList, char delimiter)
        {
            var featurelList = new List<string>();
            
            //contains internal member features and the user-facing features
            var memberFeatureList = stringFeatureList.Split(delimiter).ToList().Select(sf => sf).ToList();

            featurelList = memberFeatureList;
            foreach (string feature in featurelList)
            {
                // IsValidFeature checks featureList, which stays empty until
                // LoadConfigurationFeatures runs. Before that call, every name throws here. The
                // match is an exact, case-sensitive comparison against the enum member names.
                if (!IsValidFeature(feature))
                {   
                    
                    throw new InvalidOperationException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        ConfigurationHelperResource.ResourceManager.GetString(
                            "ConfigurationToolApplicationInvalidFeatureTemplate"),
                        feature));
                }

                // if invalid member feature specified as input 
                if (CommonUtilities.ConvertStringToFeatureEnum(feature) == FEATURE.Invalid     
                    || CommonUtilities.ConvertStringToFeatureEnum(feature) == FEATURE.ModelManagerData)
                {

                    throw new InvalidOperationException(
                       string.Format(
                           CultureInfo.CurrentCulture,
                           ConfigurationHelperResource.ResourceManager.GetString(
                               "ConfigurationToolApplicationNotSupportedRemoveFeatureTemplate"),
                           feature));
                }

            }

            return featurelList;
        }

        /// <summary>
        /// Gets the feature list.
        /// </summary>
        /// <param name="stringFeatureList">The string input feature list.</param>
        /// <param name="delimiter">The delimiter used to delimit string input feature list.</param>
        /// <returns>A list of the delimitted features.</returns>
        public static List<string> GetSelfServiceFeatureList(string stringFeatureList, char delimiter)
        {
            var featurelList = new List<string>();
            // Same splitting rules as GetFeatureList: empty entries and duplicates are kept, and
            // validation throws on the first unknown name. Unlike GetFeatureList, there is no
            // FEATURE mapping check.
            var memberFeatureList = stringFeatureList.Split(delimiter).ToList().Select(sf => sf).ToList();
            featurelList = memberFeatureList;
            foreach (string feature in featurelList)
            {
                if (!IsValidFeature(feature))
                {

                    throw new InvalidOperationException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        ConfigurationHelperResource.ResourceManager.GetString(
                            "ConfigurationToolApplicationInvalidFeatureTemplate"),
                        feature));
                }
            }

            return featurelList;
        }

        /// <summary>
        /// Gets the feature list.
        /// </summary>
        /// <param name="stringFeatureList">The string input feature list.</param>
        /// <param name="delimiter">The delimiter used to delimit string input feature list.</param>
        /// <returns>A list of the delimitted features.</returns>
        public static List<string> GetAllFeatureListFromString(string stringFeatureList, char delimiter)
        {
            var featurelList = new List<string>();

            //contains internal member features and the user-facing features
            var memberFeatureList = stringFeatureList.Split(delimiter).ToList().Select(sf => sf).ToList();

            featurelList = memberFeatureList;
            foreach (string feature in featurelList)
            {
                if (!IsValidFeature(feature))
                {

                    throw new InvalidOperationException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        ConfigurationHelperResource.ResourceManager.GetString(
                            "ConfigurationToolApplicationInvalidFeatureTemplate"),
                        feature));
                }
            }

            return featurelList;
        }

        /// <summary>
        /// Validates the configuration property values.
        /// </summary>
        /// <param name="feature">The feature.</param>
        /// <param name="configMessage">The configuration message.</param>
        /// <returns>True if the user configured install configuration values are valid, else false.</returns>
        public static bool ValidatedConfigPropertyValues(SELFSERVICE_FEATURE feature, out string configMessage)
        {
            configMessage = string.Empty;
            return true;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Loads the configuration document.
        /// </summary>
        /// <param name="configFullPathFileName">Full name of the configuration file.</param>
        /// <returns>The loaded XML Document.</returns>
        private static XmlDocument LoadConfigDocument(string configFullPathFileName)
        {
            XmlDocument xDocument = null;
            try
            {
                xDocument = new XmlDocument();
                // With a null resolver, external DTDs and entities are not fetched while the file
                // loads.
                xDocument.XmlResolver = null;
                xDocument.Load(configFullPathFileName);
                return xDocument;
            }
            catch (XmlException ex)
            {
                // Every load failure is rethrown as VcacConfigurationException with the same
                // template, filled with the exception text and the path.
                // InitializeConfigProperties then reports it as a false result instead of a crash.
                throw new VcacConfigurationException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        ConfigurationHelperResource.ResourceManager.GetString(
                            "ConfigurationToolApplicationConfigurationFileNotFoundTemplate"),
                        ex.Message,
                        configFullPathFileName));
            }
            catch (ArgumentException ex)
            {
                throw new VcacConfigurationException(string.Format(
                        CultureInfo.CurrentCulture,
                        ConfigurationHelperResource.ResourceManager.GetString(
                            "ConfigurationToolApplicationConfigurationFileNotFoundTemplate"),
                        ex.Message,
                        configFullPathFileName));
            }
            catch (IOException ex)
            {
                throw new VcacConfigurationException(string.Format(
                        CultureInfo.CurrentCulture,
                        ConfigurationHelperResource.ResourceManager.GetString(
                            "ConfigurationToolApplicationConfigurationFileNotFoundTemplate"),
                        ex.Message,
                        configFullPathFileName));
            }
            catch (UnauthorizedAccessException ex)
            {
                throw new VcacConfigurationException(string.Format(
                        CultureInfo.CurrentCulture,
                        ConfigurationHelperResource.ResourceManager.GetString(
                            "ConfigurationToolApplicationConfigurationFileNotFoundTemplate"),
                        ex.Message,
                        configFullPathFileName));
            }
            catch (System.Security.SecurityException ex)
            {
                throw new VcacConfigurationException(string.Format(
                        CultureInfo.CurrentCulture,
                        ConfigurationHelperResource.ResourceManager.GetString(
                            "ConfigurationToolApplicationConfigurationFileNotFoundTemplate"),
                        ex.Message,
                        configFullPathFileName));
            }
        }

        /// <summary>
        /// Determines whether [is valid property] [the specified property].
        /// </summary>
        /// <param name="prop">The property.</param>
        /// <returns>True if the property is valid else false.</returns>
        private static bool IsValidProperty(SELFSERVICE_PROPERTY prop)
        {
            return propertyList.Contains(prop);
        }

        /// <summary>
        /// Determines whether [is valid feature] [the specified feature].
        /// </summary>
        /// <param name="feature">The feature.</param>
        /// <returns>True if the feature property is valid else false.</returns>
        private static bool IsValidFeature(string feature)
        {
            return featureList.Contains(feature);
        }
        #endregion

    }
}
