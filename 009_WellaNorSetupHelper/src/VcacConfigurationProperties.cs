/*
 * Holds process-wide setup state in static collections: a map from each selected FEATURE to its
 * install value, a map from each PROPERTY to its configured string value, and lists of the valid
 * property and feature names. A caller first fills the name lists with LoadConfigurationProperties
 * and LoadConfigurationFeatures, records selected features with AddInstalledFeature, and then
 * calls InitializeConfigProperties per feature to copy XML section values into the property map.
 * ValidatedConfigPropertyValues and InitializeAzmanConnectionStringProperty then read that map,
 * and the second also writes a derived connection string back into it. Whether a feature is
 * configured is read from DWORD values under a registry root named in the application settings.
 * Delimited feature strings are split and checked against the loaded feature names.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.XPath;
using System.Xml;
using System.Text.RegularExpressions;
using WellaNor.Setup.Exceptions;
using System.Text;
using System.IO;
using System.Configuration;
using Microsoft.Win32;
using System.Security.Cryptography.X509Certificates;

namespace WellaNor.Setup.Helper
{
    /// <summary>
    /// All members are static and share the four collections below, so values set by one caller are
    /// seen by every later caller in the process; no locking is done here.
    /// </summary>
    public static class VcacConfigurationProperties
    {
        /// <summary>
        /// Valid PROPERTY values used by IsValidProperty; empty until LoadConfigurationProperties
        /// runs, and while empty every XML property is rejected.
        /// </summary>
        private static List<PROPERTY> propertyList = new List<PROPERTY>();
        /// <summary>
        /// Feature names as produced by the enum's ToString, used by IsValidFeature to accept
        /// strings passed to GetFeatureList and GetAllFeatureListFromString.
        /// </summary>
        private static List<string> featureList = new List<string>();
        /// <summary>
        /// Features chosen for this run, each mapped to a string; for ManagerService that string is
        /// the base path that InitializeAzmanConnectionStringProperty combines with a store
        /// subdirectory.
        /// </summary>
        private static Dictionary<FEATURE, string> installedFeatureDictionary = new Dictionary<FEATURE, string>();
        /// <summary>
        /// Property values read from the XML sections or added directly; a key missing here makes
        /// GetInstallPropertyValue throw, and the validation methods do not catch that.
        /// </summary>
        private static Dictionary<PROPERTY, string> installationPropertyDictionary = new Dictionary<PROPERTY, string>();
        /// <summary>
        /// Add installed Feature to dictionary
        /// This function will call before the installer called
        /// </summary>
        /// <param name="key">FEATURE</param>
        /// <param name="value">String - Installed feature Value</param>
        public static void AddInstalledFeature(FEATURE key, string value)
        {
            // Replacing an existing entry keeps one value per key, so the last call for a feature
            // wins: adding "A" and then "B" for the same feature leaves "B".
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
        /// Returns the stored value for a selected feature and throws VcacConfigurationException
        /// naming the enum member when the feature was never added.
        /// </summary>
        public static string GetInstalledFeatureValue(FEATURE key)
        {
            if (installedFeatureDictionary == null)
                throw new VcacConfigurationException(
                    ConfigurationHelperResource.ResourceManager.GetString(
                        "ConfigurationToolApplicationInstallFeatureDictionaryObjectIsNullText"));

            bool isFeature = false;
            try
            {
                isFeature = installedFeatureDictionary.ContainsKey(key);
            }
            catch (ArgumentNullException exc)
            {
                throw new VcacConfigurationException(exc.Message);
            }

            // A missing key is reported with the member name from Enum.GetName, so the indexer
            // below is reached only for a present key and never throws KeyNotFoundException.
            if (!isFeature)
                throw new VcacConfigurationException(
                    string.Format(CultureInfo.CurrentCulture,
                        ConfigurationHelperResource.ResourceManager.GetString(
                            "ConfigurationToolApplicationNotExistInstallFeatureTemplate"),
                        Enum.GetName(typeof (FEATURE), key)));

            return installedFeatureDictionary[key];
        }

        public static bool ContainsFeatureKey(FEATURE feature)
        {
            return installedFeatureDictionary.ContainsKey(feature);
        }

        /// <summary>
        /// Returns true only when the feature was present and has been removed.
        /// </summary>
        public static bool RemoveFeatureKey(FEATURE feature)
        {
            if (ContainsFeatureKey(feature))
                return installedFeatureDictionary.Remove(feature);
            return false;
        }

        public static int InstalledFeatureCount()
        {
            return installedFeatureDictionary.Count;
        }

        /// <summary>
        /// Lists the selected features in dictionary order, each converted by
        /// CommonUtilities.ConvertFeatureEnumToString, the same form GetConfiguredFeatureStringList
        /// produces.
        /// </summary>
        public static List<string> GetInstalledFeatureStringList()
        {
            var returnList = new List<string>();

            foreach (var installedInstance in installedFeatureDictionary)
            {
                returnList.Add(CommonUtilities.ConvertFeatureEnumToString(installedInstance.Key));
            }
            return returnList;
        }

        /// <summary>
        /// Reads the registry for every FEATURE member on each call and returns the converted names
        /// of those whose ConfiguredStatus DWORD reads successfully and equals 1.
        /// </summary>
        public static List<string> GetConfiguredFeatureStringList()
        {
            // The root key path under HKEY_LOCAL_MACHINE comes from the VcacInstallRootKey
            // application setting; each feature's subkey is this root joined with the enum member
            // name, e.g. root\ManagerService.
            string vcacInstallRootKey = ConfigurationManager.AppSettings["VcacInstallRootKey"];

            List<string> vcacConfiguredFeatureList = new List<string>();
            foreach(var feature in  Enum.GetValues(typeof (FEATURE)).Cast<FEATURE>().ToList())
            {
                int vcacInstalledFeatureRegistryValue;
                // A failed read and any value other than 1, such as 0 or 2, both leave the feature
                // out of the list.
                if (
                    CommonUtilities.GetRegistryValue(
                        RegistryHive.LocalMachine, 
                        Path.Combine(vcacInstallRootKey, Enum.GetName(typeof (FEATURE), feature)),
                        "ConfiguredStatus", RegistryValueKind.DWord, out vcacInstalledFeatureRegistryValue)
                    &&
                    vcacInstalledFeatureRegistryValue == 1
                    )
                {
                    vcacConfiguredFeatureList.Add(CommonUtilities.ConvertFeatureEnumToString(feature));
                }
            }

            return vcacConfiguredFeatureList;
        }
        
        /// <summary>
        /// Reads the registry through GetConfiguredFeatureStringList on every call; both sides use
        /// ConvertFeatureEnumToString, so the Contains comparison matches like with like.
        /// </summary>
        public static bool IsFeatureConfigured(FEATURE feature)
        {
            return GetConfiguredFeatureStringList().Contains(CommonUtilities.ConvertFeatureEnumToString(feature));
        }

        /// <summary>
        /// Returns every FEATURE member, selected or not, using plain ToString rather than the
        /// ConvertFeatureEnumToString form used by the selected and configured lists.
        /// </summary>
        public static List<string> GetInstallFeatureStringList()
        {
            List<string> returnList = new List<string>();

            returnList = Enum.GetValues(typeof(FEATURE)).Cast<FEATURE>().Select(f => f.ToString()).ToList();

            return returnList;
        }

        /// <summary>
        /// Keys only, in dictionary enumeration order; the stored values are dropped.
        /// </summary>
        public static List<FEATURE> GetInstalledFeatureList()
        {
            var installedList =  new List<FEATURE>();
            foreach (var installedInstance in installedFeatureDictionary)
            {
                installedList.Add(installedInstance.Key);
            }
            return installedList;
        }

        public static List<string> GetInstallPropertyStringList()
        {
            // This local list hides the static featureList field of the same name, so calling this
            // method leaves the field untouched.
            List<string> featureList = new List<string>();

            featureList = Enum.GetValues(typeof (PROPERTY)).Cast<PROPERTY>().Select(e => e.ToString()).ToList();

            return featureList;
        }

        /// <summary>
        /// Same replace-or-add as AddInstalledFeature; InitializeConfigProperties relies on it so a
        /// later XML section can override a value set by an earlier one.
        /// </summary>
        public static void AddInstallProperties(PROPERTY key, string value)
        {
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

        public static bool ContainsPropertyKey(PROPERTY property)
        {
            return installationPropertyDictionary.ContainsKey(property);
        }

        public static bool RemovePropertyKey(PROPERTY property)
        {
            // The && short-circuits, so Remove runs only for a key already present; the result is
            // true only when something was removed.
            return ContainsPropertyKey(property) && installationPropertyDictionary.Remove(property);
        }

        /// <summary>
        /// Returns a property value or throws VcacConfigurationException naming the member when it
        /// was never loaded; an empty stored string is returned as is, so callers test
        /// IsNullOrEmpty themselves.
        /// </summary>
        public static string GetInstallPropertyValue(PROPERTY key)
        {
            if (installationPropertyDictionary == null)
                throw new VcacConfigurationException(ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationInstallPropertyDictionaryObjectIsNullText"));

            bool isFeature = false;
            try
            {
                isFeature = installationPropertyDictionary.ContainsKey(key);
                
            }
            catch (ArgumentNullException exc)
            {
                throw new VcacConfigurationException(exc.Message);
            }

            if (!isFeature)
                throw new VcacConfigurationException(
                    string.Format(CultureInfo.CurrentCulture,
                        ConfigurationHelperResource.ResourceManager.GetString(
                            "ConfigurationToolApplicationNotExistInstallPropertyTemplate"),
                        Enum.GetName(typeof (PROPERTY), key)));

            return installationPropertyDictionary[key];
        }
        /// <summary>
        /// Load Configuration properties
        /// The calling method should call 
        /// LoadConfigurationProperties() and LoadConfigurationFeatures() to
        /// create memory instance for installation properties and installable features
        /// respectively
        /// </summary>
        public static void LoadConfigurationProperties()
        {
            // The list is cleared and then replaced by a fresh list of every PROPERTY member; this
            // must run before InitializeConfigProperties, whose IsValidProperty check consults it.
            propertyList.Clear();
            propertyList = Enum.GetValues(typeof(PROPERTY)).Cast<PROPERTY>().ToList();
        }
        /// <summary>
        /// Load possible Installation features into memory
        /// </summary>
        public static void LoadConfigurationFeatures()
        {
            // Cleared first, so if building the list fails below, the field stays empty and
            // IsValidFeature rejects every name.
            featureList.Clear();
            
            try
            {
                //  Get the Install feature first
                featureList = Enum.GetValues(typeof(FEATURE)).Cast<FEATURE>().Select(f => f.ToString()).ToList();
            }
            catch (ArgumentException exc)
            {
                // The error is only written to the console; the method returns normally and leaves
                // the list empty.
                Console.WriteLine(exc.Message);
            } 
        }
        /// <summary>
        /// Load corresponding XML element based on the feature passed to contain.
        /// Get the value of corresponding element from XML file and set the value
        /// as InstallationProperty value.
        /// </summary>
        /// <param name="configFullPathFileName">string - The full path of XML configuration file</param>
        /// <param name="feature">feature to install</param>
        /// <returns>bool - TRUE if configuration properties are loaded successfully</returns>
        public static bool InitializeConfigProperties(string configFullPathFileName, FEATURE feature, out string configMessage)
        {
            // XPath sections are read in the order added; common comes first, so a
            // feature-specific section added after it overrides any property with the same name.
            List<string> nodeNameList = new List<string>();
            configMessage = string.Empty;

            //  Get the Install feature first
            switch (feature)
            {
                case FEATURE.Database:
                    {
                        nodeNameList.Add("vCACProperties/common");
                        nodeNameList.Add("vCACProperties/database");
                    }
                    break;
                case FEATURE.ManagerService:
                    {
                        nodeNameList.Add("vCACProperties/common");
                        nodeNameList.Add("vCACProperties/webServiceCommon");
                        nodeNameList.Add("vCACProperties/managerService");
                    }
                    break;
                case FEATURE.Website:
                    {
                        nodeNameList.Add("vCACProperties/common");
                        nodeNameList.Add("vCACProperties/webServiceCommon");
                        nodeNameList.Add("vCACProperties/website");
                    }
                    break;
                // ReportWebsite reads the same sections as Website.
                case FEATURE.ReportWebsite:
                    {
                        nodeNameList.Add("vCACProperties/common");
                        nodeNameList.Add("vCACProperties/webServiceCommon");
                        nodeNameList.Add("vCACProperties/website");
                    }
                    break;
                case FEATURE.ModelManagerWeb:
                    {
                        nodeNameList.Add("vCACProperties/common");
                        nodeNameList.Add("vCACProperties/webServiceCommon");
                        nodeNameList.Add("vCACProperties/modelManagerWeb");
                    }
                    break;
                case FEATURE.ModelManagerData:
                    {
                        nodeNameList.Add("vCACProperties/common");
                        nodeNameList.Add("vCACProperties/modelManagerData");
                    }
                    break;
                // Features without a section list return false with configMessage still empty,
                // before the file is opened.
                default: //  other features 
                    return false;

                }//END switch

            try
            {
                // Load failures arrive as VcacConfigurationException from LoadConfigDocument and
                // are caught below, giving a false return with that message.
                XmlDocument configDocument = LoadConfigDocument(configFullPathFileName);

                StringBuilder strMessage = new StringBuilder();
                //  1. Load configuration properties
                foreach (string str in nodeNameList)
                {
                    XmlNode configNode = configDocument.SelectSingleNode(str);
                    // Every listed section must exist; the first missing one aborts the load of
                    // the remaining sections.
                    if (configNode == null)
                        throw new VcacConfigurationException(
                            string.Format(CultureInfo.CurrentCulture,
                                ConfigurationHelperResource.ResourceManager.GetString(
                                    "ConfigurationToolApplicationNotFoundConfigurationPropertyFileRootNodeTemplate"), str));
                    //  Add to the installation dictionary
                    foreach (XmlNode subNode in configNode.ChildNodes)
                    {
                        // Comments are skipped, but any other non-element child, such as a text
                        // node named #text, reaches Enum.Parse and fails with ArgumentException.
                        if (subNode.NodeType != XmlNodeType.Comment)
                        {
                            // Element names must match a PROPERTY member exactly, case included;
                            // an unknown name throws ArgumentException, which is caught below and
                            // returned as configMessage.
                            PROPERTY prop = (PROPERTY) Enum.Parse(typeof (PROPERTY), subNode.Name);
                            //  Check if the property name is valid first
                            if (!IsValidProperty(prop))
                            {
                                // Reached when propertyList lacks the parsed value, which holds
                                // for every property if LoadConfigurationProperties was not called
                                // first.
                                configMessage =
                                    string.Format(CultureInfo.CurrentCulture,
                                        ConfigurationHelperResource.
                                            ResourceManager.GetString(
                                            "ConfigurationToolApplicationInvalidInstallPropertyTemplate"), subNode.Name);
                                return false;
                            }

                            // One log line per stored property, naming the feature and the
                            // element; on success the collected text becomes configMessage.
                            strMessage.AppendLine(string.Format(
                                CultureInfo.CurrentCulture,
                                ConfigurationHelperResource.ResourceManager.GetString(
                                    "ConfigurationToolApplicationInitializeConfigurationPropertyInConsoleModeTemplate"), CommonUtilities.ConvertFeatureEnumToString(feature), subNode.Name));
                            
                            // InnerText is stored untrimmed, so surrounding spaces become part of
                            // the value and then fail the anchored true/false pattern used during
                            // validation.
                            AddInstallProperties(prop, subNode.InnerText);
                        }
                    }
                }  //  END foreach (string str in nodeNameList)
                configMessage = strMessage.ToString();
            }
            catch (VcacConfigurationException vcacConfigurationException)
            {
                // A failure leaves properties from earlier sections and earlier elements already
                // stored in the dictionary; nothing is rolled back.
                configMessage = vcacConfigurationException.Message;
                return false;
            }
            catch (XPathException xpathException)
            {
                configMessage = xpathException.Message;
                return false;
            }
            catch (ArgumentException argumentException)
            {
                configMessage = argumentException.Message;
                return false;
            }
            catch (OverflowException overflowException)
            {
                configMessage = overflowException.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Validate all configuration value that has been loaded in the InstallationProperty. This method also assumes the
        /// Database connection is valid.
        /// This method do not expect any default values.
        /// </summary>
        /// <param name="feature"></param>
        /// <param name="configMessage">string - Returned Error Configuration Message</param>
        /// <returns></returns>
        public static bool ValidatedConfigPropertyValues(FEATURE feature, out string configMessage)
        {
            // Checks run in a fixed order and stop at the first failure, whose message is returned
            // in configMessage; a property that was never loaded makes GetInstallPropertyValue
            // throw out of this method instead of returning false.
            configMessage = string.Empty;

            // Anchored and applied with IgnoreCase, so "True" and "FALSE" pass while "yes", "1" or
            // " true" fail.
            var trueFalseConfigPattern = "^(true|false)$";
            Match match = null;

            #region 1. Common Configuration Properties
            //  1.1 Common configuration properties - BEGIN
            if (!ValidatedCommonDatabaseConfigPropertyValues(out configMessage))
                return false;
            //  1.1 Common configuration properties - END

            //  Common Web configuration properties - BEGIN
            if (ContainsFeatureKey(FEATURE.ManagerService) || ContainsFeatureKey(FEATURE.ModelManagerWeb) ||
                ContainsFeatureKey(FEATURE.ReportWebsite) || ContainsFeatureKey(FEATURE.Website))
            //  If we have installation for following features, we need to valiate the common web properties
            {
                // Web checks depend on which features are in the installed dictionary, not on the
                // feature argument, so validating Database also checks web properties when a web
                // feature is selected.
                if (!ValidatedCommonWebConfigPropertyValues(out configMessage))
                {
                    return false;
                }
            }
            //  Common Web configuration properties - END

            //  Validate the Encryption / Decryption Pass Phrase for ManagerService and ModelManagerWeb
            if (ContainsFeatureKey(FEATURE.ManagerService) || ContainsFeatureKey(FEATURE.ModelManagerWeb))
            {
                // The pass phrase must be present and non-empty only when ManagerService or
                // ModelManagerWeb is selected; its content is not checked further here.
                string securityPassPhrase = GetInstallPropertyValue(PROPERTY.SECURITY_PASSPHRASE);
                //  Validate the not empty string first
                if (string.IsNullOrEmpty(securityPassPhrase))
                {
                    configMessage = string.Format(CultureInfo.InvariantCulture, 
                        ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationWizardInvalidPassphrase"));
                    return false;
                }
            }
            #endregion 1. Common Configuration Properties

            // Features not listed below fall through the switch and pass once the common checks
            // succeed.
            switch (feature)
            {
                case FEATURE.Database:
                    {
                        #region 2. Validate Database Configuration Properties
                        // This flag also decides below whether SQL credentials are required.
                        string valueClear = GetInstallPropertyValue(PROPERTY.WINDOWS_AUTHEN_DATABASE_INSTALL_FLAG);
                        match = Regex.Match(valueClear, trueFalseConfigPattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                        if (!match.Success)
                        {
                            configMessage = ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationInvalidWindowsAuthenticationDatabaseInstallValue");
                            return false;
                        }
                        string precreatedDbFlag = GetInstallPropertyValue(PROPERTY.PRECREATED_DATABASE_FLAG);
                        match = Regex.Match(precreatedDbFlag, trueFalseConfigPattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                        if (!match.Success)
                        {
                            configMessage = ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationInvalidPrecreatedDatabaseValue");
                            return false;
                        }
                        string createAzmanStoreFlag = GetInstallPropertyValue(PROPERTY.CREATE_MSSQL_AZMAN_STORE_FLAG);
                        match = Regex.Match(createAzmanStoreFlag, trueFalseConfigPattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                        if (!match.Success)
                        {
                            configMessage = ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationInvalidAzmanMssqlCreateValue");
                            return false;
                        }
                        //  Validate Database Connection info
                        if (!CommonUtilities.ConvertStringToBoolean(valueClear))
                        {
                            // When the Windows authentication flag converts to false, the SQL
                            // install user and password must both be non-empty; when it is true
                            // neither property is read.
                            string databaseSqlSaUser = GetInstallPropertyValue(PROPERTY.DATABASE_INSTALL_SQL_USER);
                            string databaseSqlSaPass = GetInstallPropertyValue(PROPERTY.DATABASE_INSTALL_SQL_USER_PASSWORD);

                            if (string.IsNullOrEmpty(databaseSqlSaUser) || string.IsNullOrEmpty(databaseSqlSaPass))
                            {
                                configMessage = ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationInvalidDatabaseInstallSqlUserOrPasswordValue");
                                return false;
                            }
                        }
                        #endregion 2. Validate Database Configuration Properties
                    }
                    break;

                case FEATURE.ManagerService:
                    {
                        #region 3. Validate Manager Service Configuration Properties
                        //  No need to validate Manager service URL - checking hostname and port number
                        //  Get Manager Service hostname
                        if (string.IsNullOrEmpty(GetInstallPropertyValue(PROPERTY.MANAGER_SERVICE_HOSTNAME)))
                        {
                            configMessage = ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationInvalidManagerServiceHostnameValue");
                            return false;
                        }
                        //  Validate Manager Service WindowsServiceStart value format
                        string managerServiceStartValue = GetInstallPropertyValue(PROPERTY.MANAGER_SERVICE_SERVICESTART_FLAG);
                        // Both service flags must be literally true or false, in any case, before
                        // anything later converts them.
                        match = Regex.Match(managerServiceStartValue, trueFalseConfigPattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                        if (!match.Success)
                        {
                            configMessage = ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationInvalidManagerServiceWindowsServiceStartValue");
                            return false;
                        }
                        //  Validate Manager Service WindowsServiceStandby value format
                        string managerServiceStandbyValue = GetInstallPropertyValue(PROPERTY.MANAGER_SERVICE_SERVICESTANDBY_FLAG);
                        match = Regex.Match(managerServiceStandbyValue, trueFalseConfigPattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                        if (!match.Success)
                        {
                            configMessage = ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationInvalidManagerServiceStandbyValue");
                            return false;
                        }
                        #endregion 3. Validate Manager Service Configuration Properties
                    }
                    break;

                case FEATURE.Website:
                    {
                        #region 4. Validate Website Configuration Properties
                        //  No need to validate the Website URL

                        //  Validate WebFarm Flag
                        string webFarmFlag = GetInstallPropertyValue(PROPERTY.WEBSITE_WEBFARM_FLAG);
                        // The web farm flag uses the same true/false pattern; nothing else
                        // specific to Website is checked.
                        match = Regex.Match(webFarmFlag, trueFalseConfigPattern,
                            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                        if (!match.Success)
                        {
                            configMessage =
                                ConfigurationHelperResource.ResourceManager.GetString(
                                @"ConfigurationToolApplicationInvalidWebsiteWebfarmValue");
                            return false;
                        }
                        #endregion 4. Validate Website Configuration Properties
                    }
                    break;

                // ReportWebsite and ModelManagerWeb add no checks beyond the common database and
                // web ones.
                case FEATURE.ReportWebsite:
                    {
                        #region 5. Validate Report Website Configuration Properties
                        //  No need to validate the Report Website URL
                        #endregion 5. Validate Report Website Configuration Properties
                    }
                    break;

                case FEATURE.ModelManagerWeb:
                    {
                        #region 6. Validate Model Manager Web Configuration Properties
                        //  No need to validate the Model Manager Web URL
                        #endregion 6. Validate Model Manager Web Configuration Properties
                    }
                    break;

                // ModelManagerData requires a non-empty LICENSE_KEYS value holding
                // semicolon-separated keys.
                case FEATURE.ModelManagerData:
                    {
                        #region 6. Validate Model Manager Data Configuration Properties
                        //  Licensing Keys
                        var licenseKeys = GetInstallPropertyValue(PROPERTY.LICENSE_KEYS);
                        // An empty value fails here, with the empty string substituted into the
                        // message template.
                        if (string.IsNullOrEmpty(licenseKeys))
                        {
                            configMessage = string.Format(CultureInfo.InvariantCulture, ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationWizardInvalidLicenseTemplate"), licenseKeys);
                            return false;
                        }
                        // Split on ';' with empty entries removed, so "A;;B" gives A and B; a
                        // value made only of separators gives no entries and the loop below
                        // passes.
                        var lics = licenseKeys.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                        List<string> licList = lics.Select(lic => lic).ToList();
                        foreach (string lic in licList)
                        {
                            // The first key that LicensingHelpers.ValidateLicense rejects stops
                            // validation and is named in the message.
                            if (!LicensingHelpers.ValidateLicense(lic))
                            {
                                configMessage = string.Format(CultureInfo.InvariantCulture, ConfigurationHelperResource.ResourceManager.GetString(@"ConfigurationToolApplicationWizardInvalidLicenseTemplate"), lic);
                                return false;
                            }
                        }
                        #endregion 6. Validate Model Manager Data Configuration Properties
                    }
                    break;
            }  // END switch

            return true;
        }

        /// <summary>
        /// Checks the store type property and, for XML and MSSQL, stores a derived
        /// AZMAN_CONNECTION_STRING; for AD it requires one already loaded. Returns true without
        /// reading any property when none of ManagerService, ModelManagerWeb or ModelManagerData is
        /// selected.
        /// </summary>
        public static bool InitializeAzmanConnectionStringProperty(out string configMessage)
        {
            configMessage = string.Empty;
            // AzmanStoreType Property is valid ONLY FOR ManagerService / ModelManagerWeb / ModelManagerData feature
            if (!ContainsFeatureKey(FEATURE.ManagerService) && !ContainsFeatureKey(FEATURE.ModelManagerWeb) && !ContainsFeatureKey(FEATURE.ModelManagerData))
                return true;

            string azmanConnectionString;
            // For any of the three features this property must be loaded, or
            // GetInstallPropertyValue throws.
            var azmanStoreType = GetInstallPropertyValue(PROPERTY.AZMAN_STORE_TYPE);
            // The pattern gates the value first; the branches below then compare it with resource
            // strings ignoring case, and if none matches, the method returns true without storing
            // a connection string.
            string azmanStoreTypeConfigPattern = "^(XML|MSSQL|AD)$";
            if (string.IsNullOrEmpty(azmanStoreType))
            {
                configMessage = ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationInvalidAzManStoreTypeValue");
                return false;
            }
            var match = Regex.Match(azmanStoreType, azmanStoreTypeConfigPattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            if (!match.Success)
            {
                configMessage = ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationInvalidAzManStoreTypeValue");
                return false;
            }
            
            if (string.Compare(azmanStoreType
                , ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationAzManStoreXmlType")
                ,StringComparison.OrdinalIgnoreCase) == 0)
            {
                // An XML store is accepted only when both ManagerService and ModelManagerWeb are
                // selected, when ManagerService is selected and ModelManagerWeb is configured in
                // the registry, or when ManagerService is configured and ModelManagerWeb is
                // selected; ManagerService alone goes to the not-supported branch.
                var isManagerServiceFeature = ContainsFeatureKey(FEATURE.ManagerService);
                var isModelManagerWebFeature = ContainsFeatureKey(FEATURE.ModelManagerWeb);
                // Each IsFeatureConfigured call reads the registry again.
                var isManagerServiceConfigured = IsFeatureConfigured(FEATURE.ManagerService);
                var isModelManagerWebConfigured = IsFeatureConfigured(FEATURE.ModelManagerWeb);
                //  AzMan XML Store supports only for ManagerService feature
                if ((isManagerServiceFeature && isModelManagerWebFeature == true) ||
                    (isManagerServiceFeature && isModelManagerWebConfigured == true) ||
                    (isManagerServiceConfigured && isModelManagerWebFeature == true) 
                    )

                {
                    // An XML store cannot be combined with a request to create the SQL store.
                    if (CommonUtilities.ConvertStringToBoolean(GetInstallPropertyValue(PROPERTY.CREATE_MSSQL_AZMAN_STORE_FLAG)))
                    {
                        configMessage = ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationMismatchAzManXMLStoreAndCreateMSSQLFlagText");
                        return false;
                    }

                    //  But in reality we don't ask user to input the path name for now
                    azmanConnectionString = String.Format(CultureInfo.InvariantCulture,
                        ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationXmlAzManStoreConnectionTemplate"),
                        Path.Combine(GetInstalledFeatureValue(FEATURE.ManagerService), 
                        ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationStoreSubDirectory")));
                    // The string joins the ManagerService install value with a resource
                    // subdirectory, so ManagerService must be in the installed dictionary; when it
                    // is only configured in the registry, GetInstalledFeatureValue throws before
                    // this line.
                    AddInstallProperties(PROPERTY.AZMAN_CONNECTION_STRING, azmanConnectionString);
                }
                else
                {
                    configMessage = ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationNotSupportXMLAzmanStoreText");
                    return false;
                }
            }
            else if (string.Compare(azmanStoreType
                , ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationAzManStoreMssqlType")
                ,StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Built from DATABASE_INSTANCE and DATABASE_NAME, which
                // ValidatedCommonDatabaseConfigPropertyValues requires to be non-empty; this
                // branch does not check the create flag.
                azmanConnectionString = String.Format(CultureInfo.InvariantCulture,
                        ConfigurationHelperResource.ResourceManager.GetString(
                            "ConfigurationToolApplicationMssqlAzManStoreConnectionTemplate"),
                        GetInstallPropertyValue(PROPERTY.DATABASE_INSTANCE), GetInstallPropertyValue(PROPERTY.DATABASE_NAME));
                AddInstallProperties(PROPERTY.AZMAN_CONNECTION_STRING, azmanConnectionString);
            }
            else if (string.Compare(azmanStoreType
                , ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationAzManStoreADType")
                ,StringComparison.OrdinalIgnoreCase) == 0)
            {
                //  We don't ask for AD connection string 
                if (CommonUtilities.ConvertStringToBoolean(GetInstallPropertyValue(PROPERTY.CREATE_MSSQL_AZMAN_STORE_FLAG)))
                {
                    // An AD store also cannot be combined with creating the SQL store.
                    configMessage = ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationMismatchAzManADStoreAndCreateMSSQLFlagText");
                    return false;
                }

                // For AD nothing is derived: the connection string must already come from the XML,
                // and a missing key throws rather than returning false.
                if (string.IsNullOrEmpty(GetInstallPropertyValue(PROPERTY.AZMAN_CONNECTION_STRING)))
                {
                    configMessage = ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationEmptyAzManADConnectionStringText");
                    return false;
                }
                
            }

            return true;
        }

        /// <summary>
        /// Splits a delimited feature string and accepts it only if every entry is a loaded feature
        /// name other than Database or ModelManagerData; the first bad entry throws
        /// InvalidOperationException. The input must not be null.
        /// </summary>
        public static List<string> GetFeatureList(string stringFeatureList, char delimiter = ',')
        {
            var returnFeatureList = new List<string>();

            // Entries are not trimmed, so "Website, ReportWebsite" yields " ReportWebsite", which
            // fails IsValidFeature; an empty string yields one empty entry and also throws.
            var splitFeatures = stringFeatureList.Split(delimiter);
            returnFeatureList = splitFeatures.Select(sf => sf).ToList();
            // validate the feature list which required to remove
            // OK - FEATURE_ALL, FEATURE_ManagerService, FEATURE_Website, FEATURE_ReportWebsite, FEATURE_ModelManagerWeb
            // Not support - FEATURE_Database, FEATURE_ModelManagerData
            foreach (string feature in returnFeatureList)
            {
                if (!IsValidFeature(feature))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture
                        , ConfigurationHelperResource.ResourceManager.GetString(
                            "ConfigurationToolApplicationInvalidFeatureTemplate"), feature));
                }
                // Invalid if it is Database or ModelManagerData
                if (CommonUtilities.ConvertStringToFeatureEnum(feature) == FEATURE.Database
                    || CommonUtilities.ConvertStringToFeatureEnum(feature) == FEATURE.ModelManagerData
                    )
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture
                        , ConfigurationHelperResource.ResourceManager.GetString(
                            "ConfigurationToolApplicationNotSupportedRemoveFeatureTemplate"), feature));
                }
            }
            return returnFeatureList;
        }

        /// <summary>
        /// Same split and name check as GetFeatureList, but no feature is excluded; duplicate
        /// entries are kept as given.
        /// </summary>
        public static List<string> GetAllFeatureListFromString(string stringFeatureList, char delimiter = ',')
        {
            var returnFeatureList = new List<string>();

            var splitFeatures = stringFeatureList.Split(delimiter);
            returnFeatureList = splitFeatures.Select(sf => sf).ToList();

            foreach (string feature in returnFeatureList)
            {
                if (!IsValidFeature(feature))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture
                        , ConfigurationHelperResource.ResourceManager.GetString(
                            "ConfigurationToolApplicationInvalidFeatureTemplate"), feature));
                }
            }
            return returnFeatureList;
        }


        /// <summary>
        /// Load Configuration document
        /// </summary>
        /// <param name="configFullPathFileName">string - Absolute path of the XML configuration file</param>
        /// <returns>XmlDocument</returns>
        private static XmlDocument LoadConfigDocument(string configFullPathFileName)
        {
            // Parse, argument, I/O, access and security failures from Load are rethrown as
            // VcacConfigurationException built from one template with the original message and the
            // path; other exception types pass through unchanged.
            XmlDocument xmlDocument = null;
            try
            {
                xmlDocument = new XmlDocument();
                xmlDocument.Load(configFullPathFileName);

                return xmlDocument;
            }
            catch (XmlException exc)
            {
                throw new VcacConfigurationException(
                    string.Format(CultureInfo.CurrentCulture,
                        ConfigurationHelperResource.ResourceManager.GetString(
                            "ConfigurationToolApplicationConfigurationFileNotFoundTemplate"),
                        exc.Message, configFullPathFileName));
            }
            catch (ArgumentException exc)
            {
                throw new VcacConfigurationException(
                    string.Format(CultureInfo.CurrentCulture,
                        ConfigurationHelperResource.ResourceManager.GetString(
                            "ConfigurationToolApplicationConfigurationFileNotFoundTemplate"),
                        exc.Message, configFullPathFileName));
            }
            catch (IOException exc)
            {
                throw new VcacConfigurationException(
                    string.Format(CultureInfo.CurrentCulture,
                        ConfigurationHelperResource.ResourceManager.GetString(
                            "ConfigurationToolApplicationConfigurationFileNotFoundTemplate"),
                        exc.Message, configFullPathFileName));
            }
            catch (UnauthorizedAccessException exc)
            {
                throw new VcacConfigurationException(
                    string.Format(CultureInfo.CurrentCulture,
                        ConfigurationHelperResource.ResourceManager.GetString(
                            "ConfigurationToolApplicationConfigurationFileNotFoundTemplate"),
                        exc.Message, configFullPathFileName));
            }
            catch (System.Security.SecurityException exc)
            {
                throw new VcacConfigurationException(
                    string.Format(CultureInfo.CurrentCulture,
                        ConfigurationHelperResource.ResourceManager.GetString(
                            "ConfigurationToolApplicationConfigurationFileNotFoundTemplate"),
                        exc.Message, configFullPathFileName));
            }
        }  //    END private static LoadConfigDocument()

        private static bool IsValidProperty(PROPERTY prop)
        {
            // Plain List.Contains over propertyList, so the answer depends on
            // LoadConfigurationProperties having run.
            return propertyList.Contains(prop);
        }

        private static bool IsValidFeature(string feature)
        {
            // Exact, case-sensitive match against the enum ToString names: "Website" passes while
            // "website" fails.
            return featureList.Contains(feature);
        }
        /// <summary>
        /// Validate common database configuration property
        /// This common properties can be used by any related features
        /// </summary>
        /// <param name="configMessage">string - Returned Error Configuration Message</param>
        /// <returns>returns T/F</returns>
        private static bool ValidatedCommonDatabaseConfigPropertyValues(out string configMessage)
        {
            // Runs for every feature; only emptiness of the instance and database name is checked,
            // and a missing key throws out to the caller.
            configMessage = string.Empty;
            //  Database Instance
            if (string.IsNullOrEmpty(GetInstallPropertyValue(PROPERTY.DATABASE_INSTANCE)))
            {
                configMessage = ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationEmptyDatabaseInstanceValue");
                return false;
            }
            //  Database Name
            if (string.IsNullOrEmpty(GetInstallPropertyValue(PROPERTY.DATABASE_NAME)))
            {
                configMessage = ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationEmptyDatabaseNameValue");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Validate the Website configuration properties
        /// </summary>
        /// <param name="configMessage">string - Returned Error Configuration Message</param>
        /// <returns>T/F</returns>
        private static bool ValidatedCommonWebConfigPropertyValues(out string configMessage)
        {
            // Checks stop at the first failure in this order: website name, service user,
            // password, Windows logon, ModelManagerWeb hostname, optional certificate, HTTPS port
            // format, then port availability.
            configMessage = string.Empty;
            #region Common web configuration properties - BEGIN
            //  Website Name
            if (string.IsNullOrEmpty(GetInstallPropertyValue(PROPERTY.WEBSITE_NAME)))
            {
                configMessage = ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationInvalidWebsiteNameValue");
                return false;
            }

            //  Service User 
            if (string.IsNullOrEmpty(GetInstallPropertyValue(PROPERTY.SERVICE_USER)))
            {
                configMessage = ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationInvalidServiceUserValue");
                return false;
            }

            //  Service User Password 
            if (string.IsNullOrEmpty(GetInstallPropertyValue(PROPERTY.SERVICE_USER_PASSWORD)))
            {
                configMessage = ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationInvalidServiceUserPasswordValue");
                return false;
            }

            //  Valid [service user] and [service password] is a valid windows login on the current machine
            if (!CommonUtilities.IsValidWindowsLogonUser(GetInstallPropertyValue(PROPERTY.SERVICE_USER),
                GetInstallPropertyValue(PROPERTY.SERVICE_USER_PASSWORD)))
            {
                // The logon test runs only after the user and password are both known to be
                // non-empty.
                configMessage = ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationInvalidWindowsDomainUserText");
                return false;
            }

            //  ModelManager web hostname
            if (string.IsNullOrEmpty(GetInstallPropertyValue(PROPERTY.MODEL_MANAGER_WEB_HOSTNAME)))
            {
                configMessage = ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationInvalidModelManagerWebHostnameValue");
                return false;
            }

            //  Certificate - certificate hash string passed is found in the specified store.
            //    - Not required at the wizard!
            if (!string.IsNullOrEmpty(GetInstallPropertyValue(PROPERTY.CERTIFICATE)))
            {
                // The certificate is optional; when given, its trimmed value is looked up and a
                // null result fails, with the untrimmed value shown in the message.
                var valueString = GetInstallPropertyValue(PROPERTY.CERTIFICATE).Trim();
                X509Certificate2 certificate = InternetInformationServiceHelpers.GetCertificateFromStore(valueString);
                if (certificate == null)
                {
                    configMessage = string.Format(CultureInfo.CurrentCulture,
                        ConfigurationHelperResource.ResourceManager.GetString(
                        "ConfigurationToolApplicationInvalidCertificateTemplate"), GetInstallPropertyValue(PROPERTY.CERTIFICATE));
                    return false;
                }
            }

            //  HTTPS Port
            //    - valid port number range
            //    - is the port number not occupied by others
            string httpsPort = GetInstallPropertyValue(PROPERTY.HTTPS_PORT);
            if (!CommonUtilities.IsValidPort(httpsPort))
            {
                configMessage = ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationInvalidHttpsPortValue");
                return false;
            }

            // Availability is checked only after the value passes IsValidPort; a port that is
            // already bound fails, with the port in the message.
            if (InternetInformationServiceHelpers.IsPortBound(httpsPort))
            {
                configMessage =
                    string.Format(CultureInfo.CurrentCulture,
                        ConfigurationHelperResource.ResourceManager.GetString("ConfigurationToolApplicationBoundSelectedPortTemplate"), httpsPort);
                return false;
            }
            #endregion Common web configuration properties - BEGIN
            return true;
        }

    }// end VcacConfigurationProperties
}
