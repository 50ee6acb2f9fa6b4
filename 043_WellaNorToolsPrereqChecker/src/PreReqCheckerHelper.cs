/*
 * Defines a catalogue of host prerequisite checks and presents their results. Each check fills in
 * a CheckerRules record: name, description, status, result text, troubleshooting guide and error
 * code. BuildChecklist maps each ComponentTypes value to a dictionary of rule names and deferred
 * check delegates, so no registry, IIS, WMI or service probe runs until a caller invokes them.
 * Each check starts from a default record and overwrites Status and Result when its probe answers.
 * The grouped results are then drawn into a TreeView by FillTreeView or flattened to JSON by
 * SerializePrereqCheckerResult.
 */
using System;
using System.Collections.Generic;
using System.Data.Services.Client;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Security;
using System.Security;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using WellaNor.Repository;
using WellaNor.Repository.RepositoryModel;
using Microsoft.VisualBasic.Devices;
using Microsoft.Win32;
using EvteTo.RaldaVik.ComponentHelper;
using EvteTo.RaldaVik.Utilities;

namespace WellaNor.Tools.PrereqChecker
{
    /// <summary>
    /// All checks are static and read no shared mutable state, so each can be called on its own and
    /// in any order. The only instance member is the Errors list. The public string constants are
    /// the shared vocabulary: rule names serve as lookup keys, and status strings serve as image
    /// keys in FillTreeView.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public class PreReqCheckerHelper
    {
        #region CONSTANTS

        //double value(1.99) is used to match OS Memory
        private const double MemoryRequired = 1.99;

        /// <summary>
        /// Minimum logical processor count for CheckProcessorRequirements; a machine below it gets
        /// a Warning status, not NotOk.
        /// </summary>
        private const int NumberOfProcessorsRequired = 2;

        /// <summary>
        /// Windows service name handed to ServiceHelper.IsWindowsServiceRunning by
        /// CheckSecondaryLogOnService.
        /// </summary>
        private const string SecondaryLogOnServiceName = "seclogon";

        /// <summary>
        /// Version text passed to the installed-check helper by CheckPowerCliIsInstalled; how it is
        /// compared is decided inside that helper.
        /// </summary>
        private const string PowerCliVersion = "5.0";
        /// <summary>
        /// Substring looked for in the Name of each product WMI reports in
        /// CheckCommonCatalogIsNotInstalled; String.Contains is an ordinal, case-sensitive match,
        /// so any product whose name includes this text counts as installed.
        /// </summary>
        private const string CommonCatalogApplicationName = "Common Components Catalog";
        public const string ExecutableNameAtBuildTime = "vCACSuiteInstaller";

        /// <summary>
        /// NotOkStatus, OkStatus and WarningStatus are also keys of the image map in FillTreeView,
        /// so any rule drawn there must carry one of these three; FailedStatus and FixedStatus have
        /// no image entry.
        /// </summary>
        public const string NotOkStatus = "Not OK";
        public const string OkStatus = "OK";
        public const string WarningStatus = "Warning";
        public const string FailedStatus = "Failed";
        public const string FixedStatus = "Fixed";
        public const string IncorrectSettingResult = "Incorrect Setting";
        public const string IncorrectSettingResultOrUnableToCheck =
            "Incorrect Setting or not able to check";
        /// <summary>
        /// Result strings are display text stored in CheckerRules.Result; each check picks one per
        /// branch, and none of them is parsed back by the code here.
        /// </summary>
        public const string RunningResult = "Running";
        public const string NotRunningResult = "Not Running";
        public const string NotRespondingResult = "Not Responding";
        public const string NotRunningResultOrUnableToCheck =
            "Not Running or not able to check";
        public const string InstalledResult = "Installed";
        public const string NotInstalledResult = "Not Installed";
        public const string UnknownResult = "Unknown";
        public const string EnabledResult = "Enabled";
        public const string DisabledResult = "Disabled";
        public const string ProfileOkResult = "Profile is OK";
        public const string ProfileTemporaryResult = "Profile is temporary";
        public const string AllowResult = "Allow";
        public const string DenyResult = "Deny";
        public const string ModifiedResult = "Modified";
        public const string UnmodifiedResult = "UnModified";
        public const string OfflineResult = "Offline";
        public const string OnlineResult = "Online";
        public const string OffResult = "Off";
        public const string OnResult = "On";
        public const string PresentResult = "Present";
        public const string NotPresentResult = "Not Present";
        public const string PendingResult = "Pending";
        public const string NotPendingResult = "Not Pending";

        // check rule codes
        public const string AnonymousAuthenticationStatusRuleName
            = "AnonymousAuthenticationStatus";

        /// <summary>
        /// Rule names are keys of the inner dictionaries built by BuildChecklist and the
        /// de-duplication key in SerializePrereqCheckerResult, so two different checks must never
        /// share a name.
        /// </summary>
        public const string IisServerRuleName = "IISServer";

        public const string WindowsAuthenticationExtendedProtectionRuleName
            = "WindowsAuthenticationExtendedProtection";

        public const string WindowsAuthenticationKernelModeRuleName
            = "WindowsAuthenticationKernelMode";

        public const string WindowsAuthenticationStatusRuleName = "WindowsAuthenticationStatus";

        public const string WindowsAuthenticationNegotiateProviderRuleName
            = "WindowsAuthenticationNegotiateProvider";

        public const string WindowsAuthenticationNtlmProviderRuleName
            = "WindowsAuthenticationNtlmProvider";

        public const string JavaRuleName = "Java";
        public const string MsdtcRuleName = "MSDTC";
        public const string SecondaryLogOnServiceRuleName = "SecondaryLogOnService";
        public const string FirewallRuleName = "FIREWALL";
        /// <summary>
        /// The IIS module rule names from here to HttpRedirect are also the registry value names
        /// read under the InetStp Components key and the resource names used for the module guides,
        /// so renaming one changes all three lookups at once.
        /// </summary>
        public const string WindowsAuthenticationRuleName = "WindowsAuthentication";
        public const string StaticContentRuleName = "StaticContent";
        public const string DefaultDocumentRuleName = "DefaultDocument";
        public const string AspNetRuleName = "ASPNET";
        public const string IsapiExtensionsRuleName = "ISAPIExtensions";
        public const string IsapiFilterRuleName = "ISAPIFilter";
        public const string AspNet45RuleName = "ASPNET45";
        public const string HttpRedirectRuleName = "HttpRedirect";
        public const string ConfigurationApiRuleName = "ConfigurationApi";
        public const string NetEnvironmentRuleName = "NetEnvironment";
        public const string ProcessModelRuleName = "ProcessModel";
        public const string HttpActivationRuleName = "HttpActivation";
        public const string NonHttpActivationRuleName = "NonHttpActivation";
        public const string WcfActivationRuleName = "WcfActivation";
        public const string LoopbackCheckRuleName = "LoopbackCheck";
        public const string FipsRuleName = "Fips";
        public const string ProcessorRuleName = "ProcessorRequirement";
        public const string MemoryRuleName = "MemoryRequirement";
        public const string RegistryKeyPermissionRuleName = "RegistryKeyPermissionCheck";
        public const string WebDavRuleName = "WebDAV";
        public const string DemAgentStatusRuleName = "DEM";
        public const string IisSiteSettingOverrideModeRuleName = "SiteSettingOverrideMode";
        public const string PowerShellRuleName = "PowerShell";
        public const string PowerShellScriptExecutionRuleName = "PowerShellScriptExecution";
        public const string UserProfileCheckRuleName = "UserProfileCheck";
        public const string EvteToPowerCliRuleName = "EvteToPowerCLI";
        public const string DemAgentInstallerRuleName = "DemAgentInstaller";
        public const string IisAspNetImpersonationRuleName = "IisAspNetImpersonation";
        public const string RebootPendingRuleName = "RebootPending";
        public const string CommonCatalogStatusRuleName = "CommonComponentsCatalog";
        public const string IisSessionStateRuleName = "SessionState";
        public const string IisResetRuleName = "IisResetCheck";
        public const string Tls12RuleName = "Tls12Check";
        public const string NetAppStrongCryptoRuleName = "NetAppStrongCryptCheck";
        public const string NetAppDefaultTlsVersionRuleName = "NetAppDefaultTlsVersionCheck";

        // check rule descriptions
        public const string DemAgentStatusRuleDescription
            = "Distributed Execution Manager Status";

        /// <summary>
        /// Descriptions go into CheckerRules.RuleDescription and are serialized as they are; they
        /// are human-readable text and are never used as keys.
        /// </summary>
        public const string FeaturePackDescription = "Feature Pack";
        public const string FipsRuleDescription = "Federal Information Processing Standards (FIPS)";
        public const string IisServerRuleDescription = "IIS Server";

        public const string IisAnonymousAuthenticationStatusDescription
            = "IIS Server AnonymousAuthentication Status";

        public const string WebDavDescription = "IIS Server Web-based Distributed Authoring and Versioning";

        public const string IisWinAuthenticationExtendedProtectionDescription =
            "IIS Server WindowsAuthentication Extended Protection";

        public const string IisWinAuthenticationKernelModeDescription =
            "IIS Server WindowsAuthentication Kernel Mode";

        public const string IisWinAuthenticationStatusDescription =
            "IIS Server WindowsAuthentication Status";

        public const string IisWinAuthenticationNegotiateProviderDescription =
            "IIS Server WindowsAuthentication Negotiate Provider";

        public const string IisSiteSettingOverrideModeRuleDescription =
            "IIS Server Site Setting OverrideMode";

        public const string IisWinAuthenticationNtlmProviderDescription =
            "IIS Server WindowsAuthentication NTLM Provider";

        public const string JavaRuleDescription = "Java 1.8 update 201(64-bit) status";
        public const string LogOnAsBatchJobRuleDescription =
            "Batch Logon right for Model Manager Web service account";

        public const string LogOnAsServiceJobRuleDescription =
            "Service Logon right for Manager Service account";

        public const string LoopbackCheckRuleDescription = "Authentication loopback check";
        public const string MemoryRuleDescription = "Minimum Memory Requirement";
        public const string MsdtcRuleDescription = "Microsoft Distributed Transaction Coordinator Service";
        public const string PowerShellRuleDescription = "Windows PowerShell Version 3.0";
        public const string PowerShellScriptExecutionRuleDescription
            = "Check that Group Policy enable PowerShell script execution";
        public const string ProcessorRuleDescription = "Minimum Processor Requirement";
        public const string SecondaryLogOnServiceRuleDescription = "Secondary Logon Service";
        public const string UserProfileCheckRuleDescription
            = "Check that the current user profile is not temporary";

        public const string EvteToPowerCliRuleDescription = "EvteTo vSphere PowerCLI";
        public const string FirewallRuleDescription = "Microsoft Windows Firewall";
        public const string DemAgentInstallerRuleDescription = "DEM Agent MSI Installer";
        public const string IisAspNetImpersonationRuleDescription
            = "Check that IIS ASP.NET Impersonation Authentication is disabled";

        public const string RebootPendingRuleDescription
            = "Check if reboot is pending";

        public const string CommonCatalogStatusRuleDescription
            = "Check that Common Components Catalog is not installed";

        public const string IisSessionStateRuleDescription
            = "Check that IIS Session State is configured correctly";

        public const string IisResetRuleDescription
            = "Check that IIS is able to reset";
        public const string Tls12RuleDescription = "Check that TLS 1.2 is enabled";
        public const string NetAppStrongCryptoDescription = "Check that strong cryptography is enabled for .NET applications";
        public const string NetAppDefaultTlsVersionDescription = "Check that System default TLS version is enabled for .NET applications";

        // workflow names
        public const string DatabaseWorkflowName = "CoreInstallDatabase.xaml";
        public const string RepositoryWorkflowName = "CoreInstallModelManager.xaml";
        public const string WebsiteWorkflowName = "CoreInstallWebsite.xaml";
        public const string ManagerServiceWorkflowName = "CoreInstallManagerService.xaml";
        public const string DemInstallWorkflowName = "DemInstall.xaml";
        public const string SelfServiceInstallWorkflowName = "SelfServiceInstallWebsite.xaml";
        public const string DemUpgradeWorkflowName = "CoreUpgradeDemAgent.xaml";
        public const string CdkUpgradeWorkflowName = "CoreUpgradeCdkWorkflows.xaml";
        public const string FeaturePackUpgradeWorkflowName = "CoreUpgradeFeaturePack.xaml";
        public const string CommonComponentsCatalogWorkflowName = "CCCUpgrade.xaml";
        #endregion

        #region CONSTRUCTOR

        /// <summary>
        /// Creates the Errors list up front so holders of an instance can add to it without a null
        /// check.
        /// </summary>
        public PreReqCheckerHelper()
        {
            Errors = new List<string>();
        }
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Error texts gathered by whoever holds an instance; the private setter fixes the list
        /// object after construction while its contents stay mutable.
        /// </summary>
        public List<string> Errors
        {
            get;
            private set;
        }
        #endregion

        #region METHODS

        /// <summary>
        /// Rebuilds the tree from scratch: one root, one child per component type in the order the
        /// dictionary enumerates its keys, and one grandchild per rule with an icon chosen by its
        /// status. Feature nodes keep the ComponentTypes value in Tag and rule nodes keep the
        /// CheckerRules object itself, so selection handlers can reach the data without parsing
        /// node text.
        /// </summary>
        public static void FillTreeView(PrereqCheckerResultDictionary result, TreeView treeViewRules)
        {
            // Maps the three status strings and two node kinds to positions in the ImageList
            // attached to treeViewRules; the numbers are image indexes, not status codes.
            var images = new Dictionary<string, int>()
            {
                {NotOkStatus, 0},
                {OkStatus, 1},
                {WarningStatus, 2},
                {"Feature", 3},
                {"Root", 4},
            };

            // Clearing first lets the method be called again with fresh results without adding a
            // second root beside the old one.
            treeViewRules.Nodes.Clear();
            // The root label comes from the PreReqChecker resource string and gets the Root image
            // for both normal and selected state.
            var parentNode = treeViewRules.Nodes.Add(PrereqCheckerAppResource.PreReqChecker);
            parentNode.ImageIndex = images["Root"];
            parentNode.SelectedImageIndex = images["Root"];

            // The explicit ComponentTypes in the foreach casts each key, so every key of the
            // result dictionary must be a ComponentTypes value.
            foreach (ComponentTypes featureType in result.Keys)
            {
                var featureNode = parentNode.Nodes.Add(featureType.ToString());
                // Feature nodes use the same image when selected, copied from ImageIndex so the
                // two cannot drift apart.
                featureNode.ImageIndex = images["Feature"];
                featureNode.SelectedImageIndex = featureNode.ImageIndex;
                featureNode.Tag = featureType;

                var featureRules = result[featureType];
                foreach (var rule in featureRules)
                {
                    var ruleNode = featureNode.Nodes.Add(rule.ToString());
                    ruleNode.Tag = rule;
                    // rule.Status must be exactly NotOkStatus, OkStatus or WarningStatus; any
                    // other value, including null, FailedStatus or FixedStatus, makes the
                    // dictionary indexer throw KeyNotFoundException or ArgumentNullException while
                    // the tree is only partly filled.
                    ruleNode.ImageIndex = images[rule.Status];
                    ruleNode.SelectedImageIndex = images[rule.Status];
                }
            }

            // Expanding after all nodes exist shows every rule without the user opening each
            // feature by hand.
            treeViewRules.ExpandAll();
        }

        /// <summary>
        /// Flattens the grouped results into one JSON array. Rules are read key by key and, within
        /// a key, in list order; null rules are skipped. A rule whose RuleName was already emitted
        /// under an earlier key is dropped. A check listed under several types, such as
        /// MemoryRequirement, therefore appears once, with the RuleType of the first key that held
        /// it.
        /// </summary>
        public static string SerializePrereqCheckerResult(PrereqCheckerResultDictionary checkResults)
        {
            // Typed as object because the entries are anonymous-type instances whose type cannot
            // be named here.
            var collection = new List<object>();
            var jsonSerializer = new JavaScriptSerializer();
            // The foreach cast requires every key to be a ComponentTypes value, as in
            // FillTreeView.
            foreach (ComponentTypes key in checkResults.Keys)
            {
                var checkerRuleses = checkResults[key];
                foreach (var rule in checkerRuleses)
                {
                    // Null entries are tolerated here, unlike in FillTreeView, and simply leave no
                    // trace in the output.
                    if (rule == null)
                    {
                        continue;
                    }

                    //Ignore duplicates
                    if (!collection.Cast<dynamic>().Any(pr => pr.RuleName == rule.RuleName))
                    {
                        // The anonymous object fixes the JSON property names: RuleName,
                        // RuleDescription, Status, Result, RuleType, SuccessMessage and
                        // TroubleshootingGuide; ErrorCode is not written. RuleType is the enum
                        // name as text, e.g. "Infrastructure". The duplicate test above reads
                        // RuleName through dynamic binding, which works on these anonymous objects
                        // because they are created in this same assembly.
                        collection.Add(new
                        {
                            rule.RuleName,
                            rule.RuleDescription,
                            rule.Status,
                            rule.Result,
                            RuleType = key.ToString(),
                            rule.SuccessMessage,
                            rule.TroubleshootingGuide
                        });
                    }
                }
            }
  
            // JavaScriptSerializer writes the list as a JSON array of objects; with no non-null
            // rules the result is "[]".
            return jsonSerializer.Serialize(collection);
        }

        /// <summary>
        /// Returns, for each of five component types, a map from rule name to a delegate that runs
        /// the check when invoked; building the map performs no checks. The lambdas capture
        /// parameters, so DatabaseInstance, PowerShellVersion, WebsiteName, HttpsPort and IsUpgrade
        /// are read when each delegate runs, not now. Some entries hold null instead of a delegate,
        /// so callers must test each value before invoking it.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [SuppressMessage("Microsoft.Maintainability", "CA1505:AvoidUnmaintainableCode")]
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public static Dictionary<ComponentTypes, Dictionary<string, Func<CheckerRules>>>
            BuildChecklist(PrereqCheckerParameters parameters)
        {
            // The OS version is read once here and decides which of the optional delegates below
            // are created.
            var osVersion = Environment.OSVersion;
            Func<CheckerRules> wcfCheckRule = null;
            Func<CheckerRules> aspNet45CheckRule = null;
            Func<CheckerRules> commonCatalogCheckRule = null;

            // Only version 6.1 gets the WCF activation feature check; on any other version
            // wcfCheckRule stays null, and so does the WcfActivation entry of the Default map.
            if (osVersion.Version.Major == 6 && osVersion.Version.Minor == 1)
            {
                wcfCheckRule = () =>
                {
                    return CheckServerFeature(Win32ServerFeature.WcfActivation);
                };
            }

            // Only version 6.2 gets the ASP.NET 4.5 module check, run through the same
            // registry-based module helper as the other IIS modules; elsewhere the AspNet45 entry
            // holds null.
            if (osVersion.Version.Major == 6 && osVersion.Version.Minor == 2)
            {
                aspNet45CheckRule = () =>
                {
                    return CheckIis7SubcomponentModuleIsInstalled(
                        "SOFTWARE\\Microsoft\\InetStp\\Components", AspNet45RuleName);
                };
            }

            // The Common Components Catalog check is created only for upgrades; on a fresh install
            // every CommonComponentsCatalog entry in the returned map is null.
            if (parameters.IsUpgrade)
            {
                commonCatalogCheckRule = () =>
                {
                    return CheckCommonCatalogIsNotInstalled();
                };
            }

            // The same rule name appears under several component types with separate delegate
            // instances, so running several types runs such a check once per type;
            // SerializePrereqCheckerResult later keeps only the first result per name. Within one
            // inner dictionary each key must be unique, or the collection initializer throws
            // ArgumentException when this method runs.
            var result = new Dictionary<ComponentTypes, Dictionary<string, Func<CheckerRules>>>
            {
                {
                    ComponentTypes.BaseServices,
                    new Dictionary<string, Func<CheckerRules>>
                    {
                       {
                            FirewallRuleName,
                            () =>
                            {
                                return CheckFirewallIsDisabled();
                            }
                        },
                        {
                            MsdtcRuleName,
                            () =>
                            {
                                // Only BaseServices passes the configured database instance to the
                                // MSDTC check; the other types pass null, which selects the
                                // local-only result texts in CheckMsdtcSettings.
                                return CheckMsdtcSettings(parameters.DatabaseInstance);
                            }
                        },
                        {
                            JavaRuleName,
                            () =>
                            {
                                return CheckCorrectJavaIsInstalled();
                            }
                        },
                        {
                            MemoryRuleName,
                            () =>
                            {
                                return CheckMemory();
                            }
                        },
                        {
                            ProcessorRuleName,
                            () =>
                            {
                                return CheckProcessorRequirements();
                            }
                        },
                        {
                            CommonCatalogStatusRuleName,
                            commonCatalogCheckRule
                        },
                        {
                            PowerShellRuleName,
                            () =>
                            {
                                return CheckPowerShellVersion(parameters.PowerShellVersion);
                            }
                        },
                        {
                            NetAppStrongCryptoRuleName,
                            () =>
                            {
                                return CheckNetAppStrongCrypto();
                            }
                        },
                        {
                            NetAppDefaultTlsVersionRuleName,
                            () =>
                            {
                                return CheckNetAppDefaultTlsVersion();
                            }
                        },
                        {
                            PowerShellScriptExecutionRuleName,
                            () =>
                            {
                                return CheckPowerShellScriptExecutionEnabled();
                            }
                        }
                    }
                    },
                {
                    ComponentTypes.Default,
                    new Dictionary<string, Func<CheckerRules>>
                    {
                        {
                            IisServerRuleName,
                            () =>
                            {
                                // Passes the InetStp key and its MajorVersion value for the
                                // installed test, plus HttpsPort and IsUpgrade, which decide the
                                // local URL probed for a response.
                                return CheckIis7Server("SOFTWARE\\Microsoft\\InetStp",
                                    "MajorVersion", parameters.HttpsPort,
                                    parameters.IsUpgrade);
                            }
                        },
                        {
                            IisResetRuleName,
                            () =>
                            {
                                return CheckIisIsAbleToReset();
                            }
                        },
                        {
                            WindowsAuthenticationRuleName,
                            () =>
                            {
                                // Each module check passes the Components key and its rule name;
                                // the rule name is the registry value looked up, so the constant
                                // must equal that value name exactly.
                                return CheckIis7SubcomponentModuleIsInstalled(
                                    "SOFTWARE\\Microsoft\\InetStp\\Components", WindowsAuthenticationRuleName);
                            }
                        },
                        {
                            StaticContentRuleName,
                            () =>
                            {
                                return CheckIis7SubcomponentModuleIsInstalled(
                                    "SOFTWARE\\Microsoft\\InetStp\\Components", StaticContentRuleName);
                            }
                        },
                        {
                            DefaultDocumentRuleName,
                            () =>
                            {
                                return CheckIis7SubcomponentModuleIsInstalled(
                                    "SOFTWARE\\Microsoft\\InetStp\\Components", DefaultDocumentRuleName);
                            }
                        },
                        {
                            AspNetRuleName, () =>
                            {
                                return CheckIis7SubcomponentModuleIsInstalled(
                                    "SOFTWARE\\Microsoft\\InetStp\\Components", AspNetRuleName);
                            }
                        },
                        {
                            AspNet45RuleName, aspNet45CheckRule
                        },
                        {
                            IsapiExtensionsRuleName,
                            () =>
                            {
                                return CheckIis7SubcomponentModuleIsInstalled(
                                    "SOFTWARE\\Microsoft\\InetStp\\Components", IsapiExtensionsRuleName);
                            }
                        },
                        {
                            IsapiFilterRuleName,
                            () =>
                            {
                                return CheckIis7SubcomponentModuleIsInstalled(
                                    "SOFTWARE\\Microsoft\\InetStp\\Components", IsapiFilterRuleName);
                            }
                        },
                        {
                            WindowsAuthenticationStatusRuleName,
                            () =>
                            {
                                // The site-scoped IIS checks from here on all receive
                                // parameters.WebsiteName, read at the moment the delegate runs.
                                return CheckIis7WindowsAuthenticationIsEnabled(parameters.WebsiteName);
                            }
                        },
                        {
                            WindowsAuthenticationNegotiateProviderRuleName,
                            () =>
                            {
                                return CheckIis7WinAuthenticationNegotiateProviderIsEnabled(
                                    parameters.WebsiteName);
                            }
                        },
                        {
                            WindowsAuthenticationNtlmProviderRuleName,
                            () =>
                            {
                                return CheckIis7WinAuthenticationNtlmProviderIsEnabled(
                                    parameters.WebsiteName);
                            }
                        },
                        {
                            WindowsAuthenticationExtendedProtectionRuleName,
                            () =>
                            {
                                return CheckIis7WindowsAuthenticationExtendedProtectionIsDisabled(
                                    parameters.WebsiteName);
                            }
                        },
                        {
                            WindowsAuthenticationKernelModeRuleName,
                            () =>
                            {
                                return CheckIis7WindowsAuthenticationKernelModeIsEnabled(
                                    parameters.WebsiteName);
                            }
                        },
                        {
                            AnonymousAuthenticationStatusRuleName,
                            () =>
                            {
                                return CheckIis7AnonymousAuthenticationIsDisabled(parameters.WebsiteName);
                            }
                        },
                        {
                            MemoryRuleName,
                            () =>
                            {
                                // Memory and processor checks repeat under most component types;
                                // each entry creates and runs its own check.
                                return CheckMemory();
                            }
                        },
                        {
                            WebDavRuleName,
                            () =>
                            {
                                return CheckIis7WebDavDisabled();
                            }
                        },
                        {
                            ProcessorRuleName,
                            () =>
                            {
                                return CheckProcessorRequirements();
                            }
                        },
                        {
                            UserProfileCheckRuleName,
                            () =>
                            {
                                return CheckUserProfile();
                            }
                        },
                        {
                            FipsRuleName,
                            () =>
                            {
                                return CheckFipsIsDisabled();
                            }
                        },
                        {
                            ConfigurationApiRuleName,
                            () =>
                            {
                                // Server feature checks delegate the whole rule, including name
                                // and status, to ServerFeatureCheckHelper.
                                return CheckServerFeature(Win32ServerFeature.ConfigurationApi);
                            }
                        },
                        {
                            NetEnvironmentRuleName,
                            () =>
                            {
                                return CheckServerFeature(Win32ServerFeature.NetEnvironment);
                            }
                        },
                        {
                            ProcessModelRuleName,
                            () =>
                            {
                                return CheckServerFeature(Win32ServerFeature.ProcessModel);
                            }
                        },
                        {
                            WcfActivationRuleName,
                            wcfCheckRule
                        },
                        {
                            HttpActivationRuleName,
                            () =>
                            {
                                return CheckServerFeature(Win32ServerFeature.HttpActivation);
                            }
                        },
                        {
                            NonHttpActivationRuleName,
                            () =>
                            {
                                return CheckServerFeature(Win32ServerFeature.NonHttpActivation);
                            }
                        },
                        {
                            FirewallRuleName,
                            () =>
                            {
                                return CheckFirewallIsDisabled();
                            }
                        },
                        {
                            MsdtcRuleName,
                            () =>
                            {
                                // A null instance selects the local-only MSDTC texts; the same
                                // holds for the Infrastructure entry below.
                                return CheckMsdtcSettings(null);
                            }
                        },
                        {
                            LoopbackCheckRuleName,
                            () =>
                            {
                                return CheckLoopbackCheckIsDisabled();
                            }
                        },
                        {
                            IisAspNetImpersonationRuleName, () =>
                            {
                                return CheckIisAspNetImpersonationState(parameters.WebsiteName);
                            }
                        },
                        {
                            IisSessionStateRuleName, () =>
                            {
                                return CheckIisSessionStateConfiguration(parameters.WebsiteName);
                            }
                        },
                        {
                            CommonCatalogStatusRuleName,
                            commonCatalogCheckRule
                        },
                        {
                            PowerShellRuleName,
                            () =>
                            {
                                return CheckPowerShellVersion(parameters.PowerShellVersion);
                            }
                        },
                        {
                            Tls12RuleName,
                            () =>
                            {
                                return CheckTls12IsEnabled();
                            }
                        },
                        {
                            NetAppStrongCryptoRuleName,
                            () =>
                            {
                                return CheckNetAppStrongCrypto();
                            }
                        },
                        {
                            NetAppDefaultTlsVersionRuleName,
                            () =>
                            {
                                return CheckNetAppDefaultTlsVersion();
                            }
                        },
                        {
                            PowerShellScriptExecutionRuleName,
                            () =>
                            {
                                return CheckPowerShellScriptExecutionEnabled();
                            }
                        }
                    }
                    },
                {
                    ComponentTypes.Infrastructure,
                    new Dictionary<string, Func<CheckerRules>>()
                    {
                        {
                            MemoryRuleName,
                            () =>
                            {
                                return CheckMemory();
                            }
                        },
                        {
                            ProcessorRuleName,
                            () =>
                            {
                                return CheckProcessorRequirements();
                            }
                        },
                        {
                            FirewallRuleName,
                            () =>
                            {
                                return CheckFirewallIsDisabled();
                            }
                        },
                        {
                            MsdtcRuleName,
                            () =>
                            {
                                return CheckMsdtcSettings(null);
                            }
                        },
                        {
                            UserProfileCheckRuleName,
                            () =>
                            {
                                return CheckUserProfile();
                            }
                        },
                        {
                            FipsRuleName,
                            () =>
                            {
                                return CheckFipsIsDisabled();
                            }
                        },
                        {
                            RebootPendingRuleName, () =>
                            {
                                // Only the Infrastructure type checks for a pending reboot.
                                return CheckIfRebootIsPending();
                            }
                        },
                        {
                            CommonCatalogStatusRuleName,
                            commonCatalogCheckRule
                        },
                        {
                            PowerShellRuleName,
                            () =>
                            {
                                return CheckPowerShellVersion(parameters.PowerShellVersion);
                            }
                        },
                        {
                            NetAppStrongCryptoRuleName,
                            () =>
                            {
                                return CheckNetAppStrongCrypto();
                            }
                        },
                        {
                            NetAppDefaultTlsVersionRuleName,
                            () =>
                            {
                                return CheckNetAppDefaultTlsVersion();
                            }
                        },
                        {
                            PowerShellScriptExecutionRuleName,
                            () =>
                            {
                                return CheckPowerShellScriptExecutionEnabled();
                            }
                        }
                    }
                    },
                {
                    ComponentTypes.VRMGSoftwareToolKits,
                    new Dictionary<string, Func<CheckerRules>>()
                    {
                        {
                            SecondaryLogOnServiceRuleName,
                            () =>
                            {
                                // Only the VRMGSoftwareToolKits type checks the secondary logon
                                // service.
                                return CheckSecondaryLogOnService();
                            }
                        },
                        {
                            PowerShellRuleName,
                            () =>
                            {
                                return CheckPowerShellVersion(parameters.PowerShellVersion);
                            }
                        },
                        {
                            MemoryRuleName,
                            () =>
                            {
                                return CheckMemory();
                            }
                        },
                        {
                            ProcessorRuleName,
                            () =>
                            {
                                return CheckProcessorRequirements();
                            }
                        },
                        {
                            FipsRuleName,
                            () =>
                            {
                                return CheckFipsIsDisabled();
                            }
                        },
                        {
                            DemAgentInstallerRuleName,
                            () =>
                            {
                                return CheckDemAgentInstallerIsPresent();
                            }
                        },
                        {
                            CommonCatalogStatusRuleName,
                            commonCatalogCheckRule
                        },
                        {
                            NetAppStrongCryptoRuleName,
                            () =>
                            {
                                return CheckNetAppStrongCrypto();
                            }
                        },
                        {
                            NetAppDefaultTlsVersionRuleName,
                            () =>
                            {
                                return CheckNetAppDefaultTlsVersion();
                            }
                        },
                        {
                            PowerShellScriptExecutionRuleName,
                            () =>
                            {
                                return CheckPowerShellScriptExecutionEnabled();
                            }
                        }
                    }
                    },
                {
                    ComponentTypes.ProxyAgent,
                    new Dictionary<string, Func<CheckerRules>>()
                        {
                            {
                                DemAgentInstallerRuleName,
                                () =>
                                {
                                    // ProxyAgent has no memory, processor, firewall or FIPS
                                    // entries; its map starts with the installer check.
                                    return CheckDemAgentInstallerIsPresent();
                                }
                            },
                            {
                                CommonCatalogStatusRuleName,
                                commonCatalogCheckRule
                            },
                            {
                                PowerShellRuleName,
                                () =>
                                {
                                    return CheckPowerShellVersion(parameters.PowerShellVersion);
                                }
                            },
                            {
                                NetAppStrongCryptoRuleName,
                                () =>
                                {
                                    return CheckNetAppStrongCrypto();
                                }
                            },
                            {
                                NetAppDefaultTlsVersionRuleName,
                                () =>
                                {
                                    return CheckNetAppDefaultTlsVersion();
                                }
                            },
                            {
                                PowerShellScriptExecutionRuleName,
                                () =>
                                {
                                    return CheckPowerShellScriptExecutionEnabled();
                                }
                            }
                        }
                 }
            };
            // A new dictionary is built on every call, so callers can change it without affecting
            // later calls.
            return result;
        }

        /// <summary>
        /// A pending reboot is only ever a Warning, never NotOk; the decision rests entirely on
        /// CommonUtilityHelper.CheckIfRebootIsPending.
        /// </summary>
        public static CheckerRules CheckIfRebootIsPending()
        {
            var rule = new CheckerRules()
            {
                RuleName = RebootPendingRuleName,
                RuleDescription = RebootPendingRuleDescription,
                SuccessMessage = PrereqCheckerAppResource.RebootPendingSuccessMessage,
                TroubleshootingGuide = PrereqCheckerAppResource.RebootPendingTroubleshootingGuide,
                ErrorCode = PrereqErrorCode.RebootIsPendingCheckFailed
            };

            if (!CommonUtilityHelper.CheckIfRebootIsPending())
            {
                rule.Status = OkStatus;
                rule.Result = NotPendingResult;
            }
            else
            {
                rule.Status = WarningStatus;
                rule.Result = PendingResult;
            }

            return rule;
        }

        /// <summary>
        /// Asks the repository data service for workflow instances with their DEM expanded and
        /// reports Online with NotOk status as soon as one instance has a DEM attached; if none
        /// has, the default OK and Offline stands. Data-service query failures are not turned into
        /// a status here but rethrown with a repository message.
        /// </summary>
        public static CheckerRules CheckDemAgentStatus(string repositoryRootAddress)
        {
            var rule = new CheckerRules()
            {
                RuleName = DemAgentStatusRuleName,
                RuleDescription = DemAgentStatusRuleDescription,
                SuccessMessage = PrereqCheckerAppResource.ResourceOfflineMessage,
                TroubleshootingGuide = PrereqCheckerAppResource.DEM,
                Status = OkStatus,
                Result = OfflineResult,
                ErrorCode = PrereqErrorCode.DemAgentStatusCheckFailed
            };

            try
            {
                // Builds the query URI by putting repositoryRootAddress into the format item of
                // the ResourceRepositoryMetaModelTemplate resource; if that resource is absent,
                // GetString returns null and string.Format throws ArgumentNullException.
                string repositoryServiceQueryUri = string.Format(
                    CultureInfo.InvariantCulture,
                    PrereqCheckerAppResource.ResourceManager.GetString("ResourceRepositoryMetaModelTemplate"),
                    repositoryRootAddress);

                // The context is created for the given URI each call; an address that does not
                // form a valid absolute URI makes the Uri constructor throw UriFormatException
                // before any query.
                var entities =
                    ModelContextFactory.CreateModelContext<RepositoryModelEntities>(
                        new Uri(
                            repositoryServiceQueryUri));

                // Expand makes the service return each instance's DEM along with it, so
                // instance.DEM can be tested without a request per instance; the query itself runs
                // when the foreach enumerates it.
                var workflowInstances =
                    entities.WorkflowInstances.Expand(inst => inst.DEM)
                        .Select(inst => inst);

                foreach (WorkflowInstance instance in workflowInstances)
                {
                    if (instance.DEM != null)
                    {
                        rule.Status = NotOkStatus;
                        rule.Result = OnlineResult;
                        // One attached DEM is enough to decide the outcome, so the loop stops at
                        // the first.
                        break;
                    }
                }

                return rule;
            }
            catch (DataServiceQueryException dataServiceQueryException)
            {
                // Rewraps the query failure with a repository message and keeps the original as
                // the inner exception; other exception types pass through unchanged.
                throw new DataServiceQueryException(
                    PrereqCheckerAppResource.ResourceDemUpgradeRepositoryErrorMessage,
                    dataServiceQueryException);
            }
        }

        /// <summary>
        /// Starts as NotOk and Unknown, but Unknown never survives. When the registry probe throws
        /// an exception that ExecuteRegistryValueCheck handles, it returns false. The rule then
        /// ends NotOk with Result Enabled, and its guide holds the exception text instead of the
        /// FIPS guide.
        /// </summary>
        public static CheckerRules CheckFipsIsDisabled()
        {
            var rule = new CheckerRules()
            {
                RuleName = FipsRuleName,
                RuleDescription = FipsRuleDescription,
                SuccessMessage = PrereqCheckerAppResource.FipsDisabledMessage,
                TroubleshootingGuide = PrereqCheckerAppResource.Fips,
                Status = NotOkStatus,
                Result = UnknownResult,
                ErrorCode = PrereqErrorCode.FipsCheckFailed
            };

            // ExecuteRegistryValueCheck may already have rewritten the guide when it returns
            // false; the branch below keeps that text.
            if (ExecuteRegistryValueCheck(rule, ServerFeatureCheckHelper.IsFipsDisabled))
            {
                rule.Status = OkStatus;
                rule.Result = DisabledResult;
            }
            else
            {
                rule.Status = NotOkStatus;
                rule.Result = EnabledResult;
            }

            return rule;
        }

        /// <summary>
        /// The IIS checks share one shape: the record starts as Warning and Unknown with a guide
        /// saying IIS is missing. Only when IsIis7Installed is true are the specific probe run,
        /// Status and Result set, and the guide replaced. Here, anonymous authentication disabled
        /// on the named site is the passing state.
        /// </summary>
        public static CheckerRules CheckIis7AnonymousAuthenticationIsDisabled(string iisWebsiteName)
        {
            var rule = new CheckerRules()
            {
                RuleName = AnonymousAuthenticationStatusRuleName,
                RuleDescription = IisAnonymousAuthenticationStatusDescription,
                SuccessMessage = PrereqCheckerAppResource.ResourceIISAnonymousDisabledMessage,
                TroubleshootingGuide = PrereqCheckerAppResource.UnableToExecuteCheckMessage.FormatString(PrereqCheckerAppResource.NoIisInstalledMessage),
                Status = WarningStatus,
                Result = UnknownResult,
                ErrorCode = PrereqErrorCode.AnonymousAuthenticationStatusCheckFailed
            };

            // The parameterless IsIis7Installed is used here and in the other site checks, unlike
            // CheckIis7Server, which passes its own registry key and value.
            if (IisServerCheckHelper.IsIis7Installed())
            {
                if (IisServerCheckHelper.IsAnonymousAuthenticationDisabled(iisWebsiteName))
                {
                    rule.Status = OkStatus;
                    rule.Result = DisabledResult;
                }
                else
                {
                    rule.Status = NotOkStatus;
                    rule.Result = EnabledResult;
                }

                // The guide is swapped only inside this branch, so a machine without IIS keeps the
                // "unable to execute" text.
                rule.TroubleshootingGuide = PrereqCheckerAppResource.AnonymousAuthenticationStatus;
            }

            return rule;
        }

        /// <summary>
        /// Unlike the other IIS checks, absence of IIS is a hard failure: the default is NotOk and
        /// Not Installed. With IIS present it tests, in order, that the server is running and then
        /// that it answers at a local URL. A stopped server is reported as Not Running without any
        /// request being sent.
        /// </summary>
        public static CheckerRules CheckIis7Server(string iisRootKey, string iisRootKeyValue,
            string websiteHttpsPort, bool isUpgrade)
        {
            var rule = new CheckerRules()
            {
                RuleName = IisServerRuleName,
                RuleDescription = IisServerRuleDescription,
                SuccessMessage = PrereqCheckerAppResource.ResourceInstalledMessage,
                TroubleshootingGuide = PrereqCheckerAppResource.IISServer,
                Status = NotOkStatus,
                Result = NotInstalledResult,
                ErrorCode = PrereqErrorCode.IisServerCheckFailed
            };
            var websiteUri = isUpgrade
                ? "https://localhost:{0}".FormatString(websiteHttpsPort)
                : "http://localhost:80";

            // This overload of IsIis7Installed reads the key and value given by the caller, here
            // InetStp and MajorVersion from BuildChecklist.
            if (IisServerCheckHelper.IsIis7Installed(iisRootKey, iisRootKeyValue))
            {
                // The running test comes first so that the HTTP probe is only attempted against a
                // server that is up.
                if (!IisServerCheckHelper.IsIis7ServerRunning())
                {
                    rule.Status = NotOkStatus;
                    rule.Result = NotRunningResult;
                    rule.TroubleshootingGuide = PrereqCheckerAppResource.ResourceIisNotRunningMessage;
                }
                else if (!IisServerCheckHelper.IsIis7ServerResponding(new Uri(websiteUri)))
                {
                    // Reached only when the server runs but the local URL does not answer; the
                    // guide then points to the not-responding resource.
                    rule.Status = NotOkStatus;
                    rule.Result = NotRespondingResult;
                    rule.TroubleshootingGuide = PrereqCheckerAppResource.ResourceIisNotResponding;
                }
                else
                {
                    rule.Status = OkStatus;
                    rule.Result = InstalledResult;
                }
            }

            return rule;
        }

        /// <summary>
        /// Asks IisServerCheckHelper for the IIS-related services that are disabled; an empty list
        /// means IIS can be reset, and any entry fails the check. The disabled service names are
        /// put into the guide so the user sees which ones to re-enable.
        /// </summary>
        public static CheckerRules CheckIisIsAbleToReset()
        {
            var rule = new CheckerRules()
            {
                RuleName = IisResetRuleName,
                RuleDescription = IisResetRuleDescription,
                SuccessMessage = PrereqCheckerAppResource.ResourceEnabledMessage,
                TroubleshootingGuide = PrereqCheckerAppResource.UnableToExecuteCheckMessage.FormatString(PrereqCheckerAppResource.NoIisInstalledMessage),
                Status = WarningStatus,
                Result = UnknownResult,
                ErrorCode = PrereqErrorCode.IisResetCheckFailed
            };
            if (IisServerCheckHelper.IsIis7Installed())
            {
                // The list is read only when IIS is installed; without IIS the Warning/Unknown
                // default and the no-IIS guide stand.
                IList<string> iisDisabledServices = IisServerCheckHelper.RetrieveIisDisabledServices();
                // Zero disabled services is the only passing case; this branch sets the guide to
                // the IisNotAbleToReset resource.
                if (iisDisabledServices.Count.Equals(0))
                {
                    rule.Status = OkStatus;
                    rule.Result = EnabledResult;
                    rule.TroubleshootingGuide = PrereqCheckerAppResource.IisNotAbleToReset;
                }
                else
                {
                    rule.Status = NotOkStatus;
                    rule.Result = DisabledResult;
                    // Names are joined with a comma and a space, so a list holding A and B becomes
                    // "A, B", which fills the format item of the resource text.
                    rule.TroubleshootingGuide = PrereqCheckerAppResource.IisNotAbleToResetDueToDisabledServices.FormatString(
                           String.Join(", ", iisDisabledServices));
                }

            }
            return rule;
        }

        /// <summary>
        /// Generic check for one IIS module, named by its registry value under
        /// iis7SubcomponentRegKey. That name becomes the RuleName, fills the description template,
        /// chooses the error code and is the resource key for the guide. A module found installed
        /// passes and a missing one is NotOk.
        /// </summary>
        public static CheckerRules CheckIis7SubcomponentModuleIsInstalled(
            string iis7SubcomponentRegKey, string iis7SubcomponentRegKeyName)
        {
            var rule = new CheckerRules()
            {
                RuleName = iis7SubcomponentRegKeyName,
                RuleDescription =
                    PrereqCheckerAppResource.IisServerModuleDescription.FormatString(
                        iis7SubcomponentRegKeyName),
                SuccessMessage = PrereqCheckerAppResource.ResourceInstalledMessage,
                TroubleshootingGuide = PrereqCheckerAppResource.UnableToExecuteCheckMessage.FormatString(PrereqCheckerAppResource.NoIisInstalledMessage),
                Status = WarningStatus,
                Result = UnknownResult,
                ErrorCode = PrereqErrorCode.Unknown
            };

            // Every name BuildChecklist passes appears in this switch; any other name keeps
            // PrereqErrorCode.Unknown from the initializer.
            switch (iis7SubcomponentRegKeyName)
            {
                case WindowsAuthenticationRuleName:
                    rule.ErrorCode = PrereqErrorCode.WindowsAuthenticationModuleCheckFailed;
                    break;
                case StaticContentRuleName:
                    rule.ErrorCode = PrereqErrorCode.StaticContentCheckFailed;
                    break;
                case DefaultDocumentRuleName:
                    rule.ErrorCode = PrereqErrorCode.DefaultDocumentCheckFailed;
                    break;
                case AspNetRuleName:
                    rule.ErrorCode = PrereqErrorCode.AspNetCheckFailed;
                    break;
                case AspNet45RuleName:
                    rule.ErrorCode = PrereqErrorCode.AspNet45CheckFailed;
                    break;
                case IsapiExtensionsRuleName:
                    rule.ErrorCode = PrereqErrorCode.IsapiExtensionsCheckFailed;
                    break;
                case IsapiFilterRuleName:
                    rule.ErrorCode = PrereqErrorCode.IsapiFilterCheckFailed;
                    break;
                case HttpRedirectRuleName:
                    rule.ErrorCode = PrereqErrorCode.HttpRedirectCheckFailed;
                    break;
            }

            // The installed test ignores iis7SubcomponentRegKey; that key is used only for the
            // module lookup below.
            if (IisServerCheckHelper.IsIis7Installed())
            {
                if (IisServerCheckHelper.IsRequiredModuleInstalled(iis7SubcomponentRegKey,
                    iis7SubcomponentRegKeyName))
                {
                    rule.Status = OkStatus;
                    rule.Result = InstalledResult;
                }
                else
                {
                    rule.Status = NotOkStatus;
                    rule.Result = NotInstalledResult;
                }

                // Uses the resource named exactly like the module; ResourceManager.GetString
                // returns null when no such resource exists, which leaves the guide null.
                rule.TroubleshootingGuide =
                    PrereqCheckerAppResource.ResourceManager.GetString(iis7SubcomponentRegKeyName);
            }

            return rule;
        }

        /// <summary>
        /// WebDAV disabled is the passing state and enabled gives NotOk; without IIS the
        /// Warning/Unknown default stands.
        /// </summary>
        public static CheckerRules CheckIis7WebDavDisabled()
        {
            var rule = new CheckerRules()
            {
                RuleName = WebDavRuleName,
                RuleDescription = WebDavDescription,
                SuccessMessage = PrereqCheckerAppResource.WebDAVCheckSuccessMessage,
                TroubleshootingGuide = PrereqCheckerAppResource.UnableToExecuteCheckMessage.FormatString(PrereqCheckerAppResource.NoIisInstalledMessage),
                Status = WarningStatus,
                Result = UnknownResult,
                ErrorCode = PrereqErrorCode.WebDavCheckFailed
            };

            if (IisServerCheckHelper.IsIis7Installed())
            {
                if (IisServerCheckHelper.IsWebDavDisabled())
                {
                    rule.Status = OkStatus;
                    rule.Result = DisabledResult;
                }
                else
                {
                    rule.Status = NotOkStatus;
                    rule.Result = EnabledResult;
                }

                rule.TroubleshootingGuide = PrereqCheckerAppResource.WebDAV;
            }

            return rule;
        }

        /// <summary>
        /// Passes when extended protection of Windows authentication on the named site is disabled;
        /// how the site setting is read is left to IisServerCheckHelper.
        /// </summary>
        public static CheckerRules CheckIis7WindowsAuthenticationExtendedProtectionIsDisabled(
            string iisWebsiteName)
        {
            var rule = new CheckerRules()
            {
                RuleName = WindowsAuthenticationExtendedProtectionRuleName,
                RuleDescription = IisWinAuthenticationExtendedProtectionDescription,
                SuccessMessage =
                    PrereqCheckerAppResource.ResourceIISWindowsAuthenticationExtendedProtectionDisabledMessage,
                TroubleshootingGuide = PrereqCheckerAppResource.UnableToExecuteCheckMessage.FormatString(PrereqCheckerAppResource.NoIisInstalledMessage),
                Status = WarningStatus,
                Result = UnknownResult,
                ErrorCode = PrereqErrorCode.ExtendedProtectionCheckFailed
            };

            if (IisServerCheckHelper.IsIis7Installed())
            {
                if (IisServerCheckHelper.IsWindowsAuthenticationExtendedProtectionDisabled(
                    iisWebsiteName))
                {
                    rule.Status = OkStatus;
                    rule.Result = DisabledResult;
                }
                else
                {
                    rule.Status = NotOkStatus;
                    rule.Result = EnabledResult;
                }

                rule.TroubleshootingGuide = PrereqCheckerAppResource.WindowsAuthenticationExtendedProtection;
            }

            return rule;
        }

        /// <summary>
        /// Passes when kernel-mode Windows authentication is enabled for the named site; disabled
        /// gives NotOk.
        /// </summary>
        public static CheckerRules CheckIis7WindowsAuthenticationKernelModeIsEnabled(string iisWebsiteName)
        {
            var rule = new CheckerRules()
            {
                RuleName = WindowsAuthenticationKernelModeRuleName,
                RuleDescription = IisWinAuthenticationKernelModeDescription,
                SuccessMessage = PrereqCheckerAppResource.ResourceEnabledMessage,
                TroubleshootingGuide = PrereqCheckerAppResource.UnableToExecuteCheckMessage.FormatString(PrereqCheckerAppResource.NoIisInstalledMessage),
                Status = WarningStatus,
                Result = UnknownResult,
                ErrorCode = PrereqErrorCode.KernelModelCheckFailed
            };

            if (IisServerCheckHelper.IsIis7Installed())
            {
                if (IisServerCheckHelper.IsWindowsAuthenticationKernelModeEnabled(iisWebsiteName))
                {
                    rule.Status = OkStatus;
                    rule.Result = EnabledResult;
                }
                else
                {
                    rule.Status = NotOkStatus;
                    rule.Result = DisabledResult;
                }

                rule.TroubleshootingGuide = PrereqCheckerAppResource.WindowsAuthenticationKernelMode;
            }

            return rule;
        }

        /// <summary>
        /// Passes when Windows authentication is enabled for the named site; without IIS the
        /// Warning/Unknown default stands.
        /// </summary>
        public static CheckerRules CheckIis7WindowsAuthenticationIsEnabled(string iisWebsiteName)
        {
            var rule = new CheckerRules()
            {
                RuleName = WindowsAuthenticationStatusRuleName,
                RuleDescription = IisWinAuthenticationStatusDescription,
                SuccessMessage = PrereqCheckerAppResource.ResourceEnabledMessage,
                TroubleshootingGuide = PrereqCheckerAppResource.UnableToExecuteCheckMessage.FormatString(PrereqCheckerAppResource.NoIisInstalledMessage),
                Status = WarningStatus,
                Result = UnknownResult,
                ErrorCode = PrereqErrorCode.WindowsAuthenticationStatusCheckFailed
            };

            if (IisServerCheckHelper.IsIis7Installed())
            {
                if (IisServerCheckHelper.IsWindowsAuthenticationEnabled(iisWebsiteName))
                {
                    rule.Status = OkStatus;
                    rule.Result = EnabledResult;
                }
                else
                {
                    rule.Status = NotOkStatus;
                    rule.Result = DisabledResult;
                }

                rule.TroubleshootingGuide = PrereqCheckerAppResource.WindowsAuthenticationStatus;
            }

            return rule;
        }

        /// <summary>
        /// Passes when the Negotiate provider is enabled for Windows authentication on the named
        /// site.
        /// </summary>
        public static CheckerRules CheckIis7WinAuthenticationNegotiateProviderIsEnabled(
            string iisWebsiteName)
        {
            var rule = new CheckerRules()
            {
                RuleName = WindowsAuthenticationNegotiateProviderRuleName,
                RuleDescription = IisWinAuthenticationNegotiateProviderDescription,
                SuccessMessage = PrereqCheckerAppResource.ResourceEnabledMessage,
                TroubleshootingGuide = PrereqCheckerAppResource.UnableToExecuteCheckMessage.FormatString(PrereqCheckerAppResource.NoIisInstalledMessage),
                Status = WarningStatus,
                Result = UnknownResult,
                ErrorCode = PrereqErrorCode.NegotiateProviderCheckFailed
            };

            if (IisServerCheckHelper.IsIis7Installed())
            {
                if (IisServerCheckHelper.IsWindowsAuthenticationNegotiateProviderEnabled(
                    iisWebsiteName))
                {
                    rule.Status = OkStatus;
                    rule.Result = EnabledResult;
                }
                else
                {
                    rule.Status = NotOkStatus;
                    rule.Result = DisabledResult;
                }

                rule.TroubleshootingGuide =
                    PrereqCheckerAppResource.WindowsAuthenticationNegotiateProvider;
            }

            return rule;
        }

        /// <summary>
        /// Starts NotOk rather than Warning, so a machine without IIS fails this check instead of
        /// warning. It passes when ASP.NET impersonation on the site is not enabled. Its
        /// SuccessMessage reuses the anonymous-authentication resource text.
        /// </summary>
        public static CheckerRules CheckIisAspNetImpersonationState(string iisWebsiteName)
        {
            var rule = new CheckerRules()
            {
                RuleName = IisAspNetImpersonationRuleName,
                RuleDescription = IisAspNetImpersonationRuleDescription,
                SuccessMessage = PrereqCheckerAppResource.ResourceIISAnonymousDisabledMessage,
                TroubleshootingGuide = PrereqCheckerAppResource.UnableToExecuteCheckMessage.FormatString(PrereqCheckerAppResource.NoIisInstalledMessage),
                Status = NotOkStatus,
                Result = UnknownResult,
                ErrorCode = PrereqErrorCode.AspNetImpersonationCheckFailed
            };

            if (IisServerCheckHelper.IsIis7Installed())
            {
                // The helper answers whether impersonation is enabled, so the passing branch is
                // its negation.
                if (!IisServerCheckHelper.IsIisAspNetImpersonationEnabled(iisWebsiteName))
                {
                    rule.Status = OkStatus;
                    rule.Result = DisabledResult;
                }
                else
                {
                    rule.Status = NotOkStatus;
                    rule.Result = EnabledResult;
                }

                rule.TroubleshootingGuide = PrereqCheckerAppResource.IisAspImpersonationNegotiateMessage;
            }

            return rule;
        }

        /// <summary>
        /// Also starts NotOk, so missing IIS is a failure here as well; a configured session state
        /// reports Enabled.
        /// </summary>
        public static CheckerRules CheckIisSessionStateConfiguration(string iisWebsiteName)
        {
            var rule = new CheckerRules()
            {
                RuleName = IisSessionStateRuleName,
                RuleDescription = IisSessionStateRuleDescription,
                SuccessMessage = PrereqCheckerAppResource.ResourceEnabledMessage,
                TroubleshootingGuide = PrereqCheckerAppResource.UnableToExecuteCheckMessage.FormatString(PrereqCheckerAppResource.NoIisInstalledMessage),
                Status = NotOkStatus,
                Result = UnknownResult,
                ErrorCode = PrereqErrorCode.IisSessionStateNotConfigured
            };
            if (IisServerCheckHelper.IsIis7Installed())
            {
                if (IisServerCheckHelper.IsIisSessionStateConfigured(iisWebsiteName))
                {
                    rule.Status = OkStatus;
                    rule.Result = EnabledResult;

                }
                else
                {
                    // An unconfigured session state reports Incorrect Setting rather than
                    // Disabled.
                    rule.Status = NotOkStatus;
                    rule.Result = IncorrectSettingResult;
                }

                rule.TroubleshootingGuide = PrereqCheckerAppResource.IisSessionStateNotConfiguredMessage;
            }
            return rule;
        }

        /// <summary>
        /// Passes with Result Allow when IisServerCheckHelper reports that site settings may be
        /// overridden for the named site; otherwise NotOk and Deny.
        /// </summary>
        public static CheckerRules CheckIis7SiteSettingsOverrideModeIsAllowed(string iisWebsiteName)
        {
            var rule = new CheckerRules()
            {
                RuleName = IisSiteSettingOverrideModeRuleName,
                RuleDescription = IisSiteSettingOverrideModeRuleDescription,
                SuccessMessage = PrereqCheckerAppResource.ResourceAllowMessage,
                TroubleshootingGuide = PrereqCheckerAppResource.UnableToExecuteCheckMessage.FormatString(PrereqCheckerAppResource.NoIisInstalledMessage),
                Status = WarningStatus,
                Result = UnknownResult,
                ErrorCode = PrereqErrorCode.SiteSettingsOverrideModeCheckFailed
            };

            if (IisServerCheckHelper.IsIis7Installed())
            {
                if (IisServerCheckHelper.IsSiteOverrideModeAllowed(iisWebsiteName))
                {
                    rule.Status = OkStatus;
                    rule.Result = AllowResult;
                }
                else
                {
                    rule.Status = NotOkStatus;
                    rule.Result = DenyResult;
                }

                rule.TroubleshootingGuide = PrereqCheckerAppResource.SiteSettingOverrideMode;
            }

            return rule;
        }

        /// <summary>
        /// Passes when the NTLM provider is enabled for Windows authentication on the named site;
        /// disabled gives NotOk.
        /// </summary>
        public static CheckerRules CheckIis7WinAuthenticationNtlmProviderIsEnabled(
            string iisWebsiteName)
        {
            var rule = new CheckerRules()
            {
                RuleName = WindowsAuthenticationNtlmProviderRuleName,
                RuleDescription = IisWinAuthenticationNtlmProviderDescription,
                SuccessMessage = PrereqCheckerAppResource.ResourceEnabledMessage,
                TroubleshootingGuide = PrereqCheckerAppResource.UnableToExecuteCheckMessage.FormatString(PrereqCheckerAppResource.NoIisInstalledMessage),
                Status = WarningStatus,
                Result = UnknownResult,
                ErrorCode = PrereqErrorCode.NtlmProviderCheckFailed
            };

            if (IisServerCheckHelper.IsIis7Installed())
            {
                if (IisServerCheckHelper.IsWindowsAuthenticationNtlmProviderEnabled(iisWebsiteName))
                {
                    rule.Status = OkStatus;
                    rule.Result = EnabledResult;
                }
                else
                {
                    rule.Status = NotOkStatus;
                    rule.Result = DisabledResult;
                }

                rule.TroubleshootingGuide = PrereqCheckerAppResource.WindowsAuthenticationNtlmProvider;
            }

            return rule;
        }

        /// <summary>
        /// The outcome rests only on CommonUtilityHelper.CheckJava. The initializer sets no guide
        /// because one is assigned after the test on every path.
        /// </summary>
        public static CheckerRules CheckCorrectJavaIsInstalled()
        {
            var rule = new CheckerRules()
            {
                RuleName = JavaRuleName,
                RuleDescription = JavaRuleDescription,
                SuccessMessage = PrereqCheckerAppResource.ResourceInstalledMessage,
                Status = NotOkStatus,
                Result = NotInstalledResult,
                ErrorCode = PrereqErrorCode.JavaCheckFailed
            };
            // A false answer keeps the NotOk and Not Installed defaults.
            if (CommonUtilityHelper.CheckJava())
            {
                rule.Status = OkStatus;
                rule.Result = InstalledResult;

            }
            // Assigned whatever the outcome, so a passing rule also carries the missing-Java text.
            rule.TroubleshootingGuide = CommonUtilityHelper.JavaMissingMessage;
            return rule;
        }

        /// <summary>
        /// Passes when the loopback check is disabled. Because ExecuteRegistryValueCheck returns
        /// false on a handled exception, a registry error ends as NotOk and Enabled, with the
        /// exception text in the guide instead of the loopback guide.
        /// </summary>
        public static CheckerRules CheckLoopbackCheckIsDisabled()
        {
            var rule = new CheckerRules()
            {
                RuleName = LoopbackCheckRuleName,
                RuleDescription = LoopbackCheckRuleDescription,
                SuccessMessage = PrereqCheckerAppResource.LoopbackCheckDisabledMessage,
                TroubleshootingGuide = PrereqCheckerAppResource.LoopbackCheck,
                Status = WarningStatus,
                Result = UnknownResult,
                ErrorCode = PrereqErrorCode.LoopbackCheckFailed
            };

            if (ExecuteRegistryValueCheck(rule, ServerFeatureCheckHelper.IsLoopbackCheckDisabled))
            {
                rule.Status = OkStatus;
                rule.Result = DisabledResult;
            }
            else
            {
                rule.Status = NotOkStatus;
                rule.Result = EnabledResult;
            }

            return rule;
        }

        /// <summary>
        /// Compares total physical memory in binary gigabytes with MemoryRequired and fails with
        /// NotOk below it; Result holds the requirement-met or not-met text, not the amount found.
        /// </summary>
        public static CheckerRules CheckMemory()
        {
            var rule = new CheckerRules()
            {
                RuleName = MemoryRuleName,
                RuleDescription = MemoryRuleDescription,
                SuccessMessage = PrereqCheckerAppResource.MemorySufficientMessage,
                TroubleshootingGuide = PrereqCheckerAppResource.MemoryRequirement,
                Status = OkStatus,
                Result = PrereqCheckerAppResource.ResourceRequirementMet,
                ErrorCode = PrereqErrorCode.MemoryCheckFailed
            };
            var computerInfo = new ComputerInfo();
            // Bytes divided by 1024³. With 2,147,483,648 bytes the value is exactly 2.0, and
            // 2,140,000,000 gives about 1.993; both pass. With 2,130,000,000 bytes it is about
            // 1.984, which fails against 1.99. The 1024.0 literal makes the division
            // floating-point so the fraction is kept.
            double memoryInGb = computerInfo.TotalPhysicalMemory / (1024.0 * 1024 * 1024);
            // Strictly below fails, so a value of exactly 1.99 passes.
            if (memoryInGb < MemoryRequired)
            {
                rule.Result = PrereqCheckerAppResource.ResourceRequirementNotMet;
                rule.Status = NotOkStatus;
            }

            return rule;
        }

        public static CheckerRules CheckProcessorRequirements()
        {
            var rule = new CheckerRules()
            {
                RuleName = ProcessorRuleName,
                RuleDescription = ProcessorRuleDescription,
                SuccessMessage = PrereqCheckerAppResource.ProcessorSufficientMessage,
                TroubleshootingGuide = PrereqCheckerAppResource.ProcessorRequirement,
                Status = OkStatus,
                Result = PrereqCheckerAppResource.ResourceRequirementMet,
                ErrorCode = PrereqErrorCode.ProcessorCheckFailed
            };
            // Environment.ProcessorCount counts logical processors, so a single CPU with two
            // logical cores already reaches the required 2.
            var numberOfProcessors = Environment.ProcessorCount;
            if (numberOfProcessors < NumberOfProcessorsRequired)
            {
                rule.Result = PrereqCheckerAppResource.ResourceRequirementNotMet;
                // A shortfall is only a Warning here, while a memory shortfall is NotOk.
                rule.Status = WarningStatus;
            }

            return rule;
        }

        /// <summary>
        /// Checks the MSDTC service and then its settings, with result texts that depend on whether
        /// a database instance name was supplied. With a name, the texts admit the check may not
        /// have been possible; without one, the plain texts are used. Exceptions from the helpers
        /// are caught and written into Result with the status left at NotOk.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static CheckerRules CheckMsdtcSettings(string instanceName)
        {
            var rule = new CheckerRules()
            {
                RuleName = MsdtcRuleName,
                RuleDescription = MsdtcRuleDescription,
                SuccessMessage = PrereqCheckerAppResource.MSDTC,
                TroubleshootingGuide = PrereqCheckerAppResource.ResourceMsdtcNotRunningMessage,
                Status = NotOkStatus,
                Result = NotRunningResult,
                ErrorCode = PrereqErrorCode.MsdtcCheckFailed
            };
            // Only null counts as no instance; an empty string still selects the "or unable to
            // check" texts.
            var isInstanceNameProvided = (instanceName != null) ? true : false;

            try
            {
                // The running test comes first; settings are read only for a running service, so a
                // stopped one never reports Incorrect Setting.
                if (ServerFeatureCheckHelper.IsDistributedTransactionCoordinatorServiceRunning(
                    instanceName))
                {
                    // A running service with correct settings is the only OK outcome; every other
                    // path keeps NotOk.
                    if (ServerFeatureCheckHelper.IsMsdtcSettingsEnabled(instanceName,
                        isInstanceNameProvided))
                    {
                        rule.Result = RunningResult;
                        rule.Status = OkStatus;
                    }
                    else
                    {
                        // With an instance name, a false settings answer may also mean the remote
                        // settings could not be read, so the combined text and guide are used.
                        if (isInstanceNameProvided)
                        {
                            rule.Result = IncorrectSettingResultOrUnableToCheck;
                            rule.TroubleshootingGuide =
                                PrereqCheckerAppResource.
                                    ResourceMsdtcRunningIncorrectSettingsMessageOrUnableToCheck;
                        }
                        else
                        {
                            rule.Result = IncorrectSettingResult;
                            rule.TroubleshootingGuide =
                                PrereqCheckerAppResource.
                                    ResourceMsdtcRunningIncorrectSettingsMessage;
                        }
                    }
                }
                else
                {
                    // A service that is not running keeps NotOk; only the wording changes with
                    // isInstanceNameProvided.
                    rule.Result = isInstanceNameProvided
                        ? NotRunningResultOrUnableToCheck
                        : NotRunningResult;
                    rule.TroubleshootingGuide = isInstanceNameProvided
                        ? PrereqCheckerAppResource.ResourceMsdtcNotRunningMessageOrUnableToCheck
                        : PrereqCheckerAppResource.ResourceMsdtcNotRunningMessage;
                }
            }
            catch (Exception ex)
            {
                // The messages from ListInnerMessages are joined with " Details: ", so two
                // messages X and Y become "X Details: Y"; Status stays NotOk from the initializer.
                rule.Result =
                    string.Join(" Details: ", ex.ListInnerMessages());
                rule.TroubleshootingGuide = isInstanceNameProvided
                    ? PrereqCheckerAppResource.ResourceMsdtcRunningIncorrectSettingsMessageOrUnableToCheck
                    : PrereqCheckerAppResource.ResourceMsdtcNotRunningMessage;
            }

            return rule;
        }

        /// <summary>
        /// Passes when PowerShellCheckHelper reports the caller's powerShellVersion installed; the
        /// version tested comes from the argument, not from the description text.
        /// </summary>
        public static CheckerRules CheckPowerShellVersion(string powerShellVersion)
        {
            var rule = new CheckerRules()
            {
                RuleName = PowerShellRuleName,
                RuleDescription = PowerShellRuleDescription,
                SuccessMessage = PrereqCheckerAppResource.ResourceInstalledMessage,
                TroubleshootingGuide = PrereqCheckerAppResource.PowerShell,
                Status = NotOkStatus,
                Result = NotInstalledResult,
                ErrorCode = PrereqErrorCode.PowerShellCheckFailed
            };

            // A false answer keeps the NotOk and Not Installed defaults set above.
            if (PowerShellCheckHelper.IsPowerShellInstalled(powerShellVersion))
            {
                rule.Status = OkStatus;
                rule.Result = InstalledResult;
            }

            return rule;
        }

        /// <summary>
        /// Passes when PowerShellCheckHelper reports that script execution is enabled; otherwise
        /// the NotOk and Disabled defaults stand.
        /// </summary>
        public static CheckerRules CheckPowerShellScriptExecutionEnabled()
        {
            var rule = new CheckerRules()
            {
                RuleName = PowerShellScriptExecutionRuleName,
                RuleDescription = PowerShellScriptExecutionRuleDescription,
                SuccessMessage = PrereqCheckerAppResource.PowerShellExecutionEnabled,
                TroubleshootingGuide = PrereqCheckerAppResource.PowerShellScriptExecution,
                Status = NotOkStatus,
                Result = DisabledResult,
                ErrorCode = PrereqErrorCode.PowerShellScriptExecutionNotEnabled
            };

            if (PowerShellCheckHelper.IsPowerShellScriptExecutionEnabled())
            {
                rule.Status = OkStatus;
                rule.Result = EnabledResult;
            }

            return rule;
        }

        /// <summary>
        /// Starts OK and Running and drops to NotOk and Not Running only when the seclogon service
        /// is not running. The success message is the running template with the no-action text in
        /// its format item, formatted with the current culture.
        /// </summary>
        public static CheckerRules CheckSecondaryLogOnService()
        {
            var rule = new CheckerRules()
            {
                RuleName = SecondaryLogOnServiceRuleName,
                RuleDescription = SecondaryLogOnServiceRuleDescription,
                SuccessMessage =
                    string.Format(CultureInfo.CurrentCulture,
                        PrereqCheckerAppResource.ResourceRunningMessage,
                        PrereqCheckerAppResource.ResourceNoActionNeededMessage),
                TroubleshootingGuide = PrereqCheckerAppResource.SecondaryLogOnService,
                Status = OkStatus,
                Result = RunningResult,
                ErrorCode = PrereqErrorCode.SecondaryLogOnServiceCheckFailed
            };

            // "." is passed as the second argument together with the service name.
            if (!ServiceHelper.IsWindowsServiceRunning(SecondaryLogOnServiceName, "."))
            {
                rule.Status = NotOkStatus;
                rule.Result = NotRunningResult;
            }

            return rule;
        }

        /// <summary>
        /// Converts the feature name to a Win32ServerFeature and delegates to the enum overload;
        /// what an unknown name does is decided by ConvertToFeatureEnum.
        /// </summary>
        public static CheckerRules CheckServerFeature(string serverFeature)
        {
            return CheckServerFeature(ServerFeatureCheckHelper.ConvertToFeatureEnum(serverFeature));
        }

        /// <summary>
        /// The whole rule, names and status included, is built by
        /// ServerFeatureCheckHelper.GetServerFeatureRule, so these features do not use the
        /// constants of this class.
        /// </summary>
        public static CheckerRules CheckServerFeature(Win32ServerFeature serverFeature)
        {
            return ServerFeatureCheckHelper.GetServerFeatureRule(serverFeature);
        }

        /// <summary>
        /// Starts OK with the profile-OK result and fails with NotOk only when CommonUtilityHelper
        /// reports the current profile as temporary.
        /// </summary>
        public static CheckerRules CheckUserProfile()
        {
            var rule = new CheckerRules()
            {
                RuleName = UserProfileCheckRuleName,
                RuleDescription = UserProfileCheckRuleDescription,
                SuccessMessage = PrereqCheckerAppResource.UserProfileCheckSuccessMessage,
                TroubleshootingGuide = PrereqCheckerAppResource.UserProfileCheck,
                Status = OkStatus,
                Result = ProfileOkResult,
                ErrorCode = PrereqErrorCode.UserProfileCheckFailed
            };

            if (CommonUtilityHelper.IsUserProfileTemporary())
            {
                rule.Status = NotOkStatus;
                rule.Result = ProfileTemporaryResult;
            }

            return rule;
        }

        /// <summary>
        /// Passes when the helper finds the component under the given registry key and value for
        /// PowerCliVersion; any false answer keeps NotOk and Not Installed.
        /// </summary>
        public static CheckerRules CheckPowerCliIsInstalled(string powerCliRootKey, string powerCliRootKeyValue)
        {
            var rule = new CheckerRules()
            {
                RuleName = EvteToPowerCliRuleName,
                RuleDescription = EvteToPowerCliRuleDescription,
                SuccessMessage = PrereqCheckerAppResource.ResourceInstalledMessage,
                TroubleshootingGuide = PrereqCheckerAppResource.EvteToPowerCLI,
                Status = NotOkStatus,
                Result = NotInstalledResult,
                ErrorCode = PrereqErrorCode.PowerCliCheckFailed
            };

            if (EvteToPowerCliCheckHelper.IsEvteToPowerCliInstalled(powerCliRootKey, powerCliRootKeyValue, PowerCliVersion))
            {
                rule.Status = OkStatus;
                rule.Result = InstalledResult;
            }

            return rule;
        }

        /// <summary>
        /// An enabled firewall is a Warning, not a failure, and a disabled one keeps the OK and Off
        /// defaults. If querying the firewall throws a COMException, the check falls back to the
        /// firewall service state and reports Unknown, with that state in the guide.
        /// </summary>
        public static CheckerRules CheckFirewallIsDisabled()
        {
            var rule = new CheckerRules()
            {
                RuleName = FirewallRuleName,
                RuleDescription = FirewallRuleDescription,
                SuccessMessage = PrereqCheckerAppResource.ResourceOffMessage,
                TroubleshootingGuide = PrereqCheckerAppResource.FIREWALL,
                Status = OkStatus,
                Result = OffResult,
                ErrorCode = PrereqErrorCode.FirewallCheckFailed
            };

            try
            {
                // Only COMException is caught; other exceptions from the query leave this method.
                if (ServerFeatureCheckHelper.IsWindowsFirewallOn())
                {
                    rule.Status = WarningStatus;
                    rule.Result = OnResult;
                }
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // The service is looked up under the name "Windows Firewall"; its state only fills
                // the guide and does not change the Warning status.
                string serviceStarted = ServiceHelper.IsWindowsServiceRunning("Windows Firewall", ".")
                    ? RunningResult
                    : NotRunningResult;
                rule.Status = WarningStatus;
                rule.Result = UnknownResult;
                // The guide is the ResourceUnknownMessage template with Running or Not Running in
                // its format item, formatted with the current culture.
                rule.TroubleshootingGuide = string.Format(CultureInfo.CurrentCulture,
                    PrereqCheckerAppResource.ResourceUnknownMessage, serviceStarted);
            }

            return rule;
        }

        /// <summary>
        /// Reads subkey names under two registry keys, one for agents and one for DEM instances,
        /// and checks that the installer file Utility.GetInstaller gives for each exists. Any
        /// missing file turns the rule NotOk and Not Present, and each one adds a line to the
        /// guide. With neither key present, or both empty, the rule stays OK and Present.
        /// </summary>
        public static CheckerRules CheckDemAgentInstallerIsPresent()
        {
            var rule = new CheckerRules()
            {
                RuleName = DemAgentInstallerRuleName,
                RuleDescription = DemAgentInstallerRuleDescription,
                SuccessMessage = PrereqCheckerAppResource.DemAgentInstallerSuccessMessage,
                TroubleshootingGuide = PrereqCheckerAppResource.DemAgentInstaller,
                Status = OkStatus,
                Result = PresentResult,
                ErrorCode = PrereqErrorCode.DemAgentInstallerNotPresent
            };

            try
            {
                string[] instances = null;
                string[] demInstances = null;
                string[] agentsInstances = null;
                string liestInstallerFiles = String.Empty;
                RegistryKey demSubKey;
                RegistryKey agentSubKey;

                // The key is opened read-only, so only read access to it under HKLM is needed. A
                // missing key returns null and counts as no instances.
                demSubKey = Registry.LocalMachine.OpenSubKey(
                    "SOFTWARE\\Wow6432Node\\EvteTo, Inc.\\EvteTo vCloud Automation Center DEM", false);
                // The agents key is read the same way; either key may be absent on its own.
                agentSubKey = Registry.LocalMachine.OpenSubKey(
                    "SOFTWARE\\Wow6432Node\\EvteTo, Inc.\\EvteTo vCloud Automation Center Agents", false);

                if (demSubKey != null)
                {
                    demInstances = demSubKey.GetSubKeyNames();
                }

                if (agentSubKey != null)
                {
                    agentsInstances = agentSubKey.GetSubKeyNames();
                }

                // Empty subkey lists are treated like missing keys, so instances stays null until
                // at least one name is found.
                if (agentsInstances != null && agentsInstances.Length != 0)
                {
                    instances = agentsInstances;
                }

                // DEM names are added after any agent names, or used alone when there were none.
                if (demInstances != null && demInstances.Length != 0)
                {
                    if (instances == null)
                    {
                        instances = demInstances;
                    }
                    else
                    {
                        // Agent names come first and DEM names follow, e.g. agents [A] and DEM [B,
                        // C] give [A, B, C].
                        instances = instances.Concat(demInstances).ToArray();
                    }
                }

                // With no names at all the loop is skipped and the OK and Present defaults stand.
                if (instances != null && instances.Length != 0)
                {
                    foreach (string element in instances)
                    {
                        // Each subkey name is mapped to a product instance and then to an
                        // installer path by Utility; both mappings are decided there.
                        string productInstance = Utility.GetProductInstance(element);
                        string installer = Utility.GetInstaller(productInstance);

                        if (!System.IO.File.Exists(installer))
                        {
                            // Each missing file appends a line such as "Component : A  File
                            // missing : path" ending in CR LF; the status is set on every miss, so
                            // one missing file is enough to fail.
                            liestInstallerFiles += "Component : " + element + "  File missing : " +
                                                   installer + "\r\n";
                            rule.Status = NotOkStatus;
                            rule.Result = NotPresentResult;
                        }
                    }
                }

                // The guide always starts with the DemAgentInstaller resource and a space; when
                // nothing is missing, nothing follows that space.
                rule.TroubleshootingGuide = PrereqCheckerAppResource.DemAgentInstaller + " " +
                                            liestInstallerFiles;

                return rule;
            }
            catch (DataServiceQueryException dataServiceQueryException)
            {
                // Rewraps like CheckDemAgentStatus; registry and file-system exceptions are not
                // caught here and reach the caller.
                throw new DataServiceQueryException(
                    PrereqCheckerAppResource.ResourceDemUpgradeRepositoryErrorMessage,
                    dataServiceQueryException);
            }
        }

        /// <summary>
        /// Lists installed products through the WMI Win32_Product class and fails, with Installed,
        /// as soon as one name contains CommonCatalogApplicationName. With no match it stays OK and
        /// Not Installed. BuildChecklist adds this check only for upgrades, and the initializer
        /// sets no ErrorCode.
        /// </summary>
        public static CheckerRules CheckCommonCatalogIsNotInstalled()
        {
            var rule = new CheckerRules()
            {
                RuleName = CommonCatalogStatusRuleName,
                RuleDescription = CommonCatalogStatusRuleDescription,
                SuccessMessage = PrereqCheckerAppResource.ResourceNotInstalledMessage,
                TroubleshootingGuide = PrereqCheckerAppResource.CommonComponentsCatalog,
                Status = OkStatus,
                Result = NotInstalledResult
            };

            // The searcher is created before the try so the finally can dispose it whether the
            // loop ends by match, by exhaustion or by exception.
            var wmiSearch = new ManagementObjectSearcher("SELECT * FROM Win32_Product");
            try
            {
                foreach (ManagementObject mo in wmiSearch.Get())
                {
                    // The object and its Name are tested for null before ToString, so products
                    // without a name are skipped rather than failing the check.
                    if (mo != null && mo.GetPropertyValue("Name") != null &&
                        mo.GetPropertyValue("Name").ToString().Contains(CommonCatalogApplicationName))
                    {
                        rule.Status = NotOkStatus;
                        rule.Result = InstalledResult;
                        break;
                    }
                }
            }
            finally
            {
                // Disposing releases the WMI searcher; exceptions from the query still propagate
                // after this runs.
                if (wmiSearch != null)
                {
                    wmiSearch.Dispose();
                }
            }

            return rule;
        }

        /// <summary>
        /// Passes when TLS 1.2 is enabled. It uses ExecuteRegistryValueCheck as the FIPS check
        /// does, so a handled registry exception ends as NotOk and Disabled, with the exception
        /// text in the guide. The Warning/Unknown default never survives.
        /// </summary>
        public static CheckerRules CheckTls12IsEnabled()
        {
            var rule = new CheckerRules()
            {
                RuleName = Tls12RuleName,
                RuleDescription = Tls12RuleDescription,
                SuccessMessage = PrereqCheckerAppResource.ResourceEnabledMessage,
                TroubleshootingGuide = PrereqCheckerAppResource.Tls12,
                Status = WarningStatus,
                Result = UnknownResult,
                ErrorCode = PrereqErrorCode.Tls12NotEnabled
            };

            // False from the probe and a caught exception lead to the same NotOk branch; only the
            // guide tells them apart.
            if (ExecuteRegistryValueCheck(rule, ServerFeatureCheckHelper.IsTls12Enabled))
            {
                rule.Status = OkStatus;
                rule.Result = EnabledResult;
            }
            else
            {
                rule.Status = NotOkStatus;
                rule.Result = DisabledResult;
            }

            return rule;
        }

        /// <summary>
        /// Passes when strong cryptography for .NET applications is enabled. The guide is the
        /// resource template with the registry value name SchUseStrongCrypto inserted, unless a
        /// handled exception replaces it with the exception text.
        /// </summary>
        public static CheckerRules CheckNetAppStrongCrypto()
        {
            var rule = new CheckerRules()
            {
                RuleName = NetAppStrongCryptoRuleName,
                RuleDescription = NetAppStrongCryptoDescription,
                SuccessMessage = PrereqCheckerAppResource.ResourceEnabledMessage,
                TroubleshootingGuide = PrereqCheckerAppResource.NetApplicationStrongCryptography.FormatString("SchUseStrongCrypto"),
                Status = WarningStatus,
                Result = UnknownResult,
                ErrorCode = PrereqErrorCode.NetAppStrongCryptoNotEnabled
            };

            // A false answer, real or from a caught exception, gives NotOk and Disabled.
            if (ExecuteRegistryValueCheck(rule, ServerFeatureCheckHelper.IsStrongCryptoForNetApplicationsEnabled))
            {
                rule.Status = OkStatus;
                rule.Result = EnabledResult;
            }
            else
            {
                rule.Status = NotOkStatus;
                rule.Result = DisabledResult;
            }

            return rule;
        }

        /// <summary>
        /// Passes when the system default TLS version setting for .NET applications is enabled. The
        /// guide template receives the registry value name SystemDefaultTlsVersions, unless a
        /// handled exception replaces the guide.
        /// </summary>
        public static CheckerRules CheckNetAppDefaultTlsVersion()
        {
            var rule = new CheckerRules()
            {
                RuleName = NetAppDefaultTlsVersionRuleName,
                RuleDescription = NetAppDefaultTlsVersionDescription,
                SuccessMessage = PrereqCheckerAppResource.ResourceEnabledMessage,
                TroubleshootingGuide = PrereqCheckerAppResource.NetApplicationDefaultTlsVersion.FormatString("SystemDefaultTlsVersions"),
                Status = WarningStatus,
                Result = UnknownResult,
                ErrorCode = PrereqErrorCode.NetAppDefaultTlsVersionNotEnabled
            };

            // As in the other registry checks, a false answer from a real setting or from a caught
            // exception leads to NotOk and Disabled.
            if (ExecuteRegistryValueCheck(rule, ServerFeatureCheckHelper.IsDefaultTlsVersionForNetApplicationsEnabled))
            {
                rule.Status = OkStatus;
                rule.Result = EnabledResult;
            }
            else
            {
                rule.Status = NotOkStatus;
                rule.Result = DisabledResult;
            }

            return rule;
        }

        #region PRIVATE METHODS

        /// <summary>
        /// Runs a boolean registry probe and returns its answer. For ArgumentNullException,
        /// SecurityException, IOException and UnauthorizedAccessException it returns false and
        /// writes the exception text into the rule's guide. Callers can tell a caught error from a
        /// real false only by that guide; other exception types propagate.
        /// </summary>
        private static bool ExecuteRegistryValueCheck(CheckerRules rule, Func<bool> checkAction)
        {
            bool result = false;

            try
            {
                result = checkAction.Invoke();
            }
            catch (ArgumentNullException argumentNullException)
            {
                // Each handler fills the UnableToExecuteCheckMessage template with the exception's
                // full ToString text, stack trace included, replacing whatever guide the rule had.
                rule.TroubleshootingGuide = PrereqCheckerAppResource.UnableToExecuteCheckMessage.FormatString(argumentNullException.ToString());
            }
            catch (SecurityException securityException)
            {
                rule.TroubleshootingGuide = PrereqCheckerAppResource.UnableToExecuteCheckMessage.FormatString(securityException.ToString());
            }
            catch (System.IO.IOException iOException)
            {
                rule.TroubleshootingGuide = PrereqCheckerAppResource.UnableToExecuteCheckMessage.FormatString(iOException.ToString());
            }
            catch (UnauthorizedAccessException unauthorizedAccessException)
            {
                rule.TroubleshootingGuide = PrereqCheckerAppResource.UnableToExecuteCheckMessage.FormatString(unauthorizedAccessException.ToString());
            }

            // Still false after a handled exception, because it starts false and the failed Invoke
            // never assigned it.
            return result;
        }

        #endregion
        #endregion
    }
}
