using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using WellaNor.Setup.Helper;
using WellaNor.Setup.Logger;
using WellaNor.Setup.Security;
using WellaNor.Setup.Exceptions;
using Gui.Wizard;

namespace SelfServiceConfig
{
    /// <summary>
    /// Main form.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public class SelfServiceMainForm : Form
    {
        /// <summary>
        /// Handed, together with SeplacedString, to CommonUtilities.SearchAndReplace for every line
        /// that sqlcmd prints, before the line is queued or logged. It matches "-p", a single space
        /// and one run of word characters, so output such as "-p Secret1" appears as "-p ****** "
        /// in the log box and the log file.
        /// </summary>
        private const string SearchPattern = @"-p \w+";
        /// <summary>
        /// Replacement text for matches of SearchPattern. It ends in a space, so the text that
        /// follows stays separated from the mask.
        /// </summary>
        private const string SeplacedString = "-p ****** ";
        /// <summary>
        /// Repository metadata endpoint. {0} is the Model Manager host name exactly as it was
        /// entered, so a host:port value such as mm01:8443 ends up between the scheme and the path.
        /// </summary>
        private const string RepoMetaModelHttpsAddress = @"https://{0}/repository/Data/MetaModel.svc";
        /// <summary>
        /// Run by RunSqlRepoUtilCommand. It returns the table name when a table called Profiles
        /// exists and no row otherwise, and that result decides whether the two SQL scripts are
        /// run.
        /// </summary>
        private const string ProfilesTableQuery = @"SELECT table_name FROM information_schema.tables WHERE table_name = 'Profiles'";
        /// <summary>
        /// File in the ConfigTool\Data directory. It is passed with -c to RepoUtil only when the
        /// model assembly is installed.
        /// </summary>
        private const string ProfileModelSecurityConfig = @"ProfileModelSecurityConfig.xml";
        /// <summary>
        /// Passed as the message argument of SendMessage in WriteToTextBox after each appended
        /// line. Going by the names, together with SendMessageBottom it moves the status box to its
        /// end.
        /// </summary>
        private const int SendMessageScroll = 277;
        /// <summary>
        /// Passed as the wparam of the same SendMessage call in WriteToTextBox.
        /// </summary>
        private const int SendMessageBottom = 7;

        /// <summary>
        /// Run through sqlcmd from the ConfigTool\Data directory, in list order, and only when the
        /// Profiles table is missing. The entities script runs before the seed data script, and a
        /// failing script ends the loop before the next one starts.
        /// </summary>
        private static readonly List<string> SelfServicePortalSqlFileNames = new List<string>
        {
           "ProfileModelEntities.sql",
           "ProfileModelSeedData.sql"
        };

        /// <summary>
        /// Installed in list order. Each one is first removed from the repository if it is already
        /// there. The entry matching WellaNor.ProfileModel.dll gets Model-Install with the
        /// database arguments; the others get Assembly-Install.
        /// </summary>
        private static readonly List<string> SelfServicePortalAssemblyFileNames = new List<string>
        {
           "WellaNor.ProfileModel.dll",
           "WellaNor.ProfileModel.Client.dll"
        };
        /// <summary>
        /// Message store shared by the two background workers. DoConfigureWork and the helpers it
        /// calls push text into it, ShowProgessText pops that text into the log box, and
        /// DoConfigureWork waits on IsQueueEmpty before it stops the progress worker. Console mode
        /// passes null instead of a store, which is why the static methods check their configHelper
        /// argument before each push.
        /// </summary>
        private ConfigurationStatusHelpers configHelper = new ConfigurationStatusHelpers();
        /// <summary>
        /// Disposed in Dispose. InitializeComponent never assigns it, so it stays null and that
        /// branch of Dispose does nothing.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Static log writer created by InitializeLogging. It stays null when the tool's log folder
        /// can't be created, which is why most callers check it first.
        /// </summary>
        private static VcacLogger selfServiceLogger = null;
        private Wizard selfServiceWizard;
        private WizardPage wizardPageFinish;
        private WizardPage wizardPageStart;
        private InfoContainer selfServiceStartPageInfoContainer;
        private InfoPage selfServiceFinishPageInfoContainer;
        private WizardPage wizardPageWebsite;
        private Header selfServiceWebsiteHeader;
        private Label webSiteAvailableSiteLabel;
        private ComboBox webSiteAvailableSiteComboBox;
        private GroupBox webSiteWebAppGroupBox;
        private TextBox webSiteSelfServicePoolNameTextBox;
        private Label webSiteSelfServicePoolNameLabel;
        private TextBox webSiteSelfServiceAppNameTextBox;
        private Label webSiteSelfServiceAppNameLabel;
        private WizardPage wizardPageReadyToConfigure;
        private Header readyToConfigureHeader;
        private WizardPage wizardPageStartConfiguration;
        private Header startConfigurationHeader;
        private Label readyToConfigureLabel;
        private Label startPageFeatureNameLabel;
        private Label startPageLabel;
        private Label readyToConfigureFeatureNameLabel;
        private Label readyToConfigureSelectedModelManagerWebHostnameText;
        private Label readyToConfigureSelectedModelManagerWebHostnameLabel;
        private Label readyToConfigureSelectedServiceUserNameText;
        private Label readyToConfigureSelectedServiceUserNameLabel;
        private Label readyToConfigureSummary;
        private System.ComponentModel.BackgroundWorker backgroundWorkerProgress;
        private System.ComponentModel.BackgroundWorker backgroundWorkerConfigure;
        private Label configuredFeatureSelfServiceLabel;
        private Label configuredFeatureSelfServiceStatusLabel;
        private Label featureConfiguredStatusLabel;
        private RichTextBox featureConfiguredStatusLogRichTextBox;
        private WizardPage wizardPageDatabaseInformation;
        private Header databaseInformationHeader;
        private GroupBox databaseServerInstanceAndNameInformationGroupBox;
        private TextBox databaseInformationDatabaseNameTextBox;
        private Label databaseInformationDatabaseNameLabel;
        private TextBox databaseInformationInstanceNameTextBox;
        private Label databaseInformationInstanceNameLabel;
        private GroupBox databaseInformationAuthenticationTypeGroupBox;
        private CheckBox databaseInformationUseWindowsAuthenticationCheckBox;
        private Label label1;
        private Label label2;
        private MaskedTextBox databaseInformationSqlUserPasswordRetypeMaskedTextBox;
        private Label databaseInformationSqlUserLabel;
        private Label databaseInformationSqlUserPasswordRetypeLabel;
        private TextBox databaseInformationSqlUserTextBox;
        private Label databaseInformationSqlUserPasswordLabel;
        private MaskedTextBox databaseInformationSqlUserPasswordMaskedTextBox;
        private WizardPage wizardPageModelManagerInformation;
        private Header modelManagerHeader;
        private GroupBox webSiteModelManagerConfigurationGroupBox;
        private Label modelManagerHostHttpsPortHelpLabel;
        private Button modelManagerWebValidateButton;
        private TextBox modelManagerWebHostNameTextBox;
        private Label modelManagerWebHostNameLabel;
        private MaskedTextBox modelManagerAdminUserRetypePasswordMaskedTextBox;
        private Label modelManagerAdminUserRetypePasswordLabel;
        private MaskedTextBox modelManagerAdminUserPasswordMaskedTextBox;
        private Label modelManagerAdminUserPasswordLabel;
        private TextBox modelManagerAdminUserNameTextBox;
        private Label modelManagerAdminUserNameLabel;
        private Label modelManagerAdminUserAccountHelpLabel;
        private Label databaseInformationUseWindowsAuthenticationHelpLabel;
        private GroupBox webSiteLogConfigurationGroupBox;
        private CheckBox webSiteDefaultLogLocationCheckBox;
        private Button webSiteLogLocationBrowseButton;
        private Label webSiteLogDirectoryLabel;
        private TextBox webSiteLogDirectoryTextBox;
        private FolderBrowserDialog webSiteLogFolderBrowserDialog;
        /// <summary>
        /// Portal log directory. InitializeCommonData builds it from the install root and
        /// InitializeUIData copies it here, and the default-location checkbox puts it back into the
        /// text box. It stays null when the SelfService feature isn't installed.
        /// </summary>
        private string webSiteDefaultLogPath;
        private GroupBox serviceAccountGroupBox;
        private Button serviceAccountAddUserButton;
        private Label serviceAccountHelpLabel;
        private MaskedTextBox serviceAccountPasswordRetypeMaskedTextBox;
        private MaskedTextBox serviceAccountPasswordMaskedTextBox;
        private TextBox serviceAccountDomainUserTextBox;
        private Label serviceAccountPasswordRetypeLabel;
        private Label serviceAccountPasswordLabel;
        private Label serviceAccountDomainUserLabel;
        private GroupBox webSiteHttpsProtocolGroupBox;
        private CheckBox webSiteFilterByFriendlyNameCheckBox;
        private Button webSiteGenerateCertificateButton;
        private LinkLabel webSiteViewCertLinkLabel;
        private Button webSiteCertificateRefreshButton;
        private ComboBox webSiteAvailableCertificateComboBox;
        private Label webSiteAvailableCertificateLabel;
        private Button webSiteCertificateTestBindingButton;
        private Label webSiteHttpsPortLabel;
        private TextBox webSiteHttpsPortTextBox;
        /// <summary>
        /// True when the selected website hosts none of the vCAC, vCACReports or Repository
        /// applications, which means a certificate binding is to be made. Only
        /// WebSiteAvailableSiteComboBox_SelectedIndexChanged sets it. It controls the port checks
        /// on the website page, the View Certificate link, and the binding step in DoConfigureWork,
        /// and it starts out false.
        /// </summary>
        private bool certificateBindingFlag;
        private CheckBox webSiteSuppressCertificateMismatchCheckBox;

        /// <summary>
        /// Initializes a new instance of the <see cref="SelfServiceMainForm"/> class.
        /// </summary>
        public SelfServiceMainForm()
        {
            // Has to run first, because it creates every control and attaches the event handlers
            // that the next calls trigger.
            this.InitializeComponent();
            // Setting checkboxes here raises their CheckedChanged handlers. The default-log
            // handler copies webSiteDefaultLogPath into the log box while that field is still
            // null, so InitializeUIData runs afterwards to put the real path in.
            this.InitializeControls();
            // Adds the status labels and the log box to the Start Configuration page. The
            // background workers write into these controls later.
            this.InitializeCustomComponents();
            this.InitializeUIData();

            // With nothing to configure, the wizard shrinks to the Start and Finish pages.
            // WizardPageStart_ShowFromNext also disables Next in that case, so the user can only
            // cancel.
            if (SelfServiceConfigurationProperties.InstalledFeatureCount() == 0)
            {
                this.selfServiceWizard.Pages.Clear();
                this.selfServiceWizard.Pages.Add(this.wizardPageStart);
                this.selfServiceWizard.Pages.Add(this.wizardPageFinish);
            }
        }

        /// <summary>
        /// Search whether the Self-Service is installed and available to configured.
        /// </summary>
        public static void SearchInstalledFeatures()
        {
            // The registry key is this app setting joined with the enum member name, giving "<root
            // key>\SelfService". ConfigureSelfServiceWebsite writes back under the same key.
            string selfServiceInstallRootKey = ConfigurationManager.AppSettings["SelfServiceInstallRootKey"];
            SelfServiceConfigurationProperties.LoadConfigurationFeatures();

            string selfServiceInstallRootPath = string.Empty;
            int selfServiceConfiguredStatus;
            // The second read happens only if the first succeeds. The feature is added only when
            // both values are read and ConfiguredStatus is not 1. ConfigureSelfServiceWebsite
            // writes 1 after a successful run, so this method no longer reports a machine that is
            // already configured.
            if (
                CommonUtilities.GetRegistryValue(
                    Microsoft.Win32.RegistryHive.LocalMachine,
                    Path.Combine(selfServiceInstallRootKey, Enum.GetName(typeof(SELFSERVICE_FEATURE), SELFSERVICE_FEATURE.SelfService)),
                    "InstallRootPath",
                    Microsoft.Win32.RegistryValueKind.String,
                    out selfServiceInstallRootPath) &&
                CommonUtilities.GetRegistryValue(
                    Microsoft.Win32.RegistryHive.LocalMachine,
                    Path.Combine(selfServiceInstallRootKey, Enum.GetName(typeof(SELFSERVICE_FEATURE), SELFSERVICE_FEATURE.SelfService)),
                    "ConfiguredStatus",
                    Microsoft.Win32.RegistryValueKind.DWord,
                    out selfServiceConfiguredStatus) &&
                  selfServiceConfiguredStatus != 1)
            {
                // The install root read from the registry becomes the feature value. Later code
                // joins ConfigTool\Data, the web.config location and the log subdirectory onto it.
                SelfServiceConfigurationProperties.AddInstalledFeature(SELFSERVICE_FEATURE.SelfService, selfServiceInstallRootPath);
            }
        }

        /// <summary>
        /// Initializes the common data.
        /// </summary>
        public static void InitializeCommonData()
        {
            // Defaults: the application and pool names come from resources, the port from the
            // HttpsDefaultPort setting, the certificate name starts empty and suppression starts
            // at the false flag text. The website page later replaces the port, the certificate
            // name and the suppression flag. The application and pool names are only displayed by
            // this form and never changed.
            SelfServiceConfigurationProperties.AddInstallProperties(SELFSERVICE_PROPERTY.WebsiteAppName, SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationWebsiteName"));
            SelfServiceConfigurationProperties.AddInstallProperties(SELFSERVICE_PROPERTY.WebsiteAppPoolName, SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationWebsiteApplicationPoolName"));
            SelfServiceConfigurationProperties.AddInstallProperties(SELFSERVICE_PROPERTY.HttpsPort, ConfigurationManager.AppSettings["HttpsDefaultPort"]);
            // If this value is still empty, or only spaces, when console mode reaches the binding
            // step, a self-signed certificate is generated instead of looking one up in the store.
            SelfServiceConfigurationProperties.AddInstallProperties(SELFSERVICE_PROPERTY.CertificateFriendlyName, string.Empty);
            SelfServiceConfigurationProperties.AddInstallProperties(SELFSERVICE_PROPERTY.SuppressCertificateMismatch, SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationFalseFlagValue"));
            // Only an installed feature has an install root to put the log directory under. For
            // example, a root of C:\App gives C:\App\<log subdirectory name>.
            if (SelfServiceConfigurationProperties.ContainsFeatureKey(SELFSERVICE_FEATURE.SelfService))
            {
                SelfServiceConfigurationProperties.AddInstallProperties(SELFSERVICE_PROPERTY.SelfServiceLogDirectory, Path.Combine(SelfServiceConfigurationProperties.GetInstalledFeatureValue(SELFSERVICE_FEATURE.SelfService), SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationWizardSelfServiceLogSubDirectoryName")));
            }
        }

        /// <summary>
        /// Initializes the logging.
        /// </summary>
        public static void InitializeLogging()
        {
            // The tool's own log folder is the log subdirectory name next to the running assembly.
            // It is separate from the portal log directory set in InitializeCommonData.
            string configurationFolder = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationWizardSelfServiceLogSubDirectoryName"));

            DirectoryInfo configurationFolderInfo = new DirectoryInfo(configurationFolder);
            try
            {
                // The folder is created only when it is missing, so later runs reuse it.
                if (!configurationFolderInfo.Exists)
                {
                    configurationFolderInfo.Create();
                }
            }
            catch (IOException ex)
            {
                CommonUtilities.ShowWindowsMessageBox(ex.Message, MessageBoxIcon.Hand);
                // Returning here leaves selfServiceLogger null, so the rest of the program runs
                // without writing a log file.
                return;
            }

            // The file name is the resource base name, then the current time in the resource
            // format trimmed of spaces, then ".log". A run started at a different time therefore
            // gets a new file in the same folder, as long as the format includes the time.
            string configurationFileName = string.Format(CultureInfo.CurrentCulture, "{0}{1}{2}", SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationWizardSelfServiceLogFileName"), DateTime.Now.ToString(SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationWizardSelfServiceLogFileNameTemplate"), CultureInfo.CurrentCulture).Trim(), @".log");
            selfServiceLogger = new VcacLogger(configurationFolder, configurationFileName);
        }

        /// <summary>
        /// Remove Self-Service settings in Console Mode.
        /// </summary>
        /// <param name="stringFeatures">List of string features.</param>
        /// <returns>An integer value.</returns>
        public static int RemoveSelfServiceSettingsInConsoleMode(string stringFeatures)
        {
            List<string> featureList = new List<string>();
            try
            {
                char commonDelimiter = ',';
                // GetSelfServiceFeatureList splits the text at commas. An
                // InvalidOperationException from it ends the call with exit code 1 before anything
                // is removed.
                featureList = SelfServiceConfigurationProperties.GetSelfServiceFeatureList(stringFeatures, commonDelimiter);
            }
            catch (InvalidOperationException exp)
            {
                Console.WriteLine(exp.Message);
                return 1;
            }

            foreach (string feature in featureList)
            {
                // Each name must be a member name of SELFSERVICE_FEATURE, and Enum.Parse matches
                // it with case sensitivity, so "SelfService" parses and "selfservice" does not.
                SELFSERVICE_FEATURE currentFeature = (SELFSERVICE_FEATURE)Enum.Parse(typeof(SELFSERVICE_FEATURE), feature);
                string deployMessage = string.Empty;

                // Only SelfService has a removal step. Any other member prints the empty message
                // and the loop moves on.
                switch (currentFeature)
                {
                    case SELFSERVICE_FEATURE.SelfService:
                        if (!RemoveSelfServiceWebsiteSettings(out deployMessage))
                        {
                            Console.WriteLine(deployMessage);
                            // The first failed removal ends the loop, so features later in the
                            // list are left as they are.
                            return 1;
                        }
                        break;
                    default:
                        break;
                }

                // Printed after each successful removal. For SelfService this is the message
                // returned by RemoveSelfServiceWebsiteConfiguration.
                Console.WriteLine(deployMessage);
            }

            // Zero is returned only when every listed feature got through the switch without a
            // failure.
            return 0;
        }

        /// <summary>
        /// Configure the Self-Service in Console Mode.
        /// </summary>
        /// <param name="configPropertyFile">File name of configuration.</param>
        /// <returns>An integer value.</returns>
        public static int ConfigureSelfServiceInConsoleMode(string configPropertyFile)
        {
            // Stays true unless the chosen website already hosts one of the vCAC applications, in
            // which case certificate creation and binding are skipped. Exit codes: 0 for success
            // or when no feature is installed, 5560 for a failed binding, and 1 for every other
            // failure.
            bool createIisBindings = true;
            string configurationInformationHeader = string.Format(CultureInfo.CurrentCulture, SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationLoggingHeaderTemplate"), DateTime.Now.ToString(SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationWizardLogEntryTemplate"), CultureInfo.CurrentCulture));
            if (selfServiceLogger != null)
            {
                selfServiceLogger.LogConfigurationMessage(configurationInformationHeader);
            }

            Console.WriteLine(SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationRunInConsoleModeText"));
            // A missing property file returns 1. This check comes before the feature check, so a
            // wrong path is reported even on a machine with nothing to configure.
            if (!File.Exists(configPropertyFile))
            {
                Console.WriteLine(string.Format(CultureInfo.CurrentCulture, SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationConsoleNotExistPropertyFileTemplate"), configPropertyFile));
                return 1;
            }

            string installConfigFileName = configPropertyFile;

            // Having no installed feature is not treated as an error: the method prints a note and
            // returns 0.
            if (SelfServiceConfigurationProperties.InstalledFeatureCount() == 0)
            {
                Console.WriteLine(SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationConsoleNoFeatureDetectedText"));
                return 0;
            }

            Console.WriteLine(SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationFeatureInstalledText"));
            // The detected features are printed on one line, joined by the comma string from
            // resources.
            Console.WriteLine(string.Join(SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationCommaString"), SelfServiceConfigurationProperties.GetInstalledFeatureStringList().ToArray()));
            Console.WriteLine(Environment.NewLine);

            try
            {
                string consoleConfigurationErrorMessage;
                SelfServiceConfigurationProperties.LoadConfigurationProperties();

                // Makes the website check below run only once. It runs after the first feature
                // whose file read leaves a WebsiteName property in the store.
                bool canContinue = false;
                foreach (SELFSERVICE_FEATURE feature in SelfServiceConfigurationProperties.GetInstalledFeatureList())
                {
                    // First pass: every installed feature reads its values from the file, and the
                    // first one that fails returns 1. On success the same out text is logged as
                    // information.
                    if (!SelfServiceConfigurationProperties.InitializeConfigProperties(installConfigFileName, feature, out consoleConfigurationErrorMessage))
                    {
                        Console.WriteLine(consoleConfigurationErrorMessage);
                        if (selfServiceLogger != null)
                        {
                            selfServiceLogger.LogConfigurationMessage(consoleConfigurationErrorMessage, CONFIG_OUTPUT_TYPE.ERROR);
                        }

                        return 1;
                    }

                    if (selfServiceLogger != null)
                    {
                        selfServiceLogger.LogConfigurationMessage(consoleConfigurationErrorMessage, CONFIG_OUTPUT_TYPE.INFORMATION);
                    }

                    if (SelfServiceConfigurationProperties.ContainsPropertyKey(SELFSERVICE_PROPERTY.WebsiteName) && !canContinue)
                    {
                        // The website named in the file must be one of the sites that IIS reports,
                        // compared without regard to case, so "default web site" matches "Default
                        // Web Site".
                        bool isIis7Installed = InternetInformationServiceHelpers.IsIis7Installed(ConfigurationManager.AppSettings["IisInstallRootKey"], "MajorVersion");
                        List<string> webSites = InternetInformationServiceHelpers.GetAvailableWebsites(isIis7Installed);
                        if (!webSites.Exists(element => element.Equals(SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.WebsiteName), StringComparison.OrdinalIgnoreCase)))
                        {
                            string invalidWebsiteStatus = string.Format(CultureInfo.CurrentCulture, SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationNotExistWebsiteTemplate"), SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.WebsiteName));
                            Console.WriteLine(invalidWebsiteStatus);
                            if (selfServiceLogger != null)
                            {
                                selfServiceLogger.LogConfigurationMessage(invalidWebsiteStatus, CONFIG_OUTPUT_TYPE.ERROR);
                            }

                            return 1;
                        }

                        canContinue = true;
                    }
                }

                // Second pass: it starts only after every feature has read its values, so
                // validation sees the complete property set. The first feature that fails
                // validation returns 1.
                foreach (SELFSERVICE_FEATURE feature in SelfServiceConfigurationProperties.GetInstalledFeatureList())
                {
                    if (!SelfServiceConfigurationProperties.ValidatedConfigPropertyValues(feature, out consoleConfigurationErrorMessage))
                    {
                        Console.WriteLine(consoleConfigurationErrorMessage);
                        if (selfServiceLogger != null)
                        {
                            selfServiceLogger.LogConfigurationMessage(consoleConfigurationErrorMessage, CONFIG_OUTPUT_TYPE.ERROR);
                        }

                        return 1;
                    }
                }

                if (SelfServiceConfigurationProperties.ContainsFeatureKey(SELFSERVICE_FEATURE.SelfService))
                {
                    // The same three names as in
                    // WebSiteAvailableSiteComboBox_SelectedIndexChanged, and the two lists have to
                    // stay alike. If any of them already exists under the website, the site is
                    // treated as bound and no certificate work is done.
                    List<string> virtualApplications = new List<string>
                                                           {
                                                               "vCAC", 
                                                               "vCACReports", 
                                                               "Repository"
                                                           };
                    string websiteName = SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.WebsiteName);
                    // The port comes from the property file, or from the InitializeCommonData
                    // default if the file doesn't set it, and it is the port used for the binding.
                    string portWithoutCertificateToBind = SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.HttpsPort);
                    foreach (string applicationName in virtualApplications)
                    {
                        // The first application found ends the search. The out message from the
                        // check is not used.
                        if (InternetInformationServiceHelpers.IsVirtualApplicationPresent(websiteName, applicationName, out consoleConfigurationErrorMessage))
                        {
                            createIisBindings = false;
                            break;
                        }
                    }

                    // Trimmed, so a name made only of spaces counts as empty and forces a new
                    // self-signed certificate.
                    string certficatePropertyValue = SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.CertificateFriendlyName).Trim();
                    bool forceGenerateCertificate = false;
                    if (string.IsNullOrEmpty(certficatePropertyValue))
                    {
                        forceGenerateCertificate = true;
                    }

                    if (createIisBindings)
                    {
                        string certificateFriendlyName = string.Empty;
                        // The new certificate's name is the resource friendly-name prefix, a dash
                        // and the current time in the resource format. The machine's fully
                        // qualified host name becomes its host.
                        string netBiosName = string.Format(CultureInfo.CurrentCulture, "{0}-{1}", SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationWizardCertificateFriendlyName"), DateTime.Now.ToString(SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationWizardDateTimeStringFormatTemplate"), CultureInfo.CurrentCulture));
                        string hostNameFqdn = CommonUtilities.GetFQDNHostName();
                        X509Certificate2 certificate = null;

                        if (forceGenerateCertificate)
                        {
                            int certBitLength;
                            // A missing or unparsable CertKeyBitLength falls back to 4096 bits,
                            // and a missing or unparsable CertValidToInYear falls back to 1.
                            // WebSiteGenerateCertificateButton_Click uses the same two fallbacks.
                            if (!CommonUtilities.ConvertStringToNumber(ConfigurationManager.AppSettings["CertKeyBitLength"], out certBitLength))
                            {
                                certBitLength = 4096;
                            }

                            int certifcateValidTo;
                            if (!CommonUtilities.ConvertStringToNumber(ConfigurationManager.AppSettings["CertValidToInYear"], out certifcateValidTo))
                            {
                                certifcateValidTo = 1;
                            }
                            
                            // When generation fails, the certificate is null and the out argument
                            // holds the error text, which is logged before the method returns 1.
                            certificate = GenerateCertificate.SelfSigned(netBiosName, hostNameFqdn, certBitLength, certifcateValidTo, out certificateFriendlyName);

                            if (certificate == null)
                            {
                                if (selfServiceLogger != null)
                                {
                                    selfServiceLogger.LogConfigurationMessage(certificateFriendlyName, CONFIG_OUTPUT_TYPE.ERROR);
                                }

                                return 1;
                            }
                        }
                        else
                        {
                            // With a name given, the certificate is looked up in the store by that
                            // name. If it isn't found, the method returns 1.
                            certificate = InternetInformationServiceHelpers.GetCertificateFromStore(certficatePropertyValue);

                            if (certificate == null)
                            {
                                if (selfServiceLogger != null)
                                {
                                    selfServiceLogger.LogConfigurationMessage(certificateFriendlyName, CONFIG_OUTPUT_TYPE.ERROR);
                                }

                                return 1;
                            }
                        }

                        // A failed binding returns 5560 instead of 1, so a caller can tell this
                        // step apart from other failures. The out text is printed and logged.
                        if (!InternetInformationServiceHelpers.ConfigureIisBinding(websiteName, certificate, portWithoutCertificateToBind, out certificateFriendlyName, selfServiceLogger, null))
                        {
                            Console.WriteLine(SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationConsoleFailedIisBindingText"));
                            Console.WriteLine(certificateFriendlyName);
                            if (selfServiceLogger != null)
                            {
                                selfServiceLogger.LogConfigurationMessage(certificateFriendlyName, CONFIG_OUTPUT_TYPE.ERROR);
                            }

                            return 5560;
                        }

                        if (selfServiceLogger != null)
                        {
                            selfServiceLogger.LogConfigurationMessage(certificateFriendlyName, CONFIG_OUTPUT_TYPE.INFORMATION);
                        }
                    }
                    else
                    {
                        // The skip is only logged, not printed to the console.
                        selfServiceLogger.LogConfigurationMessage(SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationConsoleSkippedGenerationCertificateAndBindingText"), CONFIG_OUTPUT_TYPE.INFORMATION);
                    }

                    // Null stands for the progress store here, because no form is running. Results
                    // reach the user only through the console lines and the logger.
                    if (ConfigureSelfServiceWebsite(null, out consoleConfigurationErrorMessage))
                    {
                        Console.WriteLine(SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationConsoleCompleteWebsiteConfigurationText"));
                        if (selfServiceLogger != null)
                        {
                            selfServiceLogger.LogConfigurationMessage(consoleConfigurationErrorMessage, CONFIG_OUTPUT_TYPE.INFORMATION);
                        }
                    }
                    else
                    {
                        Console.WriteLine(SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationConsoleFailedWebsiteConfigurationText"));
                        Console.WriteLine(consoleConfigurationErrorMessage);
                        if (selfServiceLogger != null)
                        {
                            selfServiceLogger.LogConfigurationMessage(consoleConfigurationErrorMessage, CONFIG_OUTPUT_TYPE.ERROR);
                        }

                        return 1;
                    }

                    // Verbose is true, but with no configHelper each output line of sqlcmd and
                    // RepoUtil goes only to the logger.
                    if (RunSqlRepoUtilCommand(true, selfServiceLogger, null))
                    {
                        Console.WriteLine(SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationWizardCompletedText"));
                    }
                    else
                    {
                        // RunSqlRepoUtilCommand has logged why the step failed.
                        Console.WriteLine(SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationFailedConfigurationText"));
                        return 1;
                    }
                }
            }
            catch (ArgumentNullException exp)
            {
                Console.WriteLine(SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationFailedConfigurationText"));
                Console.WriteLine(string.Format(CultureInfo.CurrentCulture, SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationExceptionConfigurationTemplate"), exp.Message));

                if (selfServiceLogger != null)
                {
                    selfServiceLogger.LogConfigurationMessage(exp.Message, CONFIG_OUTPUT_TYPE.ERROR);
                }

                return 1;
            }
            catch (VcacConfigurationException exp)
            {
                Console.WriteLine(SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationFailedConfigurationText"));
                Console.WriteLine(string.Format(CultureInfo.CurrentCulture, SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationExceptionConfigurationTemplate"), exp.Message));

                if (selfServiceLogger != null)
                {
                    selfServiceLogger.LogConfigurationMessage(exp.Message, CONFIG_OUTPUT_TYPE.ERROR);
                }

                return 1;
            }

            // Also reached when SelfService is not among the installed features, because that
            // whole branch is then skipped.
            Console.WriteLine(Environment.NewLine);
            Console.WriteLine(SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationCompleteConfigurationText"));

            if (selfServiceLogger != null)
            {
                // The footer, stamped with the completion time, goes only to the log, not to the
                // console.
                string configurationInformationFooter = string.Format(CultureInfo.CurrentCulture, SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationLoggingFooterTemplate"), DateTime.Now.ToString(SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationWizardLogEntryTemplate"), CultureInfo.CurrentCulture));

                selfServiceLogger.LogConfigurationMessage(configurationInformationFooter);
                selfServiceLogger.LogConfigurationMessage(SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationCompleteConfigurationText"), CONFIG_OUTPUT_TYPE.INFORMATION);
            }

            return 0;
        }

        /// <summary>
        /// Win32 SendMessage. WriteToTextBox is its only user.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.SysUInt)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wparam, IntPtr lparam);

        /// <summary>
        /// Configure self-service website.
        /// </summary>
        /// <param name="configHelper">The ConfigurationStatusHelper instance.</param>
        /// <param name="deployMessage">The deploy message.</param>
        /// <returns>The boolean value whether the Self-Service Website is configured successfully.</returns>
        private static bool ConfigureSelfServiceWebsite(ConfigurationStatusHelpers configHelper, out string deployMessage)
        {
            // Resource names of the three files that the later steps edit.
            string globalAsaxFilename = SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationGlobalAsaxFileName");
            string webConfigFilename = SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationWebConfigurationFileName");
            string repoUtilConfigFilename = SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationRepoUtilExeConfigurationFileName");

            // Grant service user access to IIS7 metabase
            if (!InternetInformationServiceHelpers.GrantServiceUserIisAccess(SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.ServiceUserName), out deployMessage, selfServiceLogger, configHelper, false))
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(deployMessage);
                }
            }

            // Configure application pool for vCAC
            if (InternetInformationServiceHelpers.ConfigureApplicationPool(SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.WebsiteAppPoolName), SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.ServiceUserName), SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.ServiceUserPassword), out deployMessage, selfServiceLogger, configHelper))
            {
                // Configure virtual application under existing website
                if (InternetInformationServiceHelpers.ConfigureVirtualApplication(SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.WebsiteName), SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.WebsiteAppName), SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.WebsiteAppPoolName), SelfServiceConfigurationProperties.GetInstalledFeatureValue(SELFSERVICE_FEATURE.SelfService), globalAsaxFilename, out deployMessage, selfServiceLogger, configHelper))
                {
                    // Edits the web.config in the install root. It writes in the log directory,
                    // the Model Manager host, and the suppress flag converted back from its stored
                    // text.
                    if (InternetInformationServiceHelpers.ConfigureSelfServicePortalConfigFile(SelfServiceConfigurationProperties.GetInstalledFeatureValue(SELFSERVICE_FEATURE.SelfService), SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.SelfServiceLogDirectory), webConfigFilename, SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.VcacHostName), CommonUtilities.ConvertStringToBoolean(SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.SuppressCertificateMismatch)), out deployMessage, selfServiceLogger, configHelper))
                    {
                        // RepoUtil's config file is in ConfigTool\Data, the same directory from
                        // which RunSqlRepoUtilCommand runs RepoUtil and sqlcmd.
                        if (InternetInformationServiceHelpers.ConfigureRepoUtilConfigFile(Path.Combine(SelfServiceConfigurationProperties.GetInstalledFeatureValue(SELFSERVICE_FEATURE.SelfService), @"ConfigTool\Data"), repoUtilConfigFilename, SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.VcacHostName), out deployMessage, selfServiceLogger, configHelper))
                        {
                            // The registry is written only after all the IIS and file steps have
                            // succeeded. ConfiguredStatus 1 is the value SearchInstalledFeatures
                            // checks for, so after this the feature is no longer detected as
                            // needing configuration.
                            CommonUtilities.SetRegistryValue(
                                        Microsoft.Win32.RegistryHive.LocalMachine,
                                        Path.Combine(ConfigurationManager.AppSettings["SelfServiceInstallRootKey"], Enum.GetName(typeof(SELFSERVICE_FEATURE), SELFSERVICE_FEATURE.SelfService)),
                                        "ConfiguredStatus",
                                        1,
                                        Microsoft.Win32.RegistryValueKind.DWord);

                            // The website name and the HTTPS port are recorded under the same key
                            // as the status.
                            CommonUtilities.SetRegistryValue(
                                        Microsoft.Win32.RegistryHive.LocalMachine,
                                        Path.Combine(ConfigurationManager.AppSettings["SelfServiceInstallRootKey"], Enum.GetName(typeof(SELFSERVICE_FEATURE), SELFSERVICE_FEATURE.SelfService)),
                                        "WebsiteName",
                                        SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.WebsiteName),
                                        Microsoft.Win32.RegistryValueKind.String);
                            CommonUtilities.SetRegistryValue(
                                        Microsoft.Win32.RegistryHive.LocalMachine,
                                        Path.Combine(ConfigurationManager.AppSettings["SelfServiceInstallRootKey"], Enum.GetName(typeof(SELFSERVICE_FEATURE), SELFSERVICE_FEATURE.SelfService)),
                                        "HttpsPort",
                                        SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.HttpsPort),
                                        Microsoft.Win32.RegistryValueKind.String);
                            // The return values of the registry writes are not checked. Only the
                            // IIS and file steps decide the result.
                            return true;
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Run SQL repo util command.
        /// </summary>
        /// <param name="verbose">The boolean value whether to show verbose information.</param>
        /// <param name="logger">The VcacLogger instance.</param>
        /// <param name="configHelper">The ConfigurationStatusHelpers instance.</param>
        /// <returns>The boolean value whether SQL repo util command successfully executed.</returns>
        private static bool RunSqlRepoUtilCommand(bool verbose, VcacLogger logger, ConfigurationStatusHelpers configHelper)
        {
            try
            {
                // Convert.ToBoolean accepts only "True" or "False", in any case and with
                // surrounding spaces, and treats null as false. The stored flag comes from the
                // TrueFlagValue and FalseFlagValue resources, so those strings must parse this
                // way.
                bool databaseInfoUseIntegratedSecurity = Convert.ToBoolean(SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.DatabaseInfoUseIntegratedSecurity), CultureInfo.InvariantCulture);
                string databaseInfoInstance = SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.DatabaseInfoInstance);
                string databaseInfoDataBaseName = SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.DatabaseInfoDatabaseName);
                string databaseInfoUserName = SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.DatabaseInfoUserName);
                string databaseInfoUserPassword = SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.DatabaseInfoPassword);

                string vcacPortalDir = Path.Combine(SelfServiceConfigurationProperties.GetInstalledFeatureValue(SELFSERVICE_FEATURE.SelfService), @"ConfigTool\Data");
                string vcacHostName = SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.VcacHostName);
                // RepoUtil and the repository checks run under the Model Manager admin account,
                // not the service account. Its DOMAIN\USER text is split by GetDomainUser and
                // GetDomainName for the Domain and UserName fields of the process start.
                string serviceUserNameWithDomain = SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.UserHostAdminName);
                string serviceUserNameWithoutDomain = CommonUtilities.GetDomainUser(serviceUserNameWithDomain);
                string serviceUserDomain = CommonUtilities.GetDomainName(serviceUserNameWithDomain);
                string serviceUserPassword = SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.UserHostAdminPassword);
                // For a host entered as mm01:8443, the host:port text goes straight into the
                // endpoint between the scheme and the path.
                string modelManagerWebHttpsAddress = string.Format(CultureInfo.InvariantCulture, RepoMetaModelHttpsAddress, vcacHostName);

                string strCmdText;
                // Starts as false, so a query that finds no Profiles table leads to running both
                // scripts.
                bool isProfileModelDatabaseDeployed = false;

                SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder();
                // The null fallbacks are needed because SqlConnectionStringBuilder rejects null
                // property values.
                connectionStringBuilder.DataSource = databaseInfoInstance ?? string.Empty;
                connectionStringBuilder.InitialCatalog = databaseInfoDataBaseName ?? string.Empty;

                // strCmdText holds the credentials for the command-line tools. It is empty with
                // integrated security; otherwise it is " -U user -P password" with a leading
                // space, for example " -U sa -P pw".
                if (databaseInfoUseIntegratedSecurity)
                {
                    connectionStringBuilder.IntegratedSecurity = true;
                    strCmdText = string.Empty;
                }
                else
                {
                    connectionStringBuilder.UserID = databaseInfoUserName ?? string.Empty;
                    connectionStringBuilder.Password = databaseInfoUserPassword ?? string.Empty;
                    strCmdText = string.Format(
                        CultureInfo.InvariantCulture,
                        " -U {0} -P {1}",
                        databaseInfoUserName,
                        databaseInfoUserPassword);
                }

                // The check connection uses the same instance, database and credentials that the
                // tools receive.
                string connectionString = connectionStringBuilder.ConnectionString;

                try
                {
                    using (SqlConnection conn = new SqlConnection(connectionString))
                    {
                        conn.Open();
                        using (SqlCommand cmd = new SqlCommand(ProfilesTableQuery, conn))
                        {
                            // When no table matches there is no row, so the value doesn't compare
                            // equal to "Profiles" and the scripts run.
                            object cmdResult = cmd.ExecuteScalar();
                            string databaseItemName = SQLServerHelpers.ConvertFromDBValue<string>(cmdResult);

                            if (string.Compare(databaseItemName, @"Profiles", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                isProfileModelDatabaseDeployed = true;
                            }
                        }
                    }
                }
                catch (SqlException exp)
                {
                    if (configHelper != null)
                    {
                        configHelper.PushMessage(exp.Message);
                    }

                    logger.LogConfigurationMessage(exp.Message, CONFIG_OUTPUT_TYPE.ERROR);

                    return false;
                }

                // When Profiles already exists, both scripts are skipped, so running again against
                // a deployed database goes straight to the assembly steps.
                if (!isProfileModelDatabaseDeployed)
                {
                    foreach (string file in SelfServicePortalSqlFileNames)
                    {
                        using (Process cmdDbProcess = new Process())
                        {
                            // sqlcmd.exe is taken from ConfigTool\Data, not from the system path.
                            cmdDbProcess.StartInfo.FileName = Path.Combine(vcacPortalDir, "sqlcmd.exe");
                            cmdDbProcess.StartInfo.LoadUserProfile = true;
                            cmdDbProcess.StartInfo.UseShellExecute = false;
                            cmdDbProcess.StartInfo.CreateNoWindow = true;
                            cmdDbProcess.StartInfo.RedirectStandardOutput = true;
                            // Example: -S "db01"  -U sa -P pw -d "vcac" -i
                            // "<dir>\ProfileModelEntities.sql" -v DBName="vcac" -b. The database
                            // name is given both as -d and as the DBName scripting variable, and
                            // -b makes sqlcmd exit with a non-zero code on an SQL error, which the
                            // exit-code check below relies on.
                            cmdDbProcess.StartInfo.Arguments = string.Format(
                                    CultureInfo.InvariantCulture,
                                    "-S \"{0}\" {1} -d \"{2}\" -i \"{3}\" -v DBName=\"{4}\" -b",
                                    databaseInfoInstance,
                                    strCmdText,
                                    databaseInfoDataBaseName,
                                    Path.Combine(vcacPortalDir, file),
                                    databaseInfoDataBaseName);

                            CommonUtilities.NotifyTroubleshooter(cmdDbProcess, logger);
                            cmdDbProcess.Start();

                            // Reading standard output to the end drains the redirected pipe, so
                            // the child cannot stall on a full buffer. ExitCode is read only after
                            // output ends and the process has exited.
                            while (!cmdDbProcess.StandardOutput.EndOfStream)
                            {
                                string outputMessage = cmdDbProcess.StandardOutput.ReadLine();
                                // The masking is applied before the line is queued or logged, so
                                // neither the log box nor the log file gets the unmasked text.
                                CommonUtilities.SearchAndReplace(SearchPattern, ref outputMessage, SeplacedString, System.Text.RegularExpressions.RegexOptions.Singleline);

                                // Output lines reach the log box only in verbose mode with a store
                                // present. The log file gets every line either way.
                                if (verbose && (configHelper != null))
                                {
                                    configHelper.PushMessage(outputMessage);
                                }

                                logger.LogConfigurationMessage(outputMessage, CONFIG_OUTPUT_TYPE.INFORMATION);
                            }

                            cmdDbProcess.WaitForExit();
                            int processExitCode = cmdDbProcess.ExitCode;
                            // A non-zero exit ends the method at this script, so the seed data
                            // script never runs after a failed entities script.
                            if (processExitCode != 0)
                            {
                                if (configHelper != null)
                                {
                                    configHelper.PushMessage(SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationWizardFailedDeployingProfilesTableText"));
                                }

                                logger.LogConfigurationMessage(SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationWizardFailedDeployingProfilesTableText"), CONFIG_OUTPUT_TYPE.INFORMATION);

                                return false;
                            }

                            if (configHelper != null)
                            {
                                configHelper.PushMessage(SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationWizardCompleteDeployingProfilesTableText"));
                            }

                            logger.LogConfigurationMessage(SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationWizardCompleteDeployingProfilesTableText"), CONFIG_OUTPUT_TYPE.INFORMATION);
                        }
                    }
                }

                // RepoUtil takes lower-case flags, so " -U sa -P pw" becomes " -u sa -p pw". An
                // empty value stays empty for integrated security.
                strCmdText = string.IsNullOrEmpty(strCmdText) ? string.Empty : strCmdText.Replace("-U", "-u").Replace("-P", "-p");

                foreach (string assemblyFile in SelfServicePortalAssemblyFileNames)
                {
                    // The installed check queries the repository endpoint with the admin account.
                    // If removing an installed copy fails, the method returns false before
                    // anything is installed.
                    if (ModelManagerDeploymentHelpers.IsRepositoryAssemblyInstalled(modelManagerWebHttpsAddress, assemblyFile, serviceUserNameWithDomain, serviceUserPassword))
                    {
                        string reposityAssemblyIsInstalled = string.Format(CultureInfo.CurrentCulture, SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationWizardDeployRepositoryAssemblyExistTemplate"), assemblyFile);
                        if (configHelper != null)
                        {
                            configHelper.PushMessage(reposityAssemblyIsInstalled);
                        }

                        logger.LogConfigurationMessage(reposityAssemblyIsInstalled, CONFIG_OUTPUT_TYPE.INFORMATION);

                        if (!ModelManagerDeploymentHelpers.RemoveRepositoryAssembly(vcacPortalDir, assemblyFile, serviceUserNameWithDomain, serviceUserPassword, logger, configHelper, false))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // A missing assembly is only logged, not queued, and installation goes
                        // ahead.
                        string reposityAssemblyNotExist = string.Format(CultureInfo.CurrentCulture, SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationWizardDeployRepositoryAssemblyNotExistTemplate"), assemblyFile);

                        logger.LogConfigurationMessage(reposityAssemblyNotExist, CONFIG_OUTPUT_TYPE.INFORMATION);
                    }

                    using (Process cmdRepoUtilProcess = new Process())
                    {
                        // RepoUtil.exe runs from ConfigTool\Data with that directory as its
                        // working directory, under the admin account. UseShellExecute must be
                        // false both to redirect output and to start the process with a domain,
                        // user name and password.
                        cmdRepoUtilProcess.StartInfo.FileName = Path.Combine(vcacPortalDir, "RepoUtil.exe");
                        cmdRepoUtilProcess.StartInfo.LoadUserProfile = true;
                        cmdRepoUtilProcess.StartInfo.UseShellExecute = false;
                        cmdRepoUtilProcess.StartInfo.CreateNoWindow = true;
                        cmdRepoUtilProcess.StartInfo.RedirectStandardOutput = true;
                        cmdRepoUtilProcess.StartInfo.Domain = serviceUserDomain;
                        cmdRepoUtilProcess.StartInfo.UserName = serviceUserNameWithoutDomain;
                        // ProcessStartInfo.Password needs a SecureString, so the stored text
                        // password is converted.
                        cmdRepoUtilProcess.StartInfo.Password = CommonUtilities.StringToSecureString(serviceUserPassword);
                        cmdRepoUtilProcess.StartInfo.WorkingDirectory = vcacPortalDir;
                        // Default arguments for an assembly that is not the model, for example
                        // Assembly-Install -f "<dir>\WellaNor.ProfileModel.Client.dll" -v.
                        cmdRepoUtilProcess.StartInfo.Arguments = string.Format(
                                CultureInfo.InvariantCulture,
                                @"Assembly-Install -f ""{0}"" -v",
                                Path.Combine(vcacPortalDir, assemblyFile));

                        // The dots in the pattern are unescaped and the match is a substring
                        // match. "WellaNor.ProfileModel.dll" matches and gets Model-Install.
                        // "WellaNor.ProfileModel.Client.dll" does not, because ".Client" sits
                        // where the pattern expects "dll", so it keeps the plain Assembly-Install
                        // arguments. Renaming either entry in SelfServicePortalAssemblyFileNames
                        // changes which one is treated as the model.
                        System.Text.RegularExpressions.Match profileModelDllMatching = System.Text.RegularExpressions.Regex.Match(assemblyFile, @"WellaNor.ProfileModel.dll", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        if (profileModelDllMatching.Success)
                        {
                            // Example: Model-Install -f "<dir>\WellaNor.ProfileModel.dll" -s
                            // "db01" -d "vcac" -u sa -p pw -c
                            // "<dir>\ProfileModelSecurityConfig.xml" -v. With integrated security
                            // the credential part is empty.
                            cmdRepoUtilProcess.StartInfo.Arguments = string.Format(
                                CultureInfo.InvariantCulture,
                                @"Model-Install -f ""{0}"" -s ""{1}"" -d ""{2}"" {3} -c ""{4}"" -v",
                                Path.Combine(vcacPortalDir, assemblyFile),
                                databaseInfoInstance,
                                databaseInfoDataBaseName,
                                strCmdText,
                                Path.Combine(vcacPortalDir, ProfileModelSecurityConfig));
                        }

                        CommonUtilities.NotifyTroubleshooter(cmdRepoUtilProcess, logger);
                        cmdRepoUtilProcess.Start();

                        // As in the sqlcmd loop, output is read to its end before WaitForExit and
                        // ExitCode are used. These lines are logged without masking.
                        while (!cmdRepoUtilProcess.StandardOutput.EndOfStream)
                        {
                            string outputMessage = cmdRepoUtilProcess.StandardOutput.ReadLine();
                            if (verbose && (configHelper != null))
                            {
                                configHelper.PushMessage(outputMessage);
                            }

                            logger.LogConfigurationMessage(outputMessage, CONFIG_OUTPUT_TYPE.INFORMATION);
                        }

                        cmdRepoUtilProcess.WaitForExit();
                        int processExitCode = cmdRepoUtilProcess.ExitCode;
                        // A non-zero exit returns false at once, so any assembly later in the list
                        // is not processed.
                        if (processExitCode != 0)
                        {
                            string failedDeployingRepository = string.Format(CultureInfo.CurrentCulture, SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationWizardFailedDeployingRepositoryAssemblyTemplate"), assemblyFile);
                            if (configHelper != null)
                            {
                                configHelper.PushMessage(failedDeployingRepository);
                            }

                            logger.LogConfigurationMessage(failedDeployingRepository, CONFIG_OUTPUT_TYPE.ERROR);

                            return false;
                        }

                        string completeDeployingRepository = string.Format(CultureInfo.CurrentCulture, SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationWizardCompleteDeployingRepositoryAssemblyTemplate"), assemblyFile);
                        if (configHelper != null)
                        {
                            configHelper.PushMessage(completeDeployingRepository);
                        }

                        logger.LogConfigurationMessage(completeDeployingRepository, CONFIG_OUTPUT_TYPE.INFORMATION);
                    }
                }
            }
            catch (System.ComponentModel.Win32Exception exp)
            {
                if (configHelper != null)
                {
                    configHelper.PushMessage(exp.Message);
                }

                logger.LogConfigurationMessage(exp.Message, CONFIG_OUTPUT_TYPE.ERROR);

                return false;
            }

            // True only when the database check and every script and assembly step have passed.
            return true;
        }

        /// <summary>
        /// Removes the self service website settings.
        /// </summary>
        /// <param name="deployMessage">
        /// The deploy message.
        /// </param>
        /// <returns>
        /// The boolean value whether the self service portal website setting is successfully removed.
        /// </returns>
        private static bool RemoveSelfServiceWebsiteSettings(out string deployMessage)
        {
            // The console removal path is the only caller shown.
            return InternetInformationServiceHelpers.RemoveSelfServiceWebsiteConfiguration(out deployMessage);
        }

        private void InitializeUIData()
        {
            // Only an installed feature has a stored log directory. It becomes both the box text
            // and the value that the default-location checkbox restores.
            if (SelfServiceConfigurationProperties.ContainsFeatureKey(SELFSERVICE_FEATURE.SelfService))
            {
                webSiteLogDirectoryTextBox.Text = SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.SelfServiceLogDirectory);
                webSiteDefaultLogPath = SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.SelfServiceLogDirectory);
            }
        }

        /// <summary>
        /// Initializes the controls.
        /// </summary>
        private void InitializeControls()
        {
            // The designer leaves this box unchecked, so this line raises
            // WebSiteFilterByFriendlyNameCheckBox_CheckedChanged, which sets the caption and fills
            // the certificate list through the refresh handler.
            webSiteFilterByFriendlyNameCheckBox.Checked = true;
            // Raises the default-location handler, which locks the log box and the browse button.
            // InitializeUIData fills in the path afterwards.
            webSiteDefaultLogLocationCheckBox.Checked = true;
            // Created here rather than in InitializeComponent. The browse handler reuses this one
            // instance.
            webSiteLogFolderBrowserDialog = new FolderBrowserDialog();

            // Raises the Windows-authentication handler, which clears and disables the SQL user
            // fields, so the database page opens in Windows-authentication mode.
            databaseInformationUseWindowsAuthenticationCheckBox.Checked = true;
            databaseInformationUseWindowsAuthenticationHelpLabel.Text = SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationWindowsIdentityDatabaseInformationHelpText");
            bool isIis7Installed = InternetInformationServiceHelpers.IsIis7Installed(ConfigurationManager.AppSettings["IisInstallRootKey"], "MajorVersion");
            // Binding a non-empty list selects its first site and raises SelectedIndexChanged, so
            // certificateBindingFlag is set for that site before the page is first shown.
            webSiteAvailableSiteComboBox.DataSource = InternetInformationServiceHelpers.GetAvailableWebsites(isIis7Installed);
            // Lists certificates the same way the refresh button does when the friendly-name
            // filter is checked.
            webSiteAvailableCertificateComboBox.DataSource = InternetInformationServiceHelpers.GetAvailableCertificates(true);

            // Read-only because these names come from resources. The wizard never reads them back;
            // the code uses the stored properties instead.
            webSiteSelfServiceAppNameTextBox.ReadOnly = true;
            webSiteSelfServicePoolNameTextBox.ReadOnly = true;
            webSiteSelfServiceAppNameTextBox.Text = SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationWebsiteName");
            webSiteSelfServicePoolNameTextBox.Text = SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationWebsiteApplicationPoolName");
        }

        /// <summary>
        /// Initializes the custom components.
        /// </summary>
        private void InitializeCustomComponents()
        {
            // With nothing installed, the start page shows the no-feature text and hides the
            // feature name.
            if (SelfServiceConfigurationProperties.InstalledFeatureCount() == 0)
            {
                startPageLabel.Text = SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationConsoleNoFeaturedDetectedText");
                startPageFeatureNameLabel.Hide();
            }

            // Starting Y positions and tab indexes for the controls added below. Each row moves
            // the message position down by 20.
            int configuredFeatureYLocationCounter = 85;
            int configurationStatusLabelYLocationCounter = 110;
            int featureConfigureMessageYLocationCounter = 120;
            int startConfigurationTextYLocationCounter = 120;

            int configuredFeatureTabIndexCounter = 11;
            int configuredFeatureStatusTabIndexCounter = 10;

            this.configuredFeatureSelfServiceLabel = new Label();
            this.wizardPageStartConfiguration.Controls.Add(this.configuredFeatureSelfServiceLabel);

            this.configuredFeatureSelfServiceLabel.AutoSize = true;
            // The feature label at (50,120) and its status label at (330,120) share one row.
            this.configuredFeatureSelfServiceLabel.Location = new System.Drawing.Point(50, featureConfigureMessageYLocationCounter);
            this.configuredFeatureSelfServiceLabel.Name = SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationConfiguredFeatureSelfServiceLabel");
            this.configuredFeatureSelfServiceLabel.Size = new System.Drawing.Size(488, 16);
            this.configuredFeatureSelfServiceLabel.TabIndex = configuredFeatureTabIndexCounter;
            this.configuredFeatureSelfServiceLabel.Text = SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationFeatureSelfServiceConfigurationText");

            this.configuredFeatureSelfServiceStatusLabel = new Label();
            this.wizardPageStartConfiguration.Controls.Add(this.configuredFeatureSelfServiceStatusLabel);
            this.configuredFeatureSelfServiceStatusLabel.AutoSize = true;
            this.configuredFeatureSelfServiceStatusLabel.Location = new System.Drawing.Point(330, startConfigurationTextYLocationCounter);
            this.configuredFeatureSelfServiceStatusLabel.Name = SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationConfiguredFeatureSelfServiceStatusLabel");
            this.configuredFeatureSelfServiceStatusLabel.Size = new System.Drawing.Size(488, 16);
            this.configuredFeatureSelfServiceStatusLabel.TabIndex = configuredFeatureStatusTabIndexCounter;
            // The status starts as the not-configured text. ReportProgress calls in
            // DoConfigureWork replace it with configuring, completed or failed.
            this.configuredFeatureSelfServiceStatusLabel.Text = SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationNotConfiguredText");
            // After these increments the message row is at Y 140 and the status tab index is 11.
            configuredFeatureYLocationCounter += 20;
            configurationStatusLabelYLocationCounter += 30;
            featureConfigureMessageYLocationCounter += 20;
            startConfigurationTextYLocationCounter += 20;
            configuredFeatureTabIndexCounter++;
            configuredFeatureStatusTabIndexCounter++;

            this.featureConfiguredStatusLabel = new Label();
            this.wizardPageStartConfiguration.Controls.Add(this.featureConfiguredStatusLabel);
            this.featureConfiguredStatusLabel.AutoSize = true;
            // The details label sits at (50,140) with tab index 11, the same index as the feature
            // label.
            this.featureConfiguredStatusLabel.Location = new System.Drawing.Point(50, featureConfigureMessageYLocationCounter);
            this.featureConfiguredStatusLabel.Name = SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationFeatureConfiguredStatusLabel");
            this.featureConfiguredStatusLabel.Size = new System.Drawing.Size(102, 13);
            this.featureConfiguredStatusLabel.TabIndex = configuredFeatureStatusTabIndexCounter;
            this.featureConfiguredStatusLabel.Text = SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationFeatureConfigurationDetailsText");

            this.featureConfiguredStatusLogRichTextBox = new RichTextBox();
            this.wizardPageStartConfiguration.Controls.Add(this.featureConfiguredStatusLogRichTextBox);
            // The log box starts 25 pixels below the details label, at (50,165), and fills the
            // page height below that. With the 414-pixel page height set in InitializeComponent it
            // is 249 pixels high, with tab index 12.
            this.featureConfiguredStatusLogRichTextBox.Location = new System.Drawing.Point(50, featureConfigureMessageYLocationCounter + 25);
            this.featureConfiguredStatusLogRichTextBox.Name = SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationFeatureConfigurationStatusLogTextBox");
            this.featureConfiguredStatusLogRichTextBox.Size = new System.Drawing.Size(586, this.wizardPageStartConfiguration.Size.Height - (featureConfigureMessageYLocationCounter + 25));
            this.featureConfiguredStatusLogRichTextBox.TabIndex = configuredFeatureStatusTabIndexCounter + 1;
            this.featureConfiguredStatusLogRichTextBox.Text = string.Empty;
        }

        /// <summary>
        /// Writes the message to rich text box.
        /// </summary>
        /// <param name="message">
        /// The message.
        /// </param>
        private void WriteToTextBox(string message)
        {
            // Called from the progress worker thread, so Invoke runs the append on the UI thread
            // and blocks the worker until it finishes.
            this.Invoke(new Action(() =>
            {
                this.featureConfiguredStatusLogRichTextBox.AppendText(message + Environment.NewLine);
                // Sent after every append, so the newest line stays in view.
                SendMessage(this.featureConfiguredStatusLogRichTextBox.Handle, SendMessageScroll, (IntPtr)SendMessageBottom, IntPtr.Zero);
            }));
        }

        #region Event Handlers
        /// <summary>
        /// Wizard page website shows from next.
        /// </summary>
        /// <param name="sender">
        /// The parameter sender.
        /// </param>
        /// <param name="e">
        /// The parameter event.
        /// </param>
        private void WizardPageWebsite_ShowFromNext(object sender, EventArgs e)
        {
            // Shows the stored port: the InitializeCommonData default on the first visit, or the
            // last accepted value after the user goes back.
            webSiteHttpsPortTextBox.Text = SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.HttpsPort);

            // With no certificates the link is disabled. With certificates it is enabled only when
            // a binding is planned, and otherwise it keeps its current state.
            if (webSiteAvailableCertificateComboBox.Items.Count == 0)
            {
                webSiteViewCertLinkLabel.Enabled = false;
            }
            else if (certificateBindingFlag)
            {
                webSiteViewCertLinkLabel.Enabled = true;
            }

            // Next needs at least one site and one certificate, even when the chosen site needs no
            // binding.
            if (webSiteAvailableCertificateComboBox.Items.Count == 0 || webSiteAvailableSiteComboBox.Items.Count == 0)
            {
                selfServiceWizard.BtnNext.Enabled = false;
            }
            else
            {
                selfServiceWizard.BtnNext.Enabled = true;
            }
        }

        /// <summary>
        /// Wizard page website closes from next.
        /// </summary>
        /// <param name="sender">
        /// The parameter sender.
        /// </param>
        /// <param name="e">
        /// The event e.
        /// </param>
        private void WizardPageWebsite_CloseFromNext(object sender, Gui.Wizard.PageEventArgs e)
        {
            string errorMessage;
            string presenceMessage = string.Empty;
            string logLocationRequested = webSiteLogDirectoryTextBox.Text.Trim();
            string httpsWithoutCertificateBindPort = webSiteHttpsPortTextBox.Text.Trim();
            // Both lists are non-empty here, because ShowFromNext and the refresh handler disable
            // Next otherwise.
            string selectedWebsiteName = webSiteAvailableSiteComboBox.SelectedItem.ToString();
            string selectedCertificate = webSiteAvailableCertificateComboBox.SelectedItem.ToString();

            // The checks run in order and the first failure sets the message. The port checks
            // apply only when a binding is planned. An existing virtual application or pool with
            // the configured names, or a log path that fails the path or system-drive check,
            // always blocks the page.
            if (!CommonUtilities.IsValidPort(httpsWithoutCertificateBindPort) && certificateBindingFlag)
            {
                errorMessage = string.Format(CultureInfo.CurrentCulture, SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationInvalidSelectedPortTemplate"), httpsWithoutCertificateBindPort);
            }
            else
            {
                // IsPortBound is called on every path past the first check, but its result only
                // counts when certificateBindingFlag is set.
                bool isPortInUse = InternetInformationServiceHelpers.IsPortBound(httpsWithoutCertificateBindPort);
                if (isPortInUse && certificateBindingFlag)
                {
                    errorMessage = string.Format(CultureInfo.CurrentCulture, SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationBoundSelectedPortTemplate"), httpsWithoutCertificateBindPort);
                }
                else if (InternetInformationServiceHelpers.IsVirtualApplicationPresent(selectedWebsiteName, SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.WebsiteAppName), out presenceMessage))
                {
                    errorMessage = string.Format(CultureInfo.CurrentCulture, SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationVirtualApplicationExistsTemplate"), SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.WebsiteAppName));
                }
                else if (InternetInformationServiceHelpers.IsApplicationPoolPresent(SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.WebsiteAppPoolName), out presenceMessage))
                {
                    errorMessage = string.Format(CultureInfo.CurrentCulture, SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationApplicationPoolExistsTemplate"), SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.WebsiteAppPoolName));
                }
                else if (!CommonUtilities.IsValidPath(logLocationRequested) || !CommonUtilities.IsValidSystemDrive(logLocationRequested))
                {
                    errorMessage = SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationWizardInvalidWebsiteLogPathText");
                }
                else
                {
                    // Values are stored only after every check has passed, so a rejected page
                    // changes nothing in the store.
                    SelfServiceConfigurationProperties.AddInstallProperties(SELFSERVICE_PROPERTY.WebsiteName, selectedWebsiteName);
                    SelfServiceConfigurationProperties.AddInstallProperties(SELFSERVICE_PROPERTY.SelfServiceLogDirectory, webSiteLogDirectoryTextBox.Text.Trim());
                    SelfServiceConfigurationProperties.AddInstallProperties(SELFSERVICE_PROPERTY.HttpsPort, httpsWithoutCertificateBindPort);
                    SelfServiceConfigurationProperties.AddInstallProperties(SELFSERVICE_PROPERTY.CertificateFriendlyName, selectedCertificate);
                    // The checkbox state is stored as text through ConvertBooleanToString.
                    // ConfigureSelfServiceWebsite turns it back into a boolean with
                    // ConvertStringToBoolean.
                    if (webSiteSuppressCertificateMismatchCheckBox.Checked)
                    {
                        SelfServiceConfigurationProperties.AddInstallProperties(SELFSERVICE_PROPERTY.SuppressCertificateMismatch, CommonUtilities.ConvertBooleanToString(true));
                    }
                    else
                    {
                        SelfServiceConfigurationProperties.AddInstallProperties(SELFSERVICE_PROPERTY.SuppressCertificateMismatch, CommonUtilities.ConvertBooleanToString(false));
                    }

                    return;
                }
            }

            CommonUtilities.ShowWindowsMessageBox(errorMessage, MessageBoxIcon.Exclamation);
            // Setting e.Page to this page keeps the wizard here after the message box closes.
            e.Page = this.wizardPageWebsite;
        }

        /// <summary>
        /// Wizard page ready to configure shows from next.
        /// </summary>
        /// <param name="sender">
        /// The parameter sender.
        /// </param>
        /// <param name="e">
        /// The parameter event.
        /// </param>
        private void WizardPageReadyToConfigure_ShowFromNext(object sender, EventArgs e)
        {
            // The summary shows the service user and host name that the Model Manager page stored.
            this.readyToConfigureSelectedServiceUserNameText.Text = SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.ServiceUserName);
            this.readyToConfigureSelectedModelManagerWebHostnameText.Text = SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.VcacHostName);

            // On this page the Next button carries the configure caption, since leaving it starts
            // the work.
            this.selfServiceWizard.BtnNext.Text = SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationWizardConfigureText");
        }

        /// <summary>
        /// Self service wizard closes from cancel.
        /// </summary>
        /// <param name="sender">
        /// The parameter sender.
        /// </param>
        /// <param name="e">
        /// The parameter event.
        /// </param>
        private void SelfServiceWizard_CloseFromCancel(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Only a No answer cancels the close. Yes lets the wizard close.
            if (MessageBox.Show(this, SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationCancelSoftwareConfigurationQuestion"), SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationCancelSoftwareConfigurationQuestionTitle"), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Wizard page finish shows from next.
        /// </summary>
        /// <param name="sender">
        /// The parameter sender.
        /// </param>
        /// <param name="e">
        /// The parameter event.
        /// </param>
        private void WizardPageFinish_ShowFromNext(object sender, EventArgs e)
        {
            // On the finish page, Next finishes the wizard, and Back and Cancel are switched off.
            this.selfServiceWizard.NextEnabled = true;
            this.selfServiceWizard.BackEnabled = false;
            this.selfServiceWizard.CancelEnabled = false;
        }

        /// <summary>
        /// Wizard page ready to configure click event.
        /// </summary>
        /// <param name="sender">
        /// The parameter sender.
        /// </param>
        /// <param name="e">
        /// The event e.
        /// </param>
        private void WizardPageReadyToConfigure_Click(object sender, EventArgs e)
        {
            // Wired to the Ready page's CloseFromNext, so it runs when Configure is pressed,
            // before WizardPageStartConfiguration_ShowFromNext starts the workers. Fresh workers
            // are created each time, so going back and pressing Configure again never attaches the
            // handlers twice.
            backgroundWorkerConfigure = new System.ComponentModel.BackgroundWorker();
            backgroundWorkerProgress = new System.ComponentModel.BackgroundWorker();
            // DoConfigureWork stops the progress worker with CancelAsync, which needs cancellation
            // support. ShowProgessText also watches the configure worker's pending flag.
            this.backgroundWorkerConfigure.WorkerSupportsCancellation = true;
            this.backgroundWorkerProgress.WorkerSupportsCancellation = true;

            // Only the configure worker reports progress; its ProgressChanged handler updates the
            // status label.
            this.backgroundWorkerConfigure.WorkerReportsProgress = true;
            backgroundWorkerConfigure.DoWork += new System.ComponentModel.DoWorkEventHandler(this.BackgroundWorkerConfigure_DoWork);
            backgroundWorkerProgress.DoWork += new System.ComponentModel.DoWorkEventHandler(this.BackgroundWorkerProgess_DoWork);
            backgroundWorkerConfigure.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.BackgroundWorkerConfigure_ProgressChanged);
            backgroundWorkerConfigure.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.BackgroundWorkerConfigure_RunWorkerCompleted);
        }

        /// <summary>
        /// Wizard page start configuration shows from next.
        /// </summary>
        /// <param name="sender">
        /// The parameter sender.
        /// </param>
        /// <param name="e">
        /// The parameter event.
        /// </param>
        private void WizardPageStartConfiguration_ShowFromNext(object sender, EventArgs e)
        {
            // All three buttons are off while configuration runs. DoConfigureWork turns Cancel
            // back on after a failure, and RunWorkerCompleted turns Next back on.
            this.selfServiceWizard.BtnNext.Enabled = false;
            this.selfServiceWizard.BtnBack.Enabled = false;
            this.selfServiceWizard.CancelEnabled = false;

            // The configure worker starts first, then the progress worker that drains the text it
            // pushes. The progress worker runs until DoConfigureWork cancels it.
            this.backgroundWorkerConfigure.RunWorkerAsync();
            this.backgroundWorkerProgress.RunWorkerAsync();
        }

        /// <summary>
        /// Wizard page start shows from next.
        /// </summary>
        /// <param name="sender">
        /// The parameter sender.
        /// </param>
        /// <param name="e">
        /// The parameter event.
        /// </param>
        private void WizardPageStart_ShowFromNext(object sender, EventArgs e)
        {
            // When nothing is installed, the start page allows only Cancel; the constructor has
            // already cut the pages down.
            if (SelfServiceConfigurationProperties.InstalledFeatureCount() == 0)
            {
                this.selfServiceWizard.NextEnabled = false;
            }
        }

        /// <summary>
        /// Wizard page database information closes from next.
        /// </summary>
        /// <param name="sender">
        /// The parameter sender.
        /// </param>
        /// <param name="e">
        /// The parameter event.
        /// </param>
        private void WizardPageDatabaseInformation_CloseFromNext(object sender, Gui.Wizard.PageEventArgs e)
        {
            string errorMessage;
            // Every input is trimmed, passwords included, so leading and trailing spaces are
            // dropped before the test and before storage.
            string instanceRequested = databaseInformationInstanceNameTextBox.Text.Trim();
            string databaseRequested = databaseInformationDatabaseNameTextBox.Text.Trim();
            string sqlUserRequested = databaseInformationSqlUserTextBox.Text.Trim();
            string sqlUserPassword = databaseInformationSqlUserPasswordMaskedTextBox.Text.Trim();
            string sqlUserRetypePassword = databaseInformationSqlUserPasswordRetypeMaskedTextBox.Text.Trim();

            // The checks run in order and the first failure wins. A SQL user name and matching
            // passwords are required only when Windows authentication is off. Two empty password
            // boxes count as matching.
            if (string.IsNullOrEmpty(instanceRequested))
            {
                errorMessage = SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationInvalidDatabaseInstanceNameText");
            }
            else if (string.IsNullOrEmpty(databaseRequested))
            {
                errorMessage = SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationInvalidDatabaseNameText");
            }
            else if (!databaseInformationUseWindowsAuthenticationCheckBox.Checked && string.IsNullOrEmpty(sqlUserRequested))
            {
                errorMessage = SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationInvalidSqlUserNameText");
            }
            else if (!databaseInformationUseWindowsAuthenticationCheckBox.Checked && string.Compare(sqlUserPassword, sqlUserRetypePassword, StringComparison.Ordinal) != 0)
            {
                errorMessage = SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationMismatchSqlUserPasswordText");
            }
            else
            {
                string connectionString;
                if (databaseInformationUseWindowsAuthenticationCheckBox.Checked)
                {
                    // The resource templates take {0} as the instance and {1} as the database. The
                    // SQL-authentication template also takes {2} as the user and {3} as the
                    // password.
                    connectionString = string.Format(
                        CultureInfo.InvariantCulture,
                        SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationWindowsAuthenticationDatabaseConnectionTemplate"),
                        instanceRequested,
                        databaseRequested);
                }
                else
                {
                    connectionString = string.Format(
                        CultureInfo.InvariantCulture,
                        SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationSqlAuthenticationDatabaseConnectionTemplate"),
                        instanceRequested,
                        databaseRequested,
                        sqlUserRequested,
                        sqlUserPassword);
                }

                string sqlMessage;
                // The connection must open and the database must have snapshot isolation on before
                // any value is stored.
                if (!SQLServerHelpers.TestSqlConnection(connectionString, out sqlMessage))
                {
                    errorMessage = sqlMessage;
                }
                else if (!SQLServerHelpers.IsSnapshotIsolationOn(connectionString, databaseRequested, out sqlMessage))
                {
                    errorMessage = string.Format(CultureInfo.CurrentCulture, SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationSnapshotIsolationTemplate"), databaseRequested);
                }
                else
                {
                    // The user name and password are stored in both modes. With Windows
                    // authentication they are empty, because the checkbox handler cleared the
                    // boxes, and RunSqlRepoUtilCommand does not use them.
                    SelfServiceConfigurationProperties.AddInstallProperties(SELFSERVICE_PROPERTY.DatabaseInfoInstance, instanceRequested);
                    SelfServiceConfigurationProperties.AddInstallProperties(SELFSERVICE_PROPERTY.DatabaseInfoDatabaseName, databaseRequested);
                    SelfServiceConfigurationProperties.AddInstallProperties(SELFSERVICE_PROPERTY.DatabaseInfoUserName, sqlUserRequested);
                    SelfServiceConfigurationProperties.AddInstallProperties(SELFSERVICE_PROPERTY.DatabaseInfoPassword, sqlUserPassword);
                    // Stored as resource flag text, which RunSqlRepoUtilCommand parses with
                    // Convert.ToBoolean.
                    if (databaseInformationUseWindowsAuthenticationCheckBox.Checked)
                    {
                        SelfServiceConfigurationProperties.AddInstallProperties(SELFSERVICE_PROPERTY.DatabaseInfoUseIntegratedSecurity, SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationTrueFlagValue"));
                    }
                    else
                    {
                        SelfServiceConfigurationProperties.AddInstallProperties(SELFSERVICE_PROPERTY.DatabaseInfoUseIntegratedSecurity, SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationFalseFlagValue"));
                    }

                    return;
                }
            }

            CommonUtilities.ShowWindowsMessageBox(errorMessage, MessageBoxIcon.Exclamation);
            // Keeps the wizard on the database page after a failed check.
            e.Page = wizardPageDatabaseInformation;
        }

        /// <summary>
        /// Wizard page model manager information closes from next.
        /// </summary>
        /// <param name="sender">The parameter sender.</param>
        /// <param name="e">The parameter event.</param>
        private void WizardPageModelManagerInformation_CloseFromNext(object sender, Gui.Wizard.PageEventArgs e)
        {
            string errorMessage;
            string serviceUserName = serviceAccountDomainUserTextBox.Text.Trim();
            string serviceUserPassword = serviceAccountPasswordMaskedTextBox.Text.Trim();
            string serviceUserRetypePassword = serviceAccountPasswordRetypeMaskedTextBox.Text.Trim();
            string modelManagerWebHostname = modelManagerWebHostNameTextBox.Text.Trim();
            string modelManagerAdminUsername = modelManagerAdminUserNameTextBox.Text.Trim();
            string modelManagerAdminPassword = modelManagerAdminUserPasswordMaskedTextBox.Text.Trim();
            string modelManagerAdminRetypePassword = modelManagerAdminUserRetypePasswordMaskedTextBox.Text.Trim();

            // The checks run in order. Both accounts must pass IsValidWindowsLogonUser with the
            // entered password. The host name is only checked for being non-empty here; the Test
            // button checks it separately.
            if (string.IsNullOrEmpty(serviceUserName))
            {
                errorMessage = SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationInvalidServiceUserNameText");
            }
            else if (string.IsNullOrEmpty(serviceUserPassword) || string.IsNullOrEmpty(serviceUserRetypePassword))
            {
                errorMessage = SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationInvalidServiceUserNamePasswordText");
            }
            else if (string.Compare(serviceUserPassword, serviceUserRetypePassword, StringComparison.Ordinal) != 0)
            {
                errorMessage = SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationInvalidServiceUserNamePasswordMismatchText");
            }
            else if (!CommonUtilities.IsValidWindowsLogonUser(serviceUserName, serviceUserPassword))
            {
                errorMessage = SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationInvalidWindowsDomainUserText");
            }
            else if (string.IsNullOrEmpty(modelManagerWebHostname))
            {
                errorMessage = SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationInvalidModelManagerWebHostNameText");
            }
            else if (string.IsNullOrEmpty(modelManagerAdminUsername))
            {
                errorMessage = SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationInvalidModelManagerAdminUserNameText");
            }
            else if (string.IsNullOrEmpty(modelManagerAdminPassword) || string.IsNullOrEmpty(modelManagerAdminRetypePassword))
            {
                errorMessage = SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationInvalidModelManagerAdminUserNamePasswordText");
            }
            else if (string.Compare(modelManagerAdminPassword, modelManagerAdminRetypePassword, StringComparison.Ordinal) != 0)
            {
                errorMessage = SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationInvalidModelManagerAdminUserNamePasswordMismatchText");
            }
            else if (!CommonUtilities.IsValidWindowsLogonUser(modelManagerAdminUsername, modelManagerAdminPassword))
            {
                errorMessage = SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationInvalidWindowsDomainUserText");
            }
            else
            {
                // The service account is used for the application pool and the IIS access grant.
                // The host name goes into the config files and the repository endpoint. The admin
                // account runs RepoUtil and queries the repository.
                SelfServiceConfigurationProperties.AddInstallProperties(SELFSERVICE_PROPERTY.ServiceUserName, serviceUserName);
                SelfServiceConfigurationProperties.AddInstallProperties(SELFSERVICE_PROPERTY.ServiceUserPassword, serviceUserPassword);
                SelfServiceConfigurationProperties.AddInstallProperties(SELFSERVICE_PROPERTY.VcacHostName, modelManagerWebHostname);
                SelfServiceConfigurationProperties.AddInstallProperties(SELFSERVICE_PROPERTY.UserHostAdminName, modelManagerAdminUsername);
                SelfServiceConfigurationProperties.AddInstallProperties(SELFSERVICE_PROPERTY.UserHostAdminPassword, modelManagerAdminPassword);

                return;
            }

            CommonUtilities.ShowWindowsMessageBox(errorMessage, MessageBoxIcon.Exclamation);
            e.Page = wizardPageModelManagerInformation;
        }

        /// <summary>
        /// Event handler for selected index changed.
        /// </summary>
        /// <param name="sender">The parameter sender.</param>
        /// <param name="e">The parameter event.</param>
        private void WebSiteAvailableSiteComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Has to match the list in ConfigureSelfServiceInConsoleMode, so that the wizard and
            // console mode make the same decision about binding.
            List<string> virtualApplications = new List<string>
                                                   {
                                                       "vCAC", 
                                                       "vCACReports", 
                                                       "Repository"
                                                   };
            string websiteName = webSiteAvailableSiteComboBox.SelectedItem.ToString();
            string errorMessage = string.Empty;

            foreach (string applicationName in virtualApplications)
            {
                // Any one application found disables the HTTPS controls and clears the flag. Only
                // when none is found are the controls enabled and the flag set.
                if (InternetInformationServiceHelpers.IsVirtualApplicationPresent(websiteName, applicationName, out errorMessage))
                {
                    this.webSiteHttpsPortLabel.Enabled = false;
                    this.webSiteHttpsPortTextBox.Enabled = false;
                    this.webSiteCertificateTestBindingButton.Enabled = false;

                    this.webSiteCertificateRefreshButton.Enabled = false;
                    this.webSiteGenerateCertificateButton.Enabled = false;

                    this.webSiteAvailableCertificateLabel.Enabled = false;
                    this.webSiteAvailableCertificateComboBox.Enabled = false;

                    this.webSiteViewCertLinkLabel.Enabled = false;
                    this.webSiteFilterByFriendlyNameCheckBox.Enabled = false;

                    this.certificateBindingFlag = false;
                    return;
                }
            }

            // The group box is enabled in this branch but never disabled in the branch above;
            // there, the controls inside it are switched off one by one.
            this.webSiteHttpsProtocolGroupBox.Enabled = true;
            this.webSiteHttpsPortLabel.Enabled = true;
            this.webSiteHttpsPortTextBox.Enabled = true;
            this.webSiteCertificateTestBindingButton.Enabled = true;

            this.webSiteCertificateRefreshButton.Enabled = true;
            this.webSiteGenerateCertificateButton.Enabled = true;

            this.webSiteAvailableCertificateLabel.Enabled = true;
            this.webSiteAvailableCertificateComboBox.Enabled = true;

            this.webSiteViewCertLinkLabel.Enabled = true;
            this.webSiteFilterByFriendlyNameCheckBox.Enabled = true;

            this.certificateBindingFlag = true;
        }

        /// <summary>
        /// Event handler for service account add user button click.
        /// </summary>
        /// <param name="sender">The parameter sender.</param>
        /// <param name="e">The parameter event.</param>
        private void ServiceAccountAddUserButton_Click(object sender, EventArgs e)
        {
            // Replaces whatever was typed with the current logon user.
            serviceAccountDomainUserTextBox.Clear();
            serviceAccountDomainUserTextBox.Text = CommonUtilities.GetCurrentLogOnUser();
        }

        /// <summary>
        /// Model Manager Web Validate Button Click Event.
        /// </summary>
        /// <param name="sender">The parameter sender.</param>
        /// <param name="e">The parameter event.</param>
        private void ModelManagerWebValidateButton_Click(object sender, EventArgs e)
        {
            string modelManagerWebHostname = modelManagerWebHostNameTextBox.Text.Trim();
            string status;

            // DoEvents lets the wait cursor appear before the validation call blocks the UI
            // thread.
            this.Cursor = Cursors.WaitCursor;
            Application.DoEvents();

            bool isValidModelManagerWeb = ModelManagerDeploymentHelpers.ValidateModelManagerWebHost(modelManagerWebHostname, out status);

            this.Cursor = Cursors.Default;
            MessageBoxIcon messageIcon;
            // A failed check shows the exclamation icon and a passed one the information icon. The
            // helper's status text is shown in both cases.
            if (isValidModelManagerWeb == false)
            {
                messageIcon = MessageBoxIcon.Exclamation;                                     
            }
            else
            {
                messageIcon = MessageBoxIcon.Asterisk;
            }

            CommonUtilities.ShowWindowsMessageBox(status, messageIcon);
        }

        /// <summary>
        /// Database Information Use Windows checked changed.
        /// </summary>
        /// <param name="sender">The parameter sender.</param>
        /// <param name="e">The parameter event.</param>
        private void DatabaseInformationUseWindowsAuthenticationCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Both branches clear the SQL fields, so switching modes always starts with empty
            // credentials.
            if (databaseInformationUseWindowsAuthenticationCheckBox.Checked)
            {
                this.databaseInformationSqlUserLabel.Enabled = false;
                this.databaseInformationSqlUserTextBox.Clear();
                this.databaseInformationSqlUserTextBox.Enabled = false;

                this.databaseInformationSqlUserPasswordLabel.Enabled = false;
                this.databaseInformationSqlUserPasswordMaskedTextBox.Clear();
                this.databaseInformationSqlUserPasswordMaskedTextBox.Enabled = false;

                this.databaseInformationSqlUserPasswordRetypeLabel.Enabled = false;
                this.databaseInformationSqlUserPasswordRetypeMaskedTextBox.Clear();
                this.databaseInformationSqlUserPasswordRetypeMaskedTextBox.Enabled = false;
            }
            else
            {
                this.databaseInformationSqlUserLabel.Enabled = true;
                this.databaseInformationSqlUserTextBox.Clear();
                this.databaseInformationSqlUserTextBox.Enabled = true;

                this.databaseInformationSqlUserPasswordLabel.Enabled = true;
                this.databaseInformationSqlUserPasswordMaskedTextBox.Clear();
                this.databaseInformationSqlUserPasswordMaskedTextBox.Enabled = true;

                this.databaseInformationSqlUserPasswordRetypeLabel.Enabled = true;
                this.databaseInformationSqlUserPasswordRetypeMaskedTextBox.Clear();
                this.databaseInformationSqlUserPasswordRetypeMaskedTextBox.Enabled = true;
            }
        }

        /// <summary>
        /// Event handler for log location browse button click.
        /// </summary>
        /// <param name="sender">The parameter sender.</param>
        /// <param name="e">The parameter event.</param>
        private void WebSiteLogLocationBrowseButton_Click(object sender, EventArgs e)
        {
            // The same dialog instance is reused, so it opens at the last folder chosen.
            webSiteLogFolderBrowserDialog.ShowNewFolderButton = true;

            DialogResult result = webSiteLogFolderBrowserDialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                webSiteLogDirectoryTextBox.Text = webSiteLogFolderBrowserDialog.SelectedPath;
            }
        }

        /// <summary>
        /// Event handler for default log location check box checked changed.
        /// </summary>
        /// <param name="sender">The parameter sender.</param>
        /// <param name="e">The parameter event.</param>
        private void WebSiteDefaultLogLocationCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Checking the box restores the computed default path and locks the box. Unchecking
            // empties it so the user can type or browse.
            if (webSiteDefaultLogLocationCheckBox.Checked)
            {
                webSiteLogDirectoryTextBox.Clear();
                webSiteLogDirectoryTextBox.Text = webSiteDefaultLogPath;
                webSiteLogDirectoryTextBox.Enabled = false;
                webSiteLogLocationBrowseButton.Enabled = false;
            }
            else
            {
                webSiteLogDirectoryTextBox.Clear();
                webSiteLogDirectoryTextBox.Enabled = true;
                webSiteLogLocationBrowseButton.Enabled = true;
            }
        }

        /// <summary>
        /// Event handler for certificate test binding button click.
        /// </summary>
        /// <param name="sender">The parameter sender.</param>
        /// <param name="e">The parameter event.</param>
        private void WebSiteCertificateTestBindingButton_Click(object sender, EventArgs e)
        {
            // The same port checks as leaving the page, but without regard to
            // certificateBindingFlag. This button only reports the result and stores nothing.
            string hostNamePortRequested = webSiteHttpsPortTextBox.Text.Trim();
            if (!CommonUtilities.IsValidPort(hostNamePortRequested))
            {
                CommonUtilities.ShowWindowsMessageBox(string.Format(CultureInfo.CurrentCulture, SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationInvalidSelectedPortTemplate"), hostNamePortRequested), MessageBoxIcon.Exclamation);
                return;
            }

            bool isPortInUse = InternetInformationServiceHelpers.IsPortBound(hostNamePortRequested);
            if (isPortInUse)
            {
                CommonUtilities.ShowWindowsMessageBox(string.Format(CultureInfo.CurrentCulture, SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationBoundSelectedPortTemplate"), hostNamePortRequested), MessageBoxIcon.Exclamation);
                return;
            }

            CommonUtilities.ShowWindowsMessageBox(string.Format(CultureInfo.CurrentCulture, SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationSelectedPortAvailableForUseTemplate"), hostNamePortRequested), MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Event handler for certificate refresh button click.
        /// </summary>
        /// <param name="sender">The parameter sender.</param>
        /// <param name="e">The parameter event.</param>
        private void WebSiteCertificateRefreshButton_Click(object sender, EventArgs e)
        {
            // DataSource has to be cleared before Items.Clear, because the items of a bound combo
            // box can't be changed.
            webSiteAvailableCertificateComboBox.DataSource = null;
            webSiteAvailableCertificateComboBox.Items.Clear();

            // True lists certificates by friendly name and false by thumbprint, matching the
            // checkbox caption.
            if (webSiteFilterByFriendlyNameCheckBox.Checked)
            {
                webSiteAvailableCertificateComboBox.DataSource = InternetInformationServiceHelpers.GetAvailableCertificates(true);
            }
            else
            {
                webSiteAvailableCertificateComboBox.DataSource = InternetInformationServiceHelpers.GetAvailableCertificates(false);
            }

            // The same Next rule as in WizardPageWebsite_ShowFromNext.
            if (webSiteAvailableCertificateComboBox.Items.Count == 0 || webSiteAvailableSiteComboBox.Items.Count == 0)
            {
                selfServiceWizard.BtnNext.Enabled = false;
            }
            else
            {
                selfServiceWizard.BtnNext.Enabled = true;
            }

            // Here the link follows only whether certificates exist, without regard to
            // certificateBindingFlag.
            if (webSiteAvailableCertificateComboBox.Items.Count == 0)
            {
                webSiteViewCertLinkLabel.Enabled = false;
            }
            else
            {
                webSiteViewCertLinkLabel.Enabled = true;
            }
        }

        /// <summary>
        /// Event handler for filter by friendly name check box checked changed.
        /// </summary>
        /// <param name="sender">The parameter sender.</param>
        /// <param name="e">The parameter event.</param>
        private void WebSiteFilterByFriendlyNameCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (webSiteFilterByFriendlyNameCheckBox.Checked)
            {
                webSiteFilterByFriendlyNameCheckBox.Text = SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationWizardSearchCertificateUsingFriendlyNameText");
            }
            else
            {
                webSiteFilterByFriendlyNameCheckBox.Text = SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationWizardSearchCertificateUsingThumbprintText");
            }

            // Changing the filter lists the certificates again in the new form straight away.
            WebSiteCertificateRefreshButton_Click(sender, e);
        }

        /// <summary>
        /// Event handler for generate certificate button click.
        /// </summary>
        /// <param name="sender">The parameter sender.</param>
        /// <param name="e">The parameter event.</param>
        private void WebSiteGenerateCertificateButton_Click(object sender, EventArgs e)
        {
            // DoEvents shows the wait cursor before key generation blocks the UI thread.
            this.Cursor = Cursors.WaitCursor;
            Application.DoEvents();
            
            string netBiosName = string.Format(CultureInfo.CurrentCulture, "{0}-{1}", SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationWizardCertificateFriendlyName"), DateTime.Now.ToString(SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationWizardDateTimeStringFormatTemplate"), CultureInfo.CurrentCulture));
            string hostNameFqdn = CommonUtilities.GetFQDNHostName();
            int certBitLength;
            string certificateFriendlyName = string.Empty;

            // The same fallbacks as console mode: 4096 bits and 1 year.
            if (!CommonUtilities.ConvertStringToNumber(ConfigurationManager.AppSettings["CertKeyBitLength"], out certBitLength))
            {
                certBitLength = 4096;
            }

            int certificateValidTo;
            if (!CommonUtilities.ConvertStringToNumber(ConfigurationManager.AppSettings["CertValidToInYear"], out certificateValidTo))
            {
                certificateValidTo = 1;
            }

            // When generation fails, the result is null and the out argument holds the error text
            // shown in the message box.
            X509Certificate2 certificate = GenerateCertificate.SelfSigned(netBiosName, hostNameFqdn, certBitLength, certificateValidTo, out certificateFriendlyName);

            if (certificate == null)
            {
                CommonUtilities.ShowWindowsMessageBox(certificateFriendlyName, MessageBoxIcon.Error);
            }
            else
            {
                // Refreshing lists the new certificate, then it is selected by its friendly name.
                this.WebSiteCertificateRefreshButton_Click(sender, e);
                webSiteAvailableCertificateComboBox.SelectedItem = certificate.FriendlyName;
            }

            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Event handler for view certificate link label click.
        /// </summary>
        /// <param name="sender">The parameter sender.</param>
        /// <param name="e">The parameter event.</param>
        private void WebSiteViewCertLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string selectedCertificate = webSiteAvailableCertificateComboBox.SelectedItem.ToString();
            try
            {
                // Searches the local machine's personal store, keeping only certificates valid at
                // this moment. The false argument means no chain validation is required.
                X509Store certStore = new X509Store(StoreName.My, StoreLocation.LocalMachine);
                certStore.Open(OpenFlags.ReadWrite | OpenFlags.OpenExistingOnly);
                X509Certificate2Collection certCollection = certStore.Certificates.Find(X509FindType.FindByTimeValid, DateTime.Now, false);
                X509Certificate2 certificate = null;

                // The selected text is compared with each certificate's friendly name or
                // thumbprint, depending on the filter checkbox, without regard to case. The first
                // match wins.
                foreach (X509Certificate2 cert in certCollection)
                {
                    string certificateAttribute;
                    if (this.webSiteFilterByFriendlyNameCheckBox.Checked)
                    {
                        certificateAttribute = cert.FriendlyName;
                    }
                    else
                    {
                        certificateAttribute = cert.Thumbprint;
                    }

                    if (string.Compare(selectedCertificate, certificateAttribute, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        certificate = cert;
                        break;
                    }
                }

                // When no certificate matches, the method returns without showing a dialog.
                if (certificate == null)
                {
                    return;
                }

                using (ViewCertForm cert = new ViewCertForm())
                {
                    cert.internetInformationServiceViewCertFriendlyNameTextLabel.Text = certificate.FriendlyName;
                    cert.internetInformationServiceViewCertThumbprintTextLabel.Text = certificate.Thumbprint;
                    cert.internetInformationServiceViewCertIssuedToTextLabel.Text = certificate.IssuerName.Name;
                    cert.internetInformationServiceViewCertIssuedByTextLabel.Text = certificate.Issuer;
                    // The valid-from label shows the effective and expiration dates through a
                    // two-value template.
                    cert.internetInformationServiceViewCertValidFromTextLabel.Text = string.Format(CultureInfo.CurrentCulture, SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationStringFormatWithTwoValuesTemplate"), certificate.GetEffectiveDateString(), certificate.GetExpirationDateString());

                    cert.ShowDialog();
                }
            }
            catch (CryptographicException)
            {
            }
            catch (System.Security.SecurityException)
            {
            }
            catch (ArgumentException)
            {
            }
        }

        /// <summary>
        /// Background worker configuration do work.
        /// </summary>
        /// <param name="sender">The parameter sender.</param>
        /// <param name="e">The event e.</param>
        private void BackgroundWorkerConfigure_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // The sender is the configure worker, which DoConfigureWork uses to report progress
            // and check for cancellation.
            System.ComponentModel.BackgroundWorker worker = sender as System.ComponentModel.BackgroundWorker;
            this.DoConfigureWork(worker, e);
        }

        /// <summary>
        /// Runs on the configure worker thread and only pushes text to configHelper. The progress
        /// worker drains that queue into the log box. Any step failure sets the status label to
        /// failed and throws VcacConfigurationException. The catch below turns that into one queued
        /// failure line, so the footer lines are still written afterward; the progress worker is
        /// cancelled once the queue is empty.
        /// </summary>
        private void DoConfigureWork(System.ComponentModel.BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs e)
        {
            // Cancellation is checked only here. Once the steps start, they run to the end.
            if (worker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }

            try
            {
                CultureInfo currentCultureInfo = CultureInfo.CurrentCulture;
                string configurationInformationHeader = string.Format(currentCultureInfo, SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationLoggingHeaderTemplate"), DateTime.Now.ToString(SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationWizardLogEntryTemplate"), CultureInfo.CurrentCulture));
                if (this.configHelper != null)
                {
                    // The header is queued for the log box and also written to the log file.
                    this.configHelper.PushMessage(configurationInformationHeader);
                }

                if (selfServiceLogger != null)
                {
                    selfServiceLogger.LogConfigurationMessage(configurationInformationHeader);
                }

                string deployStatusLabel = string.Empty;

                // ReportProgress raises ProgressChanged on the UI thread, because the worker was
                // created there, so the label can be set safely. The value 0 is not used.
                worker.ReportProgress(0, new ConfigurationLabel { ConfigMessage = SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationWizardConfiguringText"), ConfigLabel = configuredFeatureSelfServiceStatusLabel });

                // The binding is made only when planned. Otherwise the site's existing binding is
                // left untouched.
                if (certificateBindingFlag)
                {
                    string certificateFriendlyName = SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.CertificateFriendlyName);
                    // The stored value is the combo box text, which is a friendly name or a
                    // thumbprint depending on the filter in use.
                    X509Certificate2 selectedCertificate = InternetInformationServiceHelpers.GetCertificateFromStore(certificateFriendlyName);

                    if (selectedCertificate == null)
                    {
                        deployStatusLabel = string.Format(CultureInfo.CurrentCulture, SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationWizardCertificateIsNullTemplate"), certificateFriendlyName);
                        if (this.configHelper != null)
                        {
                            this.configHelper.PushMessage(deployStatusLabel);
                        }

                        // Button changes go through Invoke because this code runs on the worker
                        // thread. Back and Next stay off, and Cancel is enabled so the wizard can
                        // be closed.
                        this.Invoke(new Action(() =>
                        {
                            selfServiceWizard.BtnBack.Enabled = false;
                            selfServiceWizard.CancelEnabled = true;
                            selfServiceWizard.BtnNext.Enabled = false;
                        }));
                        throw new VcacConfigurationException(deployStatusLabel);
                    }

                    string websiteName = SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.WebsiteName);
                    string httpsWithoutCertificatePort = SelfServiceConfigurationProperties.GetInstallPropertyValue(SELFSERVICE_PROPERTY.HttpsPort);
                    // The same binding call as in console mode, but with the store passed so the
                    // helper's messages appear in the log box.
                    if (!InternetInformationServiceHelpers.ConfigureIisBinding(websiteName, selectedCertificate, httpsWithoutCertificatePort, out deployStatusLabel, selfServiceLogger, this.configHelper))
                    {
                        if (this.configHelper != null)
                        {
                            this.configHelper.PushMessage(deployStatusLabel);
                        }

                        this.Invoke(new Action(() =>
                        {
                            this.selfServiceWizard.BtnBack.Enabled = false;
                            this.selfServiceWizard.CancelEnabled = true;
                            this.selfServiceWizard.BtnNext.Enabled = false;
                        }));
                        throw new VcacConfigurationException(deployStatusLabel);
                    }
                }

                // The IIS and file steps run first. RunSqlRepoUtilCommand runs only after
                // ConfigureSelfServiceWebsite has returned true.
                if (ConfigureSelfServiceWebsite(this.configHelper, out deployStatusLabel))
                {
                    // Run Profile Model Repo Util
                    if (RunSqlRepoUtilCommand(true, selfServiceLogger, this.configHelper))
                    {
                        worker.ReportProgress(0, new ConfigurationLabel { ConfigMessage = SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationWizardCompletedText"), ConfigLabel = this.configuredFeatureSelfServiceStatusLabel });
                    }
                    else
                    {
                        worker.ReportProgress(0, new ConfigurationLabel { ConfigMessage = SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationWizardFailedText"), ConfigLabel = this.configuredFeatureSelfServiceStatusLabel });
                        this.Invoke(new Action(() =>
                        {
                            this.selfServiceWizard.BtnBack.Enabled = false;
                            this.selfServiceWizard.CancelEnabled = true;
                            this.selfServiceWizard.BtnNext.Enabled = false;
                        }));
                        // deployStatusLabel still holds the last text from
                        // ConfigureSelfServiceWebsite. RunSqlRepoUtilCommand has already queued
                        // its own failure text.
                        throw new VcacConfigurationException(deployStatusLabel);
                    }
                }
                else
                {
                    worker.ReportProgress(0, new ConfigurationLabel { ConfigMessage = SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationWizardFailedText"), ConfigLabel = this.configuredFeatureSelfServiceStatusLabel });
                    this.Invoke(new Action(() =>
                    {
                        this.selfServiceWizard.BtnBack.Enabled = false;
                        this.selfServiceWizard.CancelEnabled = true;
                        this.selfServiceWizard.BtnNext.Enabled = false;
                    }));
                    throw new VcacConfigurationException(deployStatusLabel);
                }
            }
            catch (VcacConfigurationException exp)
            {
                // Reached for every step failure above. The progress worker keeps running until
                // the queue below is empty, so the failure is shown.
                this.configHelper.PushMessage(string.Format(CultureInfo.CurrentCulture, SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationFailedConfigurationTemplate"), exp.Message));
            }

            // The footer is written after success and after failure alike.
            string configurationInformationFooter = string.Format(CultureInfo.CurrentCulture, SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationLoggingFooterTemplate"), DateTime.Now.ToString(SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationWizardLogEntryTemplate"), CultureInfo.CurrentCulture));
            if (this.configHelper != null)
            {
                this.configHelper.PushMessage(configurationInformationFooter);
                this.configHelper.PushMessage(SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationCompleteConfigurationText"));
                // A newline is not an empty string, so ShowProgessText shows it as a blank line.
                this.configHelper.PushMessage(Environment.NewLine);
            }

            if (selfServiceLogger != null)
            {
                selfServiceLogger.LogConfigurationMessage(configurationInformationFooter);
                selfServiceLogger.LogConfigurationMessage(SelfServiceConfigResource.ResourceManager.GetString("ConfigurationToolApplicationCompleteConfigurationText"), CONFIG_OUTPUT_TYPE.INFORMATION);
                selfServiceLogger.LogConfigurationMessage(Environment.NewLine);
            }

            // Spins until ShowProgessText has popped every message, so no queued line is lost when
            // the progress worker stops.
            do 
            { 
            } 
            while (!configHelper.IsQueueEmpty());

            // CancelAsync only sets CancellationPending. ShowProgessText sees it at its next loop
            // check, within about 100 ms.
            this.backgroundWorkerProgress.CancelAsync();
        }

        /// <summary>
        /// Background worker progess do work.
        /// </summary>
        /// <param name="sender">The parameter sender.</param>
        /// <param name="e">The event e.</param>
        private void BackgroundWorkerProgess_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // The sender is the progress worker, which ShowProgessText receives as an argument.
            System.ComponentModel.BackgroundWorker worker = sender as System.ComponentModel.BackgroundWorker;
            this.ShowProgessText(worker, e);
        }

        /// <summary>
        /// Show Progess Text.
        /// </summary>
        /// <param name="worker">The background worker for background job.</param>
        /// <param name="e">The parameter event.</param>
        private void ShowProgessText(System.ComponentModel.BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs e)
        {
            // The progress worker stops as soon as either worker has a cancellation pending.
            // DoConfigureWork calls CancelAsync on the progress worker when it finishes and the
            // queue is empty, after a failed step as well.
            while (!this.backgroundWorkerProgress.CancellationPending && !this.backgroundWorkerConfigure.CancellationPending)
            {
                // One message per pass, then a 100 ms pause, so at most about ten lines a second
                // appear. A burst of 50 lines takes about five seconds to show, and
                // DoConfigureWork's wait lasts that long.
                string configurationMessage = this.configHelper.PopMessage();
                // Empty or null results are skipped, so a pass with nothing queued writes nothing.
                if (!string.IsNullOrEmpty(configurationMessage))
                {
                    this.WriteToTextBox(configurationMessage);
                }

                System.Threading.Thread.Sleep(100);
            }

            return;
        }

        /// <summary>
        /// Background worker configuration run worker completed.
        /// </summary>
        /// <param name="sender">The parameter sender.</param>
        /// <param name="e">The parameter event.</param>
        private void BackgroundWorkerConfigure_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // e.Error is set only by an exception that DoConfigureWork doesn't catch, that is,
            // anything other than VcacConfigurationException. In that case only Cancel is turned
            // back on.
            if (e.Error != null)
            {
                selfServiceWizard.CancelEnabled = true;
                return;
            }
            else if (e.Cancelled)
            {
                return;
            }

            // Otherwise Next is enabled so the user can go on to the finish page.
            this.selfServiceWizard.BtnNext.Enabled = true;
        }

        /// <summary>
        /// Background worker configuration progress changed.
        /// </summary>
        /// <param name="sender">The parameter sender.</param>
        /// <param name="e">The parameter event.</param>
        private void BackgroundWorkerConfigure_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // UserState is always a ConfigurationLabel, because DoConfigureWork is the only code
            // that reports progress.
            ConfigurationLabel updateLabel = e.UserState as ConfigurationLabel;
            updateLabel.ConfigLabel.Text = updateLabel.ConfigMessage;
            // DoEvents repaints the label at once.
            Application.DoEvents();
        }

        /// <summary>
        /// Configuration label class.
        /// </summary>
        private class ConfigurationLabel
        {
            /// <summary>
            /// Pairs a status label with the text to put into it. It is passed as ReportProgress
            /// user state, so the UI-thread handler knows which label to update.
            /// </summary>
            private Label configLabel;
            private string configMessage;

            /// <summary>
            /// Gets or sets configuration label.
            /// </summary>
            public Label ConfigLabel
            {
                get { return this.configLabel; }
                set { this.configLabel = value; }
            }

            /// <summary>
            /// Gets or sets configuration message.
            /// </summary>
            public string ConfigMessage
            {
                get { return this.configMessage; }
                set { this.configMessage = value; }
            }
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        /// The disposing.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Only managed components are disposed, and only when disposing is true.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelfServiceMainForm));
            this.selfServiceWizard = new Gui.Wizard.Wizard();
            this.wizardPageWebsite = new Gui.Wizard.WizardPage();
            this.webSiteHttpsProtocolGroupBox = new System.Windows.Forms.GroupBox();
            this.webSiteHttpsPortLabel = new System.Windows.Forms.Label();
            this.webSiteHttpsPortTextBox = new System.Windows.Forms.TextBox();
            this.webSiteFilterByFriendlyNameCheckBox = new System.Windows.Forms.CheckBox();
            this.webSiteGenerateCertificateButton = new System.Windows.Forms.Button();
            this.webSiteViewCertLinkLabel = new System.Windows.Forms.LinkLabel();
            this.webSiteCertificateRefreshButton = new System.Windows.Forms.Button();
            this.webSiteAvailableCertificateComboBox = new System.Windows.Forms.ComboBox();
            this.webSiteAvailableCertificateLabel = new System.Windows.Forms.Label();
            this.webSiteCertificateTestBindingButton = new System.Windows.Forms.Button();
            this.webSiteLogConfigurationGroupBox = new System.Windows.Forms.GroupBox();
            this.webSiteDefaultLogLocationCheckBox = new System.Windows.Forms.CheckBox();
            this.webSiteLogLocationBrowseButton = new System.Windows.Forms.Button();
            this.webSiteLogDirectoryLabel = new System.Windows.Forms.Label();
            this.webSiteLogDirectoryTextBox = new System.Windows.Forms.TextBox();
            this.webSiteWebAppGroupBox = new System.Windows.Forms.GroupBox();
            this.webSiteSelfServicePoolNameTextBox = new System.Windows.Forms.TextBox();
            this.webSiteSelfServicePoolNameLabel = new System.Windows.Forms.Label();
            this.webSiteSelfServiceAppNameTextBox = new System.Windows.Forms.TextBox();
            this.webSiteSelfServiceAppNameLabel = new System.Windows.Forms.Label();
            this.webSiteAvailableSiteComboBox = new System.Windows.Forms.ComboBox();
            this.webSiteAvailableSiteLabel = new System.Windows.Forms.Label();
            this.selfServiceWebsiteHeader = new Gui.Wizard.Header();
            this.wizardPageDatabaseInformation = new Gui.Wizard.WizardPage();
            this.databaseInformationAuthenticationTypeGroupBox = new System.Windows.Forms.GroupBox();
            this.databaseInformationUseWindowsAuthenticationHelpLabel = new System.Windows.Forms.Label();
            this.databaseInformationUseWindowsAuthenticationCheckBox = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.databaseInformationSqlUserPasswordRetypeMaskedTextBox = new System.Windows.Forms.MaskedTextBox();
            this.databaseInformationSqlUserLabel = new System.Windows.Forms.Label();
            this.databaseInformationSqlUserPasswordRetypeLabel = new System.Windows.Forms.Label();
            this.databaseInformationSqlUserTextBox = new System.Windows.Forms.TextBox();
            this.databaseInformationSqlUserPasswordLabel = new System.Windows.Forms.Label();
            this.databaseInformationSqlUserPasswordMaskedTextBox = new System.Windows.Forms.MaskedTextBox();
            this.databaseServerInstanceAndNameInformationGroupBox = new System.Windows.Forms.GroupBox();
            this.databaseInformationDatabaseNameTextBox = new System.Windows.Forms.TextBox();
            this.databaseInformationDatabaseNameLabel = new System.Windows.Forms.Label();
            this.databaseInformationInstanceNameTextBox = new System.Windows.Forms.TextBox();
            this.databaseInformationInstanceNameLabel = new System.Windows.Forms.Label();
            this.databaseInformationHeader = new Gui.Wizard.Header();
            this.wizardPageStart = new Gui.Wizard.WizardPage();
            this.selfServiceStartPageInfoContainer = new Gui.Wizard.InfoContainer();
            this.startPageFeatureNameLabel = new System.Windows.Forms.Label();
            this.startPageLabel = new System.Windows.Forms.Label();
            this.wizardPageFinish = new Gui.Wizard.WizardPage();
            this.selfServiceFinishPageInfoContainer = new Gui.Wizard.InfoPage();
            this.wizardPageStartConfiguration = new Gui.Wizard.WizardPage();
            this.startConfigurationHeader = new Gui.Wizard.Header();
            this.wizardPageReadyToConfigure = new Gui.Wizard.WizardPage();
            this.readyToConfigureSelectedModelManagerWebHostnameText = new System.Windows.Forms.Label();
            this.readyToConfigureSelectedModelManagerWebHostnameLabel = new System.Windows.Forms.Label();
            this.readyToConfigureSelectedServiceUserNameText = new System.Windows.Forms.Label();
            this.readyToConfigureSelectedServiceUserNameLabel = new System.Windows.Forms.Label();
            this.readyToConfigureSummary = new System.Windows.Forms.Label();
            this.readyToConfigureFeatureNameLabel = new System.Windows.Forms.Label();
            this.readyToConfigureLabel = new System.Windows.Forms.Label();
            this.readyToConfigureHeader = new Gui.Wizard.Header();
            this.wizardPageModelManagerInformation = new Gui.Wizard.WizardPage();
            this.serviceAccountGroupBox = new System.Windows.Forms.GroupBox();
            this.serviceAccountAddUserButton = new System.Windows.Forms.Button();
            this.serviceAccountHelpLabel = new System.Windows.Forms.Label();
            this.serviceAccountPasswordRetypeMaskedTextBox = new System.Windows.Forms.MaskedTextBox();
            this.serviceAccountPasswordMaskedTextBox = new System.Windows.Forms.MaskedTextBox();
            this.serviceAccountDomainUserTextBox = new System.Windows.Forms.TextBox();
            this.serviceAccountPasswordRetypeLabel = new System.Windows.Forms.Label();
            this.serviceAccountPasswordLabel = new System.Windows.Forms.Label();
            this.serviceAccountDomainUserLabel = new System.Windows.Forms.Label();
            this.webSiteModelManagerConfigurationGroupBox = new System.Windows.Forms.GroupBox();
            this.modelManagerAdminUserAccountHelpLabel = new System.Windows.Forms.Label();
            this.modelManagerAdminUserRetypePasswordMaskedTextBox = new System.Windows.Forms.MaskedTextBox();
            this.modelManagerAdminUserRetypePasswordLabel = new System.Windows.Forms.Label();
            this.modelManagerAdminUserPasswordMaskedTextBox = new System.Windows.Forms.MaskedTextBox();
            this.modelManagerAdminUserPasswordLabel = new System.Windows.Forms.Label();
            this.modelManagerAdminUserNameTextBox = new System.Windows.Forms.TextBox();
            this.modelManagerAdminUserNameLabel = new System.Windows.Forms.Label();
            this.modelManagerHostHttpsPortHelpLabel = new System.Windows.Forms.Label();
            this.modelManagerWebValidateButton = new System.Windows.Forms.Button();
            this.modelManagerWebHostNameTextBox = new System.Windows.Forms.TextBox();
            this.modelManagerWebHostNameLabel = new System.Windows.Forms.Label();
            this.modelManagerHeader = new Gui.Wizard.Header();
            this.webSiteSuppressCertificateMismatchCheckBox = new System.Windows.Forms.CheckBox();
            this.selfServiceWizard.SuspendLayout();
            this.wizardPageWebsite.SuspendLayout();
            this.webSiteHttpsProtocolGroupBox.SuspendLayout();
            this.webSiteLogConfigurationGroupBox.SuspendLayout();
            this.webSiteWebAppGroupBox.SuspendLayout();
            this.wizardPageDatabaseInformation.SuspendLayout();
            this.databaseInformationAuthenticationTypeGroupBox.SuspendLayout();
            this.databaseServerInstanceAndNameInformationGroupBox.SuspendLayout();
            this.wizardPageStart.SuspendLayout();
            this.selfServiceStartPageInfoContainer.SuspendLayout();
            this.wizardPageFinish.SuspendLayout();
            this.wizardPageStartConfiguration.SuspendLayout();
            this.wizardPageReadyToConfigure.SuspendLayout();
            this.wizardPageModelManagerInformation.SuspendLayout();
            this.serviceAccountGroupBox.SuspendLayout();
            this.webSiteModelManagerConfigurationGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // selfServiceWizard
            // 
            this.selfServiceWizard.Controls.Add(this.wizardPageWebsite);
            this.selfServiceWizard.Controls.Add(this.wizardPageDatabaseInformation);
            this.selfServiceWizard.Controls.Add(this.wizardPageStart);
            this.selfServiceWizard.Controls.Add(this.wizardPageFinish);
            this.selfServiceWizard.Controls.Add(this.wizardPageStartConfiguration);
            this.selfServiceWizard.Controls.Add(this.wizardPageReadyToConfigure);
            this.selfServiceWizard.Controls.Add(this.wizardPageModelManagerInformation);
            this.selfServiceWizard.Dock = System.Windows.Forms.DockStyle.Fill;
            this.selfServiceWizard.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.selfServiceWizard.Location = new System.Drawing.Point(0, 0);
            this.selfServiceWizard.Name = "selfServiceWizard";
            this.selfServiceWizard.Pages.AddRange(new Gui.Wizard.WizardPage[] {
            this.wizardPageStart,
            this.wizardPageDatabaseInformation,
            this.wizardPageWebsite,
            this.wizardPageModelManagerInformation,
            this.wizardPageReadyToConfigure,
            this.wizardPageStartConfiguration,
            this.wizardPageFinish});
            this.selfServiceWizard.Size = new System.Drawing.Size(684, 462);
            this.selfServiceWizard.TabIndex = 0;
            this.selfServiceWizard.CloseFromCancel += new System.ComponentModel.CancelEventHandler(this.SelfServiceWizard_CloseFromCancel);
            // 
            // wizardPageWebsite
            // 
            this.wizardPageWebsite.Controls.Add(this.webSiteHttpsProtocolGroupBox);
            this.wizardPageWebsite.Controls.Add(this.webSiteLogConfigurationGroupBox);
            this.wizardPageWebsite.Controls.Add(this.webSiteWebAppGroupBox);
            this.wizardPageWebsite.Controls.Add(this.webSiteAvailableSiteComboBox);
            this.wizardPageWebsite.Controls.Add(this.webSiteAvailableSiteLabel);
            this.wizardPageWebsite.Controls.Add(this.selfServiceWebsiteHeader);
            this.wizardPageWebsite.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizardPageWebsite.IsFinishPage = false;
            this.wizardPageWebsite.Location = new System.Drawing.Point(0, 0);
            this.wizardPageWebsite.Name = "wizardPageWebsite";
            this.wizardPageWebsite.Size = new System.Drawing.Size(684, 414);
            this.wizardPageWebsite.TabIndex = 5;
            this.wizardPageWebsite.CloseFromNext += new Gui.Wizard.PageEventHandler(this.WizardPageWebsite_CloseFromNext);
            this.wizardPageWebsite.ShowFromNext += new System.EventHandler(this.WizardPageWebsite_ShowFromNext);
            // 
            // webSiteHttpsProtocolGroupBox
            // 
            this.webSiteHttpsProtocolGroupBox.Controls.Add(this.webSiteSuppressCertificateMismatchCheckBox);
            this.webSiteHttpsProtocolGroupBox.Controls.Add(this.webSiteHttpsPortLabel);
            this.webSiteHttpsProtocolGroupBox.Controls.Add(this.webSiteHttpsPortTextBox);
            this.webSiteHttpsProtocolGroupBox.Controls.Add(this.webSiteFilterByFriendlyNameCheckBox);
            this.webSiteHttpsProtocolGroupBox.Controls.Add(this.webSiteGenerateCertificateButton);
            this.webSiteHttpsProtocolGroupBox.Controls.Add(this.webSiteViewCertLinkLabel);
            this.webSiteHttpsProtocolGroupBox.Controls.Add(this.webSiteCertificateRefreshButton);
            this.webSiteHttpsProtocolGroupBox.Controls.Add(this.webSiteAvailableCertificateComboBox);
            this.webSiteHttpsProtocolGroupBox.Controls.Add(this.webSiteAvailableCertificateLabel);
            this.webSiteHttpsProtocolGroupBox.Controls.Add(this.webSiteCertificateTestBindingButton);
            this.webSiteHttpsProtocolGroupBox.Location = new System.Drawing.Point(37, 109);
            this.webSiteHttpsProtocolGroupBox.Name = "webSiteHttpsProtocolGroupBox";
            this.webSiteHttpsProtocolGroupBox.Size = new System.Drawing.Size(607, 164);
            this.webSiteHttpsProtocolGroupBox.TabIndex = 16;
            this.webSiteHttpsProtocolGroupBox.TabStop = false;
            this.webSiteHttpsProtocolGroupBox.Text = "HTTPS Port and Certificate Selection";
            // 
            // webSiteHttpsPortLabel
            // 
            this.webSiteHttpsPortLabel.AutoSize = true;
            this.webSiteHttpsPortLabel.Location = new System.Drawing.Point(15, 24);
            this.webSiteHttpsPortLabel.Name = "webSiteHttpsPortLabel";
            this.webSiteHttpsPortLabel.Size = new System.Drawing.Size(70, 13);
            this.webSiteHttpsPortLabel.TabIndex = 19;
            this.webSiteHttpsPortLabel.Text = "Port number:";
            // 
            // webSiteHttpsPortTextBox
            // 
            this.webSiteHttpsPortTextBox.Location = new System.Drawing.Point(144, 21);
            this.webSiteHttpsPortTextBox.Name = "webSiteHttpsPortTextBox";
            this.webSiteHttpsPortTextBox.Size = new System.Drawing.Size(198, 21);
            this.webSiteHttpsPortTextBox.TabIndex = 18;
            // 
            // webSiteFilterByFriendlyNameCheckBox
            // 
            this.webSiteFilterByFriendlyNameCheckBox.AutoSize = true;
            this.webSiteFilterByFriendlyNameCheckBox.Location = new System.Drawing.Point(142, 112);
            this.webSiteFilterByFriendlyNameCheckBox.Name = "webSiteFilterByFriendlyNameCheckBox";
            this.webSiteFilterByFriendlyNameCheckBox.Size = new System.Drawing.Size(207, 17);
            this.webSiteFilterByFriendlyNameCheckBox.TabIndex = 17;
            this.webSiteFilterByFriendlyNameCheckBox.Text = "Display certificate using friendly name";
            this.webSiteFilterByFriendlyNameCheckBox.UseVisualStyleBackColor = true;
            this.webSiteFilterByFriendlyNameCheckBox.CheckedChanged += new System.EventHandler(this.WebSiteFilterByFriendlyNameCheckBox_CheckedChanged);
            // 
            // webSiteGenerateCertificateButton
            // 
            this.webSiteGenerateCertificateButton.Location = new System.Drawing.Point(142, 51);
            this.webSiteGenerateCertificateButton.Name = "webSiteGenerateCertificateButton";
            this.webSiteGenerateCertificateButton.Size = new System.Drawing.Size(200, 22);
            this.webSiteGenerateCertificateButton.TabIndex = 15;
            this.webSiteGenerateCertificateButton.Text = "Generate Self-Signed Certificate";
            this.webSiteGenerateCertificateButton.UseVisualStyleBackColor = true;
            this.webSiteGenerateCertificateButton.Click += new System.EventHandler(this.WebSiteGenerateCertificateButton_Click);
            // 
            // webSiteViewCertLinkLabel
            // 
            this.webSiteViewCertLinkLabel.AutoSize = true;
            this.webSiteViewCertLinkLabel.Location = new System.Drawing.Point(11, 112);
            this.webSiteViewCertLinkLabel.Name = "webSiteViewCertLinkLabel";
            this.webSiteViewCertLinkLabel.Size = new System.Drawing.Size(123, 13);
            this.webSiteViewCertLinkLabel.TabIndex = 14;
            this.webSiteViewCertLinkLabel.TabStop = true;
            this.webSiteViewCertLinkLabel.Text = "View selected certificate";
            this.webSiteViewCertLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.WebSiteViewCertLinkLabel_LinkClicked);
            // 
            // webSiteCertificateRefreshButton
            // 
            this.webSiteCertificateRefreshButton.Location = new System.Drawing.Point(437, 81);
            this.webSiteCertificateRefreshButton.Name = "webSiteCertificateRefreshButton";
            this.webSiteCertificateRefreshButton.Size = new System.Drawing.Size(75, 23);
            this.webSiteCertificateRefreshButton.TabIndex = 9;
            this.webSiteCertificateRefreshButton.Text = "&Refresh";
            this.webSiteCertificateRefreshButton.UseVisualStyleBackColor = true;
            this.webSiteCertificateRefreshButton.Click += new System.EventHandler(this.WebSiteCertificateRefreshButton_Click);
            // 
            // webSiteAvailableCertificateComboBox
            // 
            this.webSiteAvailableCertificateComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.webSiteAvailableCertificateComboBox.FormattingEnabled = true;
            this.webSiteAvailableCertificateComboBox.Location = new System.Drawing.Point(142, 82);
            this.webSiteAvailableCertificateComboBox.Name = "webSiteAvailableCertificateComboBox";
            this.webSiteAvailableCertificateComboBox.Size = new System.Drawing.Size(284, 21);
            this.webSiteAvailableCertificateComboBox.TabIndex = 8;
            // 
            // webSiteAvailableCertificateLabel
            // 
            this.webSiteAvailableCertificateLabel.AutoSize = true;
            this.webSiteAvailableCertificateLabel.Location = new System.Drawing.Point(11, 85);
            this.webSiteAvailableCertificateLabel.Name = "webSiteAvailableCertificateLabel";
            this.webSiteAvailableCertificateLabel.Size = new System.Drawing.Size(110, 13);
            this.webSiteAvailableCertificateLabel.TabIndex = 7;
            this.webSiteAvailableCertificateLabel.Text = "Available certificates:";
            // 
            // webSiteCertificateTestBindingButton
            // 
            this.webSiteCertificateTestBindingButton.Location = new System.Drawing.Point(353, 20);
            this.webSiteCertificateTestBindingButton.Name = "webSiteCertificateTestBindingButton";
            this.webSiteCertificateTestBindingButton.Size = new System.Drawing.Size(75, 23);
            this.webSiteCertificateTestBindingButton.TabIndex = 5;
            this.webSiteCertificateTestBindingButton.Text = "Test Binding";
            this.webSiteCertificateTestBindingButton.UseVisualStyleBackColor = true;
            this.webSiteCertificateTestBindingButton.Click += new System.EventHandler(this.WebSiteCertificateTestBindingButton_Click);
            // 
            // webSiteLogConfigurationGroupBox
            // 
            this.webSiteLogConfigurationGroupBox.Controls.Add(this.webSiteDefaultLogLocationCheckBox);
            this.webSiteLogConfigurationGroupBox.Controls.Add(this.webSiteLogLocationBrowseButton);
            this.webSiteLogConfigurationGroupBox.Controls.Add(this.webSiteLogDirectoryLabel);
            this.webSiteLogConfigurationGroupBox.Controls.Add(this.webSiteLogDirectoryTextBox);
            this.webSiteLogConfigurationGroupBox.Location = new System.Drawing.Point(37, 343);
            this.webSiteLogConfigurationGroupBox.Name = "webSiteLogConfigurationGroupBox";
            this.webSiteLogConfigurationGroupBox.Size = new System.Drawing.Size(610, 66);
            this.webSiteLogConfigurationGroupBox.TabIndex = 15;
            this.webSiteLogConfigurationGroupBox.TabStop = false;
            this.webSiteLogConfigurationGroupBox.Text = "Self Service Portal Log Configuration";
            // 
            // webSiteDefaultLogLocationCheckBox
            // 
            this.webSiteDefaultLogLocationCheckBox.AutoSize = true;
            this.webSiteDefaultLogLocationCheckBox.Location = new System.Drawing.Point(15, 22);
            this.webSiteDefaultLogLocationCheckBox.Name = "webSiteDefaultLogLocationCheckBox";
            this.webSiteDefaultLogLocationCheckBox.Size = new System.Drawing.Size(138, 17);
            this.webSiteDefaultLogLocationCheckBox.TabIndex = 6;
            this.webSiteDefaultLogLocationCheckBox.Text = "Use default log location";
            this.webSiteDefaultLogLocationCheckBox.UseVisualStyleBackColor = true;
            this.webSiteDefaultLogLocationCheckBox.CheckedChanged += new System.EventHandler(this.WebSiteDefaultLogLocationCheckBox_CheckedChanged);
            // 
            // webSiteLogLocationBrowseButton
            // 
            this.webSiteLogLocationBrowseButton.Location = new System.Drawing.Point(543, 39);
            this.webSiteLogLocationBrowseButton.Name = "webSiteLogLocationBrowseButton";
            this.webSiteLogLocationBrowseButton.Size = new System.Drawing.Size(62, 23);
            this.webSiteLogLocationBrowseButton.TabIndex = 8;
            this.webSiteLogLocationBrowseButton.Text = "Browse...";
            this.webSiteLogLocationBrowseButton.UseVisualStyleBackColor = true;
            this.webSiteLogLocationBrowseButton.Click += new System.EventHandler(this.WebSiteLogLocationBrowseButton_Click);
            // 
            // webSiteLogDirectoryLabel
            // 
            this.webSiteLogDirectoryLabel.AutoSize = true;
            this.webSiteLogDirectoryLabel.Location = new System.Drawing.Point(14, 43);
            this.webSiteLogDirectoryLabel.Name = "webSiteLogDirectoryLabel";
            this.webSiteLogDirectoryLabel.Size = new System.Drawing.Size(160, 13);
            this.webSiteLogDirectoryLabel.TabIndex = 9;
            this.webSiteLogDirectoryLabel.Text = "Self service portal log directory:";
            // 
            // webSiteLogDirectoryTextBox
            // 
            this.webSiteLogDirectoryTextBox.Location = new System.Drawing.Point(193, 40);
            this.webSiteLogDirectoryTextBox.Name = "webSiteLogDirectoryTextBox";
            this.webSiteLogDirectoryTextBox.Size = new System.Drawing.Size(340, 21);
            this.webSiteLogDirectoryTextBox.TabIndex = 7;
            // 
            // webSiteWebAppGroupBox
            // 
            this.webSiteWebAppGroupBox.Controls.Add(this.webSiteSelfServicePoolNameTextBox);
            this.webSiteWebAppGroupBox.Controls.Add(this.webSiteSelfServicePoolNameLabel);
            this.webSiteWebAppGroupBox.Controls.Add(this.webSiteSelfServiceAppNameTextBox);
            this.webSiteWebAppGroupBox.Controls.Add(this.webSiteSelfServiceAppNameLabel);
            this.webSiteWebAppGroupBox.Location = new System.Drawing.Point(38, 279);
            this.webSiteWebAppGroupBox.Name = "webSiteWebAppGroupBox";
            this.webSiteWebAppGroupBox.Size = new System.Drawing.Size(608, 59);
            this.webSiteWebAppGroupBox.TabIndex = 10;
            this.webSiteWebAppGroupBox.TabStop = false;
            this.webSiteWebAppGroupBox.Text = "Self Service Portal IIS Virtual Application and Application Pool";
            // 
            // webSiteSelfServicePoolNameTextBox
            // 
            this.webSiteSelfServicePoolNameTextBox.Location = new System.Drawing.Point(413, 24);
            this.webSiteSelfServicePoolNameTextBox.Name = "webSiteSelfServicePoolNameTextBox";
            this.webSiteSelfServicePoolNameTextBox.ReadOnly = true;
            this.webSiteSelfServicePoolNameTextBox.Size = new System.Drawing.Size(146, 21);
            this.webSiteSelfServicePoolNameTextBox.TabIndex = 11;
            // 
            // webSiteSelfServicePoolNameLabel
            // 
            this.webSiteSelfServicePoolNameLabel.AutoSize = true;
            this.webSiteSelfServicePoolNameLabel.Location = new System.Drawing.Point(272, 27);
            this.webSiteSelfServicePoolNameLabel.Name = "webSiteSelfServicePoolNameLabel";
            this.webSiteSelfServicePoolNameLabel.Size = new System.Drawing.Size(115, 13);
            this.webSiteSelfServicePoolNameLabel.TabIndex = 2;
            this.webSiteSelfServicePoolNameLabel.Text = "Application pool name:";
            // 
            // webSiteSelfServiceAppNameTextBox
            // 
            this.webSiteSelfServiceAppNameTextBox.Location = new System.Drawing.Point(120, 24);
            this.webSiteSelfServiceAppNameTextBox.Name = "webSiteSelfServiceAppNameTextBox";
            this.webSiteSelfServiceAppNameTextBox.ReadOnly = true;
            this.webSiteSelfServiceAppNameTextBox.Size = new System.Drawing.Size(114, 21);
            this.webSiteSelfServiceAppNameTextBox.TabIndex = 10;
            // 
            // webSiteSelfServiceAppNameLabel
            // 
            this.webSiteSelfServiceAppNameLabel.AutoSize = true;
            this.webSiteSelfServiceAppNameLabel.Location = new System.Drawing.Point(19, 27);
            this.webSiteSelfServiceAppNameLabel.Name = "webSiteSelfServiceAppNameLabel";
            this.webSiteSelfServiceAppNameLabel.Size = new System.Drawing.Size(96, 13);
            this.webSiteSelfServiceAppNameLabel.TabIndex = 0;
            this.webSiteSelfServiceAppNameLabel.Text = "Self Service name:";
            // 
            // webSiteAvailableSiteComboBox
            // 
            this.webSiteAvailableSiteComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.webSiteAvailableSiteComboBox.FormattingEnabled = true;
            this.webSiteAvailableSiteComboBox.Location = new System.Drawing.Point(181, 77);
            this.webSiteAvailableSiteComboBox.Name = "webSiteAvailableSiteComboBox";
            this.webSiteAvailableSiteComboBox.Size = new System.Drawing.Size(282, 21);
            this.webSiteAvailableSiteComboBox.TabIndex = 3;
            this.webSiteAvailableSiteComboBox.SelectedIndexChanged += new System.EventHandler(this.WebSiteAvailableSiteComboBox_SelectedIndexChanged);
            // 
            // webSiteAvailableSiteLabel
            // 
            this.webSiteAvailableSiteLabel.AutoSize = true;
            this.webSiteAvailableSiteLabel.Location = new System.Drawing.Point(43, 82);
            this.webSiteAvailableSiteLabel.Name = "webSiteAvailableSiteLabel";
            this.webSiteAvailableSiteLabel.Size = new System.Drawing.Size(104, 13);
            this.webSiteAvailableSiteLabel.TabIndex = 2;
            this.webSiteAvailableSiteLabel.Text = "Available Web sites:";
            // 
            // selfServiceWebsiteHeader
            // 
            this.selfServiceWebsiteHeader.BackColor = System.Drawing.SystemColors.Control;
            this.selfServiceWebsiteHeader.CausesValidation = false;
            this.selfServiceWebsiteHeader.Description = "Creating Self Service Portal virtual application under selected Web site";
            this.selfServiceWebsiteHeader.Image = ((System.Drawing.Image)(resources.GetObject("selfServiceWebsiteHeader.Image")));
            this.selfServiceWebsiteHeader.Location = new System.Drawing.Point(0, 0);
            this.selfServiceWebsiteHeader.Name = "selfServiceWebsiteHeader";
            this.selfServiceWebsiteHeader.Size = new System.Drawing.Size(684, 70);
            this.selfServiceWebsiteHeader.TabIndex = 0;
            this.selfServiceWebsiteHeader.Title = "Self Service Portal Website Configuration";
            // 
            // wizardPageDatabaseInformation
            // 
            this.wizardPageDatabaseInformation.Controls.Add(this.databaseInformationAuthenticationTypeGroupBox);
            this.wizardPageDatabaseInformation.Controls.Add(this.databaseServerInstanceAndNameInformationGroupBox);
            this.wizardPageDatabaseInformation.Controls.Add(this.databaseInformationHeader);
            this.wizardPageDatabaseInformation.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizardPageDatabaseInformation.IsFinishPage = false;
            this.wizardPageDatabaseInformation.Location = new System.Drawing.Point(0, 0);
            this.wizardPageDatabaseInformation.Name = "wizardPageDatabaseInformation";
            this.wizardPageDatabaseInformation.Size = new System.Drawing.Size(684, 414);
            this.wizardPageDatabaseInformation.TabIndex = 8;
            this.wizardPageDatabaseInformation.CloseFromNext += new Gui.Wizard.PageEventHandler(this.WizardPageDatabaseInformation_CloseFromNext);
            // 
            // databaseInformationAuthenticationTypeGroupBox
            // 
            this.databaseInformationAuthenticationTypeGroupBox.Controls.Add(this.databaseInformationUseWindowsAuthenticationHelpLabel);
            this.databaseInformationAuthenticationTypeGroupBox.Controls.Add(this.databaseInformationUseWindowsAuthenticationCheckBox);
            this.databaseInformationAuthenticationTypeGroupBox.Controls.Add(this.label1);
            this.databaseInformationAuthenticationTypeGroupBox.Controls.Add(this.label2);
            this.databaseInformationAuthenticationTypeGroupBox.Controls.Add(this.databaseInformationSqlUserPasswordRetypeMaskedTextBox);
            this.databaseInformationAuthenticationTypeGroupBox.Controls.Add(this.databaseInformationSqlUserLabel);
            this.databaseInformationAuthenticationTypeGroupBox.Controls.Add(this.databaseInformationSqlUserPasswordRetypeLabel);
            this.databaseInformationAuthenticationTypeGroupBox.Controls.Add(this.databaseInformationSqlUserTextBox);
            this.databaseInformationAuthenticationTypeGroupBox.Controls.Add(this.databaseInformationSqlUserPasswordLabel);
            this.databaseInformationAuthenticationTypeGroupBox.Controls.Add(this.databaseInformationSqlUserPasswordMaskedTextBox);
            this.databaseInformationAuthenticationTypeGroupBox.Location = new System.Drawing.Point(34, 230);
            this.databaseInformationAuthenticationTypeGroupBox.Name = "databaseInformationAuthenticationTypeGroupBox";
            this.databaseInformationAuthenticationTypeGroupBox.Size = new System.Drawing.Size(617, 151);
            this.databaseInformationAuthenticationTypeGroupBox.TabIndex = 11;
            this.databaseInformationAuthenticationTypeGroupBox.TabStop = false;
            this.databaseInformationAuthenticationTypeGroupBox.Text = "Database Authentication Type:";
            // 
            // databaseInformationUseWindowsAuthenticationHelpLabel
            // 
            this.databaseInformationUseWindowsAuthenticationHelpLabel.AutoSize = true;
            this.databaseInformationUseWindowsAuthenticationHelpLabel.Location = new System.Drawing.Point(33, 19);
            this.databaseInformationUseWindowsAuthenticationHelpLabel.Name = "databaseInformationUseWindowsAuthenticationHelpLabel";
            this.databaseInformationUseWindowsAuthenticationHelpLabel.Size = new System.Drawing.Size(28, 13);
            this.databaseInformationUseWindowsAuthenticationHelpLabel.TabIndex = 23;
            this.databaseInformationUseWindowsAuthenticationHelpLabel.Text = "Help";
            // 
            // databaseInformationUseWindowsAuthenticationCheckBox
            // 
            this.databaseInformationUseWindowsAuthenticationCheckBox.AutoSize = true;
            this.databaseInformationUseWindowsAuthenticationCheckBox.Location = new System.Drawing.Point(12, 19);
            this.databaseInformationUseWindowsAuthenticationCheckBox.Name = "databaseInformationUseWindowsAuthenticationCheckBox";
            this.databaseInformationUseWindowsAuthenticationCheckBox.Size = new System.Drawing.Size(15, 14);
            this.databaseInformationUseWindowsAuthenticationCheckBox.TabIndex = 10;
            this.databaseInformationUseWindowsAuthenticationCheckBox.UseVisualStyleBackColor = true;
            this.databaseInformationUseWindowsAuthenticationCheckBox.CheckedChanged += new System.EventHandler(this.DatabaseInformationUseWindowsAuthenticationCheckBox_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(33, 19);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(0, 13);
            this.label1.TabIndex = 22;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(11, 38);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(0, 13);
            this.label2.TabIndex = 12;
            // 
            // databaseInformationSqlUserPasswordRetypeMaskedTextBox
            // 
            this.databaseInformationSqlUserPasswordRetypeMaskedTextBox.Location = new System.Drawing.Point(171, 116);
            this.databaseInformationSqlUserPasswordRetypeMaskedTextBox.Name = "databaseInformationSqlUserPasswordRetypeMaskedTextBox";
            this.databaseInformationSqlUserPasswordRetypeMaskedTextBox.PasswordChar = '*';
            this.databaseInformationSqlUserPasswordRetypeMaskedTextBox.Size = new System.Drawing.Size(235, 21);
            this.databaseInformationSqlUserPasswordRetypeMaskedTextBox.TabIndex = 13;
            // 
            // databaseInformationSqlUserLabel
            // 
            this.databaseInformationSqlUserLabel.AutoSize = true;
            this.databaseInformationSqlUserLabel.Location = new System.Drawing.Point(11, 66);
            this.databaseInformationSqlUserLabel.Name = "databaseInformationSqlUserLabel";
            this.databaseInformationSqlUserLabel.Size = new System.Drawing.Size(83, 13);
            this.databaseInformationSqlUserLabel.TabIndex = 7;
            this.databaseInformationSqlUserLabel.Text = "SQL user name:";
            // 
            // databaseInformationSqlUserPasswordRetypeLabel
            // 
            this.databaseInformationSqlUserPasswordRetypeLabel.AutoSize = true;
            this.databaseInformationSqlUserPasswordRetypeLabel.Location = new System.Drawing.Point(10, 120);
            this.databaseInformationSqlUserPasswordRetypeLabel.Name = "databaseInformationSqlUserPasswordRetypeLabel";
            this.databaseInformationSqlUserPasswordRetypeLabel.Size = new System.Drawing.Size(141, 13);
            this.databaseInformationSqlUserPasswordRetypeLabel.TabIndex = 14;
            this.databaseInformationSqlUserPasswordRetypeLabel.Text = "Retype SQL user password:";
            // 
            // databaseInformationSqlUserTextBox
            // 
            this.databaseInformationSqlUserTextBox.Location = new System.Drawing.Point(171, 61);
            this.databaseInformationSqlUserTextBox.Name = "databaseInformationSqlUserTextBox";
            this.databaseInformationSqlUserTextBox.Size = new System.Drawing.Size(235, 21);
            this.databaseInformationSqlUserTextBox.TabIndex = 11;
            // 
            // databaseInformationSqlUserPasswordLabel
            // 
            this.databaseInformationSqlUserPasswordLabel.AutoSize = true;
            this.databaseInformationSqlUserPasswordLabel.Location = new System.Drawing.Point(11, 93);
            this.databaseInformationSqlUserPasswordLabel.Name = "databaseInformationSqlUserPasswordLabel";
            this.databaseInformationSqlUserPasswordLabel.Size = new System.Drawing.Size(103, 13);
            this.databaseInformationSqlUserPasswordLabel.TabIndex = 9;
            this.databaseInformationSqlUserPasswordLabel.Text = "SQL user password:";
            // 
            // databaseInformationSqlUserPasswordMaskedTextBox
            // 
            this.databaseInformationSqlUserPasswordMaskedTextBox.Location = new System.Drawing.Point(171, 88);
            this.databaseInformationSqlUserPasswordMaskedTextBox.Name = "databaseInformationSqlUserPasswordMaskedTextBox";
            this.databaseInformationSqlUserPasswordMaskedTextBox.PasswordChar = '*';
            this.databaseInformationSqlUserPasswordMaskedTextBox.Size = new System.Drawing.Size(235, 21);
            this.databaseInformationSqlUserPasswordMaskedTextBox.TabIndex = 12;
            // 
            // databaseServerInstanceAndNameInformationGroupBox
            // 
            this.databaseServerInstanceAndNameInformationGroupBox.Controls.Add(this.databaseInformationDatabaseNameTextBox);
            this.databaseServerInstanceAndNameInformationGroupBox.Controls.Add(this.databaseInformationDatabaseNameLabel);
            this.databaseServerInstanceAndNameInformationGroupBox.Controls.Add(this.databaseInformationInstanceNameTextBox);
            this.databaseServerInstanceAndNameInformationGroupBox.Controls.Add(this.databaseInformationInstanceNameLabel);
            this.databaseServerInstanceAndNameInformationGroupBox.Location = new System.Drawing.Point(34, 117);
            this.databaseServerInstanceAndNameInformationGroupBox.Name = "databaseServerInstanceAndNameInformationGroupBox";
            this.databaseServerInstanceAndNameInformationGroupBox.Size = new System.Drawing.Size(617, 80);
            this.databaseServerInstanceAndNameInformationGroupBox.TabIndex = 8;
            this.databaseServerInstanceAndNameInformationGroupBox.TabStop = false;
            this.databaseServerInstanceAndNameInformationGroupBox.Text = "Database Information:";
            // 
            // databaseInformationDatabaseNameTextBox
            // 
            this.databaseInformationDatabaseNameTextBox.Location = new System.Drawing.Point(171, 49);
            this.databaseInformationDatabaseNameTextBox.Name = "databaseInformationDatabaseNameTextBox";
            this.databaseInformationDatabaseNameTextBox.Size = new System.Drawing.Size(234, 21);
            this.databaseInformationDatabaseNameTextBox.TabIndex = 8;
            // 
            // databaseInformationDatabaseNameLabel
            // 
            this.databaseInformationDatabaseNameLabel.AutoSize = true;
            this.databaseInformationDatabaseNameLabel.Location = new System.Drawing.Point(18, 52);
            this.databaseInformationDatabaseNameLabel.Name = "databaseInformationDatabaseNameLabel";
            this.databaseInformationDatabaseNameLabel.Size = new System.Drawing.Size(86, 13);
            this.databaseInformationDatabaseNameLabel.TabIndex = 2;
            this.databaseInformationDatabaseNameLabel.Text = "Database name:";
            // 
            // databaseInformationInstanceNameTextBox
            // 
            this.databaseInformationInstanceNameTextBox.Location = new System.Drawing.Point(171, 18);
            this.databaseInformationInstanceNameTextBox.Name = "databaseInformationInstanceNameTextBox";
            this.databaseInformationInstanceNameTextBox.Size = new System.Drawing.Size(234, 21);
            this.databaseInformationInstanceNameTextBox.TabIndex = 7;
            // 
            // databaseInformationInstanceNameLabel
            // 
            this.databaseInformationInstanceNameLabel.AutoSize = true;
            this.databaseInformationInstanceNameLabel.Location = new System.Drawing.Point(18, 26);
            this.databaseInformationInstanceNameLabel.Name = "databaseInformationInstanceNameLabel";
            this.databaseInformationInstanceNameLabel.Size = new System.Drawing.Size(100, 13);
            this.databaseInformationInstanceNameLabel.TabIndex = 0;
            this.databaseInformationInstanceNameLabel.Text = "Database instance:";
            // 
            // databaseInformationHeader
            // 
            this.databaseInformationHeader.BackColor = System.Drawing.SystemColors.Control;
            this.databaseInformationHeader.CausesValidation = false;
            this.databaseInformationHeader.Description = "Enter database information";
            this.databaseInformationHeader.Image = ((System.Drawing.Image)(resources.GetObject("databaseInformationHeader.Image")));
            this.databaseInformationHeader.Location = new System.Drawing.Point(0, 2);
            this.databaseInformationHeader.Name = "databaseInformationHeader";
            this.databaseInformationHeader.Size = new System.Drawing.Size(684, 64);
            this.databaseInformationHeader.TabIndex = 3;
            this.databaseInformationHeader.Title = "vCAC Database Information";
            // 
            // wizardPageStart
            // 
            this.wizardPageStart.Controls.Add(this.selfServiceStartPageInfoContainer);
            this.wizardPageStart.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizardPageStart.IsFinishPage = false;
            this.wizardPageStart.Location = new System.Drawing.Point(0, 0);
            this.wizardPageStart.Name = "wizardPageStart";
            this.wizardPageStart.Size = new System.Drawing.Size(684, 414);
            this.wizardPageStart.TabIndex = 4;
            this.wizardPageStart.ShowFromNext += new System.EventHandler(this.WizardPageStart_ShowFromNext);
            // 
            // selfServiceStartPageInfoContainer
            // 
            this.selfServiceStartPageInfoContainer.BackColor = System.Drawing.Color.White;
            this.selfServiceStartPageInfoContainer.Controls.Add(this.startPageFeatureNameLabel);
            this.selfServiceStartPageInfoContainer.Controls.Add(this.startPageLabel);
            this.selfServiceStartPageInfoContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.selfServiceStartPageInfoContainer.Image = ((System.Drawing.Image)(resources.GetObject("selfServiceStartPageInfoContainer.Image")));
            this.selfServiceStartPageInfoContainer.Location = new System.Drawing.Point(0, 0);
            this.selfServiceStartPageInfoContainer.Name = "selfServiceStartPageInfoContainer";
            this.selfServiceStartPageInfoContainer.PageTitle = "Welcome to the vCAC Software Configuration Wizard";
            this.selfServiceStartPageInfoContainer.Size = new System.Drawing.Size(684, 414);
            this.selfServiceStartPageInfoContainer.TabIndex = 0;
            // 
            // startPageFeatureNameLabel
            // 
            this.startPageFeatureNameLabel.AutoSize = true;
            this.startPageFeatureNameLabel.Location = new System.Drawing.Point(196, 90);
            this.startPageFeatureNameLabel.Name = "startPageFeatureNameLabel";
            this.startPageFeatureNameLabel.Size = new System.Drawing.Size(94, 13);
            this.startPageFeatureNameLabel.TabIndex = 9;
            this.startPageFeatureNameLabel.Text = "Self Service Portal";
            // 
            // startPageLabel
            // 
            this.startPageLabel.Location = new System.Drawing.Point(171, 57);
            this.startPageLabel.Name = "startPageLabel";
            this.startPageLabel.Size = new System.Drawing.Size(489, 33);
            this.startPageLabel.TabIndex = 8;
            this.startPageLabel.Text = "The following feature has been installed and selected for configuration:";
            // 
            // wizardPageFinish
            // 
            this.wizardPageFinish.Controls.Add(this.selfServiceFinishPageInfoContainer);
            this.wizardPageFinish.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizardPageFinish.IsFinishPage = true;
            this.wizardPageFinish.Location = new System.Drawing.Point(0, 0);
            this.wizardPageFinish.Name = "wizardPageFinish";
            this.wizardPageFinish.Size = new System.Drawing.Size(684, 414);
            this.wizardPageFinish.TabIndex = 3;
            this.wizardPageFinish.ShowFromNext += new System.EventHandler(this.WizardPageFinish_ShowFromNext);
            // 
            // selfServiceFinishPageInfoContainer
            // 
            this.selfServiceFinishPageInfoContainer.BackColor = System.Drawing.Color.White;
            this.selfServiceFinishPageInfoContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.selfServiceFinishPageInfoContainer.Image = ((System.Drawing.Image)(resources.GetObject("selfServiceFinishPageInfoContainer.Image")));
            this.selfServiceFinishPageInfoContainer.Location = new System.Drawing.Point(0, 0);
            this.selfServiceFinishPageInfoContainer.Name = "selfServiceFinishPageInfoContainer";
            this.selfServiceFinishPageInfoContainer.PageText = "The wizard has completed configuring the installed Self Service Portal component" +
    " on this machine.  Click Finish to exit the wizard.";
            this.selfServiceFinishPageInfoContainer.PageTitle = "vCAC Software Configuration Wizard has completed";
            this.selfServiceFinishPageInfoContainer.Size = new System.Drawing.Size(684, 414);
            this.selfServiceFinishPageInfoContainer.TabIndex = 0;
            // 
            // wizardPageStartConfiguration
            // 
            this.wizardPageStartConfiguration.Controls.Add(this.startConfigurationHeader);
            this.wizardPageStartConfiguration.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizardPageStartConfiguration.IsFinishPage = false;
            this.wizardPageStartConfiguration.Location = new System.Drawing.Point(0, 0);
            this.wizardPageStartConfiguration.Name = "wizardPageStartConfiguration";
            this.wizardPageStartConfiguration.Size = new System.Drawing.Size(684, 414);
            this.wizardPageStartConfiguration.TabIndex = 7;
            this.wizardPageStartConfiguration.ShowFromNext += new System.EventHandler(this.WizardPageStartConfiguration_ShowFromNext);
            // 
            // startConfigurationHeader
            // 
            this.startConfigurationHeader.BackColor = System.Drawing.SystemColors.Control;
            this.startConfigurationHeader.CausesValidation = false;
            this.startConfigurationHeader.Description = "Start configuring the components";
            this.startConfigurationHeader.Image = ((System.Drawing.Image)(resources.GetObject("startConfigurationHeader.Image")));
            this.startConfigurationHeader.Location = new System.Drawing.Point(0, 2);
            this.startConfigurationHeader.Name = "startConfigurationHeader";
            this.startConfigurationHeader.Size = new System.Drawing.Size(684, 70);
            this.startConfigurationHeader.TabIndex = 1;
            this.startConfigurationHeader.Title = "Configuration";
            // 
            // wizardPageReadyToConfigure
            // 
            this.wizardPageReadyToConfigure.Controls.Add(this.readyToConfigureSelectedModelManagerWebHostnameText);
            this.wizardPageReadyToConfigure.Controls.Add(this.readyToConfigureSelectedModelManagerWebHostnameLabel);
            this.wizardPageReadyToConfigure.Controls.Add(this.readyToConfigureSelectedServiceUserNameText);
            this.wizardPageReadyToConfigure.Controls.Add(this.readyToConfigureSelectedServiceUserNameLabel);
            this.wizardPageReadyToConfigure.Controls.Add(this.readyToConfigureSummary);
            this.wizardPageReadyToConfigure.Controls.Add(this.readyToConfigureFeatureNameLabel);
            this.wizardPageReadyToConfigure.Controls.Add(this.readyToConfigureLabel);
            this.wizardPageReadyToConfigure.Controls.Add(this.readyToConfigureHeader);
            this.wizardPageReadyToConfigure.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizardPageReadyToConfigure.IsFinishPage = false;
            this.wizardPageReadyToConfigure.Location = new System.Drawing.Point(0, 0);
            this.wizardPageReadyToConfigure.Name = "wizardPageReadyToConfigure";
            this.wizardPageReadyToConfigure.Size = new System.Drawing.Size(684, 414);
            this.wizardPageReadyToConfigure.TabIndex = 6;
            this.wizardPageReadyToConfigure.CloseFromNext += new Gui.Wizard.PageEventHandler(this.WizardPageReadyToConfigure_Click);
            this.wizardPageReadyToConfigure.ShowFromNext += new System.EventHandler(this.WizardPageReadyToConfigure_ShowFromNext);
            // 
            // readyToConfigureSelectedModelManagerWebHostnameText
            // 
            this.readyToConfigureSelectedModelManagerWebHostnameText.AutoSize = true;
            this.readyToConfigureSelectedModelManagerWebHostnameText.Location = new System.Drawing.Point(264, 244);
            this.readyToConfigureSelectedModelManagerWebHostnameText.Name = "readyToConfigureSelectedModelManagerWebHostnameText";
            this.readyToConfigureSelectedModelManagerWebHostnameText.Size = new System.Drawing.Size(57, 13);
            this.readyToConfigureSelectedModelManagerWebHostnameText.TabIndex = 8;
            this.readyToConfigureSelectedModelManagerWebHostnameText.Text = "host name";
            // 
            // readyToConfigureSelectedModelManagerWebHostnameLabel
            // 
            this.readyToConfigureSelectedModelManagerWebHostnameLabel.AutoSize = true;
            this.readyToConfigureSelectedModelManagerWebHostnameLabel.Location = new System.Drawing.Point(81, 244);
            this.readyToConfigureSelectedModelManagerWebHostnameLabel.Name = "readyToConfigureSelectedModelManagerWebHostnameLabel";
            this.readyToConfigureSelectedModelManagerWebHostnameLabel.Size = new System.Drawing.Size(162, 13);
            this.readyToConfigureSelectedModelManagerWebHostnameLabel.TabIndex = 7;
            this.readyToConfigureSelectedModelManagerWebHostnameLabel.Text = "Model Manager Web host name:";
            // 
            // readyToConfigureSelectedServiceUserNameText
            // 
            this.readyToConfigureSelectedServiceUserNameText.AutoSize = true;
            this.readyToConfigureSelectedServiceUserNameText.Location = new System.Drawing.Point(263, 205);
            this.readyToConfigureSelectedServiceUserNameText.Name = "readyToConfigureSelectedServiceUserNameText";
            this.readyToConfigureSelectedServiceUserNameText.Size = new System.Drawing.Size(57, 13);
            this.readyToConfigureSelectedServiceUserNameText.TabIndex = 6;
            this.readyToConfigureSelectedServiceUserNameText.Text = "user name";
            // 
            // readyToConfigureSelectedServiceUserNameLabel
            // 
            this.readyToConfigureSelectedServiceUserNameLabel.AutoSize = true;
            this.readyToConfigureSelectedServiceUserNameLabel.Location = new System.Drawing.Point(81, 205);
            this.readyToConfigureSelectedServiceUserNameLabel.Name = "readyToConfigureSelectedServiceUserNameLabel";
            this.readyToConfigureSelectedServiceUserNameLabel.Size = new System.Drawing.Size(99, 13);
            this.readyToConfigureSelectedServiceUserNameLabel.TabIndex = 5;
            this.readyToConfigureSelectedServiceUserNameLabel.Text = "Service user name:";
            // 
            // readyToConfigureSummary
            // 
            this.readyToConfigureSummary.AutoSize = true;
            this.readyToConfigureSummary.Location = new System.Drawing.Point(61, 174);
            this.readyToConfigureSummary.Name = "readyToConfigureSummary";
            this.readyToConfigureSummary.Size = new System.Drawing.Size(122, 13);
            this.readyToConfigureSummary.TabIndex = 4;
            this.readyToConfigureSummary.Text = "Configuration summary:";
            // 
            // readyToConfigureFeatureNameLabel
            // 
            this.readyToConfigureFeatureNameLabel.AutoSize = true;
            this.readyToConfigureFeatureNameLabel.Location = new System.Drawing.Point(81, 132);
            this.readyToConfigureFeatureNameLabel.Name = "readyToConfigureFeatureNameLabel";
            this.readyToConfigureFeatureNameLabel.Size = new System.Drawing.Size(94, 13);
            this.readyToConfigureFeatureNameLabel.TabIndex = 3;
            this.readyToConfigureFeatureNameLabel.Text = "Self Service Portal";
            // 
            // readyToConfigureLabel
            // 
            this.readyToConfigureLabel.AutoSize = true;
            this.readyToConfigureLabel.Location = new System.Drawing.Point(60, 96);
            this.readyToConfigureLabel.Name = "readyToConfigureLabel";
            this.readyToConfigureLabel.Size = new System.Drawing.Size(206, 13);
            this.readyToConfigureLabel.TabIndex = 2;
            this.readyToConfigureLabel.Text = "Ready to configure the following feature:";
            // 
            // readyToConfigureHeader
            // 
            this.readyToConfigureHeader.BackColor = System.Drawing.SystemColors.Control;
            this.readyToConfigureHeader.CausesValidation = false;
            this.readyToConfigureHeader.Description = "Click Configure to start configuring the Self Service Portal component";
            this.readyToConfigureHeader.Image = ((System.Drawing.Image)(resources.GetObject("readyToConfigureHeader.Image")));
            this.readyToConfigureHeader.Location = new System.Drawing.Point(1, 1);
            this.readyToConfigureHeader.Name = "readyToConfigureHeader";
            this.readyToConfigureHeader.Size = new System.Drawing.Size(684, 70);
            this.readyToConfigureHeader.TabIndex = 1;
            this.readyToConfigureHeader.Title = "Ready to Configure";
            // 
            // wizardPageModelManagerInformation
            // 
            this.wizardPageModelManagerInformation.Controls.Add(this.serviceAccountGroupBox);
            this.wizardPageModelManagerInformation.Controls.Add(this.webSiteModelManagerConfigurationGroupBox);
            this.wizardPageModelManagerInformation.Controls.Add(this.modelManagerHeader);
            this.wizardPageModelManagerInformation.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizardPageModelManagerInformation.IsFinishPage = false;
            this.wizardPageModelManagerInformation.Location = new System.Drawing.Point(0, 0);
            this.wizardPageModelManagerInformation.Name = "wizardPageModelManagerInformation";
            this.wizardPageModelManagerInformation.Size = new System.Drawing.Size(684, 414);
            this.wizardPageModelManagerInformation.TabIndex = 9;
            this.wizardPageModelManagerInformation.CloseFromNext += new Gui.Wizard.PageEventHandler(this.WizardPageModelManagerInformation_CloseFromNext);
            // 
            // serviceAccountGroupBox
            // 
            this.serviceAccountGroupBox.Controls.Add(this.serviceAccountAddUserButton);
            this.serviceAccountGroupBox.Controls.Add(this.serviceAccountHelpLabel);
            this.serviceAccountGroupBox.Controls.Add(this.serviceAccountPasswordRetypeMaskedTextBox);
            this.serviceAccountGroupBox.Controls.Add(this.serviceAccountPasswordMaskedTextBox);
            this.serviceAccountGroupBox.Controls.Add(this.serviceAccountDomainUserTextBox);
            this.serviceAccountGroupBox.Controls.Add(this.serviceAccountPasswordRetypeLabel);
            this.serviceAccountGroupBox.Controls.Add(this.serviceAccountPasswordLabel);
            this.serviceAccountGroupBox.Controls.Add(this.serviceAccountDomainUserLabel);
            this.serviceAccountGroupBox.Location = new System.Drawing.Point(38, 78);
            this.serviceAccountGroupBox.Name = "serviceAccountGroupBox";
            this.serviceAccountGroupBox.Size = new System.Drawing.Size(608, 108);
            this.serviceAccountGroupBox.TabIndex = 13;
            this.serviceAccountGroupBox.TabStop = false;
            this.serviceAccountGroupBox.Text = " Service User Account";
            // 
            // serviceAccountAddUserButton
            // 
            this.serviceAccountAddUserButton.Location = new System.Drawing.Point(476, 14);
            this.serviceAccountAddUserButton.Name = "serviceAccountAddUserButton";
            this.serviceAccountAddUserButton.Size = new System.Drawing.Size(100, 23);
            this.serviceAccountAddUserButton.TabIndex = 3;
            this.serviceAccountAddUserButton.Text = "Add Current User";
            this.serviceAccountAddUserButton.UseVisualStyleBackColor = true;
            this.serviceAccountAddUserButton.Click += new System.EventHandler(this.ServiceAccountAddUserButton_Click);
            // 
            // serviceAccountHelpLabel
            // 
            this.serviceAccountHelpLabel.AutoSize = true;
            this.serviceAccountHelpLabel.Location = new System.Drawing.Point(18, 113);
            this.serviceAccountHelpLabel.Name = "serviceAccountHelpLabel";
            this.serviceAccountHelpLabel.Size = new System.Drawing.Size(510, 26);
            this.serviceAccountHelpLabel.TabIndex = 6;
            this.serviceAccountHelpLabel.Text = "The service account must have access to the database server as well as being the " +
                "owner of the selected\r\ndatabase.";
            // 
            // serviceAccountPasswordRetypeMaskedTextBox
            // 
            this.serviceAccountPasswordRetypeMaskedTextBox.Location = new System.Drawing.Point(217, 75);
            this.serviceAccountPasswordRetypeMaskedTextBox.Name = "serviceAccountPasswordRetypeMaskedTextBox";
            this.serviceAccountPasswordRetypeMaskedTextBox.PasswordChar = '*';
            this.serviceAccountPasswordRetypeMaskedTextBox.Size = new System.Drawing.Size(230, 21);
            this.serviceAccountPasswordRetypeMaskedTextBox.TabIndex = 5;
            // 
            // serviceAccountPasswordMaskedTextBox
            // 
            this.serviceAccountPasswordMaskedTextBox.Location = new System.Drawing.Point(217, 46);
            this.serviceAccountPasswordMaskedTextBox.Name = "serviceAccountPasswordMaskedTextBox";
            this.serviceAccountPasswordMaskedTextBox.PasswordChar = '*';
            this.serviceAccountPasswordMaskedTextBox.Size = new System.Drawing.Size(229, 21);
            this.serviceAccountPasswordMaskedTextBox.TabIndex = 4;
            // 
            // serviceAccountDomainUserTextBox
            // 
            this.serviceAccountDomainUserTextBox.Location = new System.Drawing.Point(217, 16);
            this.serviceAccountDomainUserTextBox.Name = "serviceAccountDomainUserTextBox";
            this.serviceAccountDomainUserTextBox.Size = new System.Drawing.Size(230, 21);
            this.serviceAccountDomainUserTextBox.TabIndex = 2;
            // 
            // serviceAccountPasswordRetypeLabel
            // 
            this.serviceAccountPasswordRetypeLabel.AutoSize = true;
            this.serviceAccountPasswordRetypeLabel.Location = new System.Drawing.Point(18, 79);
            this.serviceAccountPasswordRetypeLabel.Name = "serviceAccountPasswordRetypeLabel";
            this.serviceAccountPasswordRetypeLabel.Size = new System.Drawing.Size(95, 13);
            this.serviceAccountPasswordRetypeLabel.TabIndex = 2;
            this.serviceAccountPasswordRetypeLabel.Text = "Retype password:";
            // 
            // serviceAccountPasswordLabel
            // 
            this.serviceAccountPasswordLabel.AutoSize = true;
            this.serviceAccountPasswordLabel.Location = new System.Drawing.Point(18, 49);
            this.serviceAccountPasswordLabel.Name = "serviceAccountPasswordLabel";
            this.serviceAccountPasswordLabel.Size = new System.Drawing.Size(57, 13);
            this.serviceAccountPasswordLabel.TabIndex = 1;
            this.serviceAccountPasswordLabel.Text = "Password:";
            // 
            // serviceAccountDomainUserLabel
            // 
            this.serviceAccountDomainUserLabel.AutoSize = true;
            this.serviceAccountDomainUserLabel.Location = new System.Drawing.Point(18, 22);
            this.serviceAccountDomainUserLabel.Name = "serviceAccountDomainUserLabel";
            this.serviceAccountDomainUserLabel.Size = new System.Drawing.Size(182, 13);
            this.serviceAccountDomainUserLabel.TabIndex = 0;
            this.serviceAccountDomainUserLabel.Text = "User name in DOMAIN\\USER format:";
            // 
            // webSiteModelManagerConfigurationGroupBox
            // 
            this.webSiteModelManagerConfigurationGroupBox.Controls.Add(this.modelManagerAdminUserAccountHelpLabel);
            this.webSiteModelManagerConfigurationGroupBox.Controls.Add(this.modelManagerAdminUserRetypePasswordMaskedTextBox);
            this.webSiteModelManagerConfigurationGroupBox.Controls.Add(this.modelManagerAdminUserRetypePasswordLabel);
            this.webSiteModelManagerConfigurationGroupBox.Controls.Add(this.modelManagerAdminUserPasswordMaskedTextBox);
            this.webSiteModelManagerConfigurationGroupBox.Controls.Add(this.modelManagerAdminUserPasswordLabel);
            this.webSiteModelManagerConfigurationGroupBox.Controls.Add(this.modelManagerAdminUserNameTextBox);
            this.webSiteModelManagerConfigurationGroupBox.Controls.Add(this.modelManagerAdminUserNameLabel);
            this.webSiteModelManagerConfigurationGroupBox.Controls.Add(this.modelManagerHostHttpsPortHelpLabel);
            this.webSiteModelManagerConfigurationGroupBox.Controls.Add(this.modelManagerWebValidateButton);
            this.webSiteModelManagerConfigurationGroupBox.Controls.Add(this.modelManagerWebHostNameTextBox);
            this.webSiteModelManagerConfigurationGroupBox.Controls.Add(this.modelManagerWebHostNameLabel);
            this.webSiteModelManagerConfigurationGroupBox.Location = new System.Drawing.Point(38, 192);
            this.webSiteModelManagerConfigurationGroupBox.Name = "webSiteModelManagerConfigurationGroupBox";
            this.webSiteModelManagerConfigurationGroupBox.Size = new System.Drawing.Size(608, 214);
            this.webSiteModelManagerConfigurationGroupBox.TabIndex = 12;
            this.webSiteModelManagerConfigurationGroupBox.TabStop = false;
            this.webSiteModelManagerConfigurationGroupBox.Text = "  Model Manager Configuration: ";
            // 
            // modelManagerAdminUserAccountHelpLabel
            // 
            this.modelManagerAdminUserAccountHelpLabel.AutoSize = true;
            this.modelManagerAdminUserAccountHelpLabel.Location = new System.Drawing.Point(24, 187);
            this.modelManagerAdminUserAccountHelpLabel.Name = "modelManagerAdminUserAccountHelpLabel";
            this.modelManagerAdminUserAccountHelpLabel.Size = new System.Drawing.Size(463, 13);
            this.modelManagerAdminUserAccountHelpLabel.TabIndex = 15;
            this.modelManagerAdminUserAccountHelpLabel.Text = "Note:  The Model Manager administration account is the account that was used to i" +
    "nstall vCAC.";
            // 
            // modelManagerAdminUserRetypePasswordMaskedTextBox
            // 
            this.modelManagerAdminUserRetypePasswordMaskedTextBox.Location = new System.Drawing.Point(217, 157);
            this.modelManagerAdminUserRetypePasswordMaskedTextBox.Name = "modelManagerAdminUserRetypePasswordMaskedTextBox";
            this.modelManagerAdminUserRetypePasswordMaskedTextBox.PasswordChar = '*';
            this.modelManagerAdminUserRetypePasswordMaskedTextBox.Size = new System.Drawing.Size(230, 21);
            this.modelManagerAdminUserRetypePasswordMaskedTextBox.TabIndex = 14;
            // 
            // modelManagerAdminUserRetypePasswordLabel
            // 
            this.modelManagerAdminUserRetypePasswordLabel.AutoSize = true;
            this.modelManagerAdminUserRetypePasswordLabel.Location = new System.Drawing.Point(23, 160);
            this.modelManagerAdminUserRetypePasswordLabel.Name = "modelManagerAdminUserRetypePasswordLabel";
            this.modelManagerAdminUserRetypePasswordLabel.Size = new System.Drawing.Size(95, 13);
            this.modelManagerAdminUserRetypePasswordLabel.TabIndex = 13;
            this.modelManagerAdminUserRetypePasswordLabel.Text = "Retype password:";
            // 
            // modelManagerAdminUserPasswordMaskedTextBox
            // 
            this.modelManagerAdminUserPasswordMaskedTextBox.Location = new System.Drawing.Point(217, 123);
            this.modelManagerAdminUserPasswordMaskedTextBox.Name = "modelManagerAdminUserPasswordMaskedTextBox";
            this.modelManagerAdminUserPasswordMaskedTextBox.PasswordChar = '*';
            this.modelManagerAdminUserPasswordMaskedTextBox.Size = new System.Drawing.Size(230, 21);
            this.modelManagerAdminUserPasswordMaskedTextBox.TabIndex = 12;
            // 
            // modelManagerAdminUserPasswordLabel
            // 
            this.modelManagerAdminUserPasswordLabel.AutoSize = true;
            this.modelManagerAdminUserPasswordLabel.Location = new System.Drawing.Point(24, 125);
            this.modelManagerAdminUserPasswordLabel.Name = "modelManagerAdminUserPasswordLabel";
            this.modelManagerAdminUserPasswordLabel.Size = new System.Drawing.Size(57, 13);
            this.modelManagerAdminUserPasswordLabel.TabIndex = 11;
            this.modelManagerAdminUserPasswordLabel.Text = "Password:";
            // 
            // modelManagerAdminUserNameTextBox
            // 
            this.modelManagerAdminUserNameTextBox.Location = new System.Drawing.Point(217, 88);
            this.modelManagerAdminUserNameTextBox.Name = "modelManagerAdminUserNameTextBox";
            this.modelManagerAdminUserNameTextBox.Size = new System.Drawing.Size(229, 21);
            this.modelManagerAdminUserNameTextBox.TabIndex = 9;
            // 
            // modelManagerAdminUserNameLabel
            // 
            this.modelManagerAdminUserNameLabel.AutoSize = true;
            this.modelManagerAdminUserNameLabel.Location = new System.Drawing.Point(23, 91);
            this.modelManagerAdminUserNameLabel.Name = "modelManagerAdminUserNameLabel";
            this.modelManagerAdminUserNameLabel.Size = new System.Drawing.Size(184, 13);
            this.modelManagerAdminUserNameLabel.TabIndex = 8;
            this.modelManagerAdminUserNameLabel.Text = "Admin user in DOMAIN\\USER format:";
            // 
            // modelManagerHostHttpsPortHelpLabel
            // 
            this.modelManagerHostHttpsPortHelpLabel.AutoSize = true;
            this.modelManagerHostHttpsPortHelpLabel.Location = new System.Drawing.Point(22, 59);
            this.modelManagerHostHttpsPortHelpLabel.Name = "modelManagerHostHttpsPortHelpLabel";
            this.modelManagerHostHttpsPortHelpLabel.Size = new System.Drawing.Size(534, 13);
            this.modelManagerHostHttpsPortHelpLabel.TabIndex = 7;
            this.modelManagerHostHttpsPortHelpLabel.Text = "Use the host name:port format if the Model Manager Web is currently configured to" +
    " use non default 443 port.";
            // 
            // modelManagerWebValidateButton
            // 
            this.modelManagerWebValidateButton.Location = new System.Drawing.Point(476, 25);
            this.modelManagerWebValidateButton.Name = "modelManagerWebValidateButton";
            this.modelManagerWebValidateButton.Size = new System.Drawing.Size(66, 23);
            this.modelManagerWebValidateButton.TabIndex = 6;
            this.modelManagerWebValidateButton.Text = "&Test";
            this.modelManagerWebValidateButton.UseVisualStyleBackColor = true;
            this.modelManagerWebValidateButton.Click += new System.EventHandler(this.ModelManagerWebValidateButton_Click);
            // 
            // modelManagerWebHostNameTextBox
            // 
            this.modelManagerWebHostNameTextBox.Location = new System.Drawing.Point(117, 26);
            this.modelManagerWebHostNameTextBox.Name = "modelManagerWebHostNameTextBox";
            this.modelManagerWebHostNameTextBox.Size = new System.Drawing.Size(330, 21);
            this.modelManagerWebHostNameTextBox.TabIndex = 5;
            // 
            // modelManagerWebHostNameLabel
            // 
            this.modelManagerWebHostNameLabel.AutoSize = true;
            this.modelManagerWebHostNameLabel.Location = new System.Drawing.Point(21, 28);
            this.modelManagerWebHostNameLabel.Name = "modelManagerWebHostNameLabel";
            this.modelManagerWebHostNameLabel.Size = new System.Drawing.Size(62, 13);
            this.modelManagerWebHostNameLabel.TabIndex = 0;
            this.modelManagerWebHostNameLabel.Text = "Host name:";
            // 
            // modelManagerHeader
            // 
            this.modelManagerHeader.BackColor = System.Drawing.SystemColors.Control;
            this.modelManagerHeader.CausesValidation = false;
            this.modelManagerHeader.Description = "Enter Model Manager Host Name and Administration Account";
            this.modelManagerHeader.Image = ((System.Drawing.Image)(resources.GetObject("modelManagerHeader.Image")));
            this.modelManagerHeader.Location = new System.Drawing.Point(0, 2);
            this.modelManagerHeader.Name = "modelManagerHeader";
            this.modelManagerHeader.Size = new System.Drawing.Size(684, 70);
            this.modelManagerHeader.TabIndex = 1;
            this.modelManagerHeader.Title = "Self Service Portal Model Manager Information";
            // 
            // webSiteSuppressCertificateMismatchCheckBox
            // 
            this.webSiteSuppressCertificateMismatchCheckBox.AutoSize = true;
            this.webSiteSuppressCertificateMismatchCheckBox.Location = new System.Drawing.Point(13, 138);
            this.webSiteSuppressCertificateMismatchCheckBox.Name = "webSiteSuppressCertificateMismatchCheckBox";
            this.webSiteSuppressCertificateMismatchCheckBox.Size = new System.Drawing.Size(216, 17);
            this.webSiteSuppressCertificateMismatchCheckBox.TabIndex = 20;
            this.webSiteSuppressCertificateMismatchCheckBox.Text = "Suppress certificate mismatch checking.";
            this.webSiteSuppressCertificateMismatchCheckBox.UseVisualStyleBackColor = true;
            // 
            // SelfServiceMainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(684, 462);
            this.Controls.Add(this.selfServiceWizard);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(700, 500);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(700, 500);
            this.Name = "SelfServiceMainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "vCAC Software Configuration Wizard";
            this.selfServiceWizard.ResumeLayout(false);
            this.wizardPageWebsite.ResumeLayout(false);
            this.wizardPageWebsite.PerformLayout();
            this.webSiteHttpsProtocolGroupBox.ResumeLayout(false);
            this.webSiteHttpsProtocolGroupBox.PerformLayout();
            this.webSiteLogConfigurationGroupBox.ResumeLayout(false);
            this.webSiteLogConfigurationGroupBox.PerformLayout();
            this.webSiteWebAppGroupBox.ResumeLayout(false);
            this.webSiteWebAppGroupBox.PerformLayout();
            this.wizardPageDatabaseInformation.ResumeLayout(false);
            this.databaseInformationAuthenticationTypeGroupBox.ResumeLayout(false);
            this.databaseInformationAuthenticationTypeGroupBox.PerformLayout();
            this.databaseServerInstanceAndNameInformationGroupBox.ResumeLayout(false);
            this.databaseServerInstanceAndNameInformationGroupBox.PerformLayout();
            this.wizardPageStart.ResumeLayout(false);
            this.selfServiceStartPageInfoContainer.ResumeLayout(false);
            this.selfServiceStartPageInfoContainer.PerformLayout();
            this.wizardPageFinish.ResumeLayout(false);
            this.wizardPageStartConfiguration.ResumeLayout(false);
            this.wizardPageReadyToConfigure.ResumeLayout(false);
            this.wizardPageReadyToConfigure.PerformLayout();
            this.wizardPageModelManagerInformation.ResumeLayout(false);
            this.serviceAccountGroupBox.ResumeLayout(false);
            this.serviceAccountGroupBox.PerformLayout();
            this.webSiteModelManagerConfigurationGroupBox.ResumeLayout(false);
            this.webSiteModelManagerConfigurationGroupBox.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
