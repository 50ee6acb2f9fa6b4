using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Management.Automation;
using System.Reflection;
using System.Threading.Tasks;
using WellaNor.Repository;
using EvteTo.RaldaVik.ComponentHelper;
using EvteTo.RaldaVik.Utilities;
using Microsoft.Win32;
using System.Linq;

namespace WellaNor.Tools.PrereqChecker
{
    /// <summary>
    /// Runs the prerequisite checks for each requested component, and can apply fixes by running
    /// embedded PowerShell remediation scripts. Results are keyed by component, with one list of
    /// rules for each.
    /// </summary>
    public static class PrereqCheckRunner
    {
        private const string ApplianceWebsiteRegistryKey = "SOFTWARE\\Wow6432Node\\EvteTo, Inc.\\EvteTo vCloud Automation Center Server\\Website";

        private const string AnonymousAuthenticationRemediationScriptName = "IISAnonymousAuthRemediation.ps1";
        private const string IisRemediationScriptName = "IISRemediation.ps1";
        private const string ExtendedProtectionRemediationScriptName = "IISExtendedProtectionRemediation.ps1";
        private const string KernelRemediationScriptName = "IISKernelRemediation.ps1";
        private const string WindowsAuthenticationRemediationScriptName = "IISWindowsAuthRemediation.ps1";
        private const string WinAuthProvidersRemediationScriptName = "IISWinAuthProvidersRemediation.ps1";
        private const string JavaRemediationScriptName = "JavaRemediation.ps1";
        private const string MsdtcRemediationScriptName = "MSDTCRemediation.ps1";
        private const string SecondaryLogonRemediationScriptName = "SecondaryLogonRemediation.ps1";
        private const string FirewallRemediationScriptName = "FirewallRemediation.ps1";
        private const string DotNetRemediationScriptName = "DotNetRemediation.ps1";
        private const string HttpActivationRemediationScriptName = "HTTPActivationRemediation.ps1";
        private const string IisWindowsAuthenticationRemediationScriptName = "IISWindowsAuthenticationRemediation.ps1";
        private const string ASPNetRemediationScriptName = "IISASPNetRemediation.ps1";
        private const string ConfigurationAPIRemediationScriptName = "ConfigurationAPIRemediation.ps1";
        private const string NetEnvironmentRemediationScriptName = "NetEnvironmentRemediation.ps1";
        private const string NonHTTPActivationRemediationScriptName = "NonHTTPActivationRemediation.ps1";
        private const string IisAsapiExtensionsRemediationScriptName = "IISAsapiExtensionsRemediation.ps1";
        private const string IisAsapiFilterRemediationScriptName = "IISAsapiFilterRemediation.ps1";
        private const string ProcessModelRemediationScriptName = "ProcessModelRemediation.ps1";
        private const string IisStaticContentRemediationScriptName = "IISStaticContentRemediation.ps1";
        private const string IisDefaultDocumentRemediationScriptName = "IISDefaultDocumentRemediation.ps1";
        private const string IisWcfRemediationScriptName = "IISWCFRemediation.ps1";
        private const string AspNet35RemediationScriptName = "ASPNetRemediation.ps1";
        private const string LoopbackCheckRemediationScriptName = "LoopbackCheckRemediation.ps1";
        private const string FipsRemediationScriptName = "FipsDisabledRemediation.ps1";
        private const string RegistryKeyPermissionRemediationScriptName = "RegistryKeyRemediation.ps1";
        private const string WebDAVScriptName = "IISWebDAVRemediation.ps1";
        private const string IisAspNetImpersonationRemediationScriptName= "IISASPNetImpersonationRemediation.ps1";
        private const string IisSessionStateRemediationScriptName = "IISSessionStateRemediation.ps1";
        private const string IisResetRemediationScriptName = "IISResetRemediation.ps1";
        private const string RebootPendingRemediationScriptName = "RebootPendingRemediation.ps1";
        private const string Tls12RemediationScriptName = "Tls12Remediation.ps1";
        private const string NetAppStrongCryptoRemediationScriptName = "NetAppStrongCryptoRemediation.ps1";
        private const string NetAppDefaultTlsVersionScriptName = "NetAppDefaultTlsVersion.ps1";

        /// <summary>
        /// Progress is reported once per component, before that component's checks run. Any
        /// exception from one check becomes a Warning rule, and the remaining checks still run.
        /// Validation problems surface from Validate before anything else happens.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static PrereqCheckerResultDictionary Execute(PrereqCheckerParameters parameters, Action<string> logOutput, Action<string, string> logError, NotifyUIHandler notifyUi)
        {
            // Define the results to be returned
            var result = new PrereqCheckerResultDictionary();

            // Validate the request to see if every parameter required exists and valid
            parameters.Validate();

            // If this runner is used only for validation of the parameters list - just return
            if (parameters.ValidationMode)
            {
                // Validate has already run, so validation mode still fails on bad parameters; it
                // just returns an empty dictionary when they pass.
                return result;
            }

            // executed check list
            var executedChecks = new List<string>();

            // Retrieve the list of components we're going to check
            var componentsList = parameters.BuildComponentsList();

            // This must run before BuildChecklist, because the checklist is built from the
            // parameters and the defaults filled in here (website name, port) have to be in place
            // first.
            SetComponentSpecificParameters(parameters, componentsList);

            // Retrieve the list of prerequisites checks that needs to be executed based on the input parameters specified
            var checkList = PreReqCheckerHelper.BuildChecklist(parameters);

            // Counts components already announced, so the percentage rises per component, not per
            // check.
            var completed = 0;
            
            // Perform checks for each component we're checking prerequisites for
            foreach (var componentType in componentsList)
            {
                // Define the results dictionary for this component and always populate the status dictionary,
                // though if some error occurs along the way and no prereq checks were executed (like say, if
                // the logging service is not even running), we have an empty list that doesn't break the
                // results status display machinery.
                var componentResult = new List<CheckerRules>();

                if (notifyUi != null)
                {
                    completed++;
                    // Integer percentage that reaches 100 on the last component. With 3 components
                    // it reports 33, 66 and 100; with 4 it reports 25, 50, 75 and 100. Because it
                    // is sent before the checks run, 100 appears while the last component is still
                    // being checked.
                    notifyUi.Invoke(componentType.ToString(), completed * 100 / componentsList.Count);
                }

                // If we're looking for prereqs for this component...
                if (checkList.ContainsKey(componentType))
                {
                    var componentsCheckList = checkList[componentType];

                    // Iterate across each check in this component
                    foreach (var checkName in componentsCheckList.Keys)
                    {
                        try
                        {
                            // Only check for prereqs if we haven't checked for them yet.
                            if (!executedChecks.Contains(checkName))
                            {
                                var check = componentsCheckList[checkName];
                                // A null entry in the checklist is skipped silently. It is not
                                // recorded as executed, so a later component with a real delegate
                                // under the same name will still run it.
                                if (check != null)
                                {
                                    // Execute the prereq check
                                    var checkerResult = check();
                                    componentResult.Add(checkerResult);
                                    // The name is recorded only after a successful run. A check
                                    // that throws is not added, so another component may try it
                                    // again.
                                    executedChecks.Add(checkName);

                                    if (logOutput != null)
                                    {
                                        // Anything other than exactly "OK", including "Warning",
                                        // is logged as failed.
                                        var status = checkerResult.Status.Equals("OK") ? "completed" : "failed";
                                        logOutput(PrereqCheckerAppResource.CheckStatusMessage.FormatString(
                                            checkerResult.RuleName, checkerResult.RuleDescription, status,
                                            checkerResult.Status, checkerResult.Result, Environment.NewLine));
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            string troubleshootingGuide = null;
                            var resultMessage = PrereqCheckerAppResource.UnableToExecuteCheckNameMessage.FormatString(checkName, ex.Message);
                            try
                            {
                                // Looks for a troubleshooting text stored under the check's own
                                // name. The catch covers only a failing lookup; a name with no
                                // resource entry leaves the guide empty.
                                troubleshootingGuide = PrereqCheckerAppResource.ResourceManager.GetString(checkName);
                            }
                            catch
                            {
                                troubleshootingGuide = resultMessage;
                            }

                            // The failure is recorded as a Warning, not an OK. Because it isn't
                            // OK, ApplyFixes will still try the mapped remediation for this rule.
                            var rule = new CheckerRules
                            {
                                RuleName = checkName,
                                RuleDescription = checkName,
                                Status = "Warning",
                                Result = resultMessage,
                                TroubleshootingGuide = troubleshootingGuide,
                                ErrorCode = PrereqErrorCode.Unknown
                            };

                            componentResult.Add(rule);
                            if (logError != null)
                            {
                                logError(resultMessage, ex.ToString());
                            }
                        }
                    }
                }

                // Apply fixes, if requested
                if (parameters.ApplyFixes)
                {
                    // Fixes are applied per component, right after its checks, so a fix can run
                    // before later components are checked.
                    componentResult = ApplyFixes(componentResult, parameters, logOutput, logError);
                }

                // Every component gets an entry, even an empty list, so result display code can
                // rely on the key being there.
                result.Add(componentType, componentResult);
            }

            return result;
        }

        /// <summary>
        /// Fills in WebsiteName and HttpsPort only when the caller left them empty. On an upgrade
        /// that includes the web role (Default), values come from the registry first; otherwise, or when the
        /// registry value is missing or empty, the fixed defaults are used.
        /// </summary>
        private static void SetComponentSpecificParameters(PrereqCheckerParameters parameters, IList<ComponentTypes> components)
        {
            if (string.IsNullOrEmpty(parameters.WebsiteName))
            {
                if (parameters.IsUpgrade && components.Contains(ComponentTypes.Default))
                {
                    string websiteName = null;
                    // The returned flag is ignored. A missing key or value leaves websiteName
                    // null, which falls through to the default below.
                    CommonUtilityHelper.GetLocalRegistryValue<string>(ApplianceWebsiteRegistryKey, "WebsiteName", RegistryValueKind.String, out websiteName);
                    parameters.WebsiteName = string.IsNullOrEmpty(websiteName) ? "Default Web Site" : websiteName;
                }
                else
                {
                    parameters.WebsiteName = "Default Web Site";
                }
            }

            if (string.IsNullOrEmpty(parameters.HttpsPort))
            {
                if (parameters.IsUpgrade && components.Contains(ComponentTypes.Default))
                {
                    string portNumber = null;
                    CommonUtilityHelper.GetLocalRegistryValue<string>(ApplianceWebsiteRegistryKey, "HttpsPort", RegistryValueKind.String, out portNumber);
                    parameters.HttpsPort = string.IsNullOrEmpty(portNumber) ? "443" : portNumber;
                }
                else
                {
                    parameters.HttpsPort = "443";
                }
            }
        }

        /// <summary>
        /// For each rule that is not OK, runs the mapped remediation script with rule-specific
        /// parameters. Rules are updated in place, to Fixed or Failed, and the same list is
        /// returned.
        /// </summary>
        private static List<CheckerRules> ApplyFixes(List<CheckerRules> result, PrereqCheckerParameters parameters, Action<string> logOutput, Action<string, string> logError)
        {
            string script = null;
            // build the map of remediation scripts
            var remediationScriptMap = BuildRemediationMap();

            foreach (var rule in result)
            {
                if (rule == null)
                {
                    continue;
                }

                // Rule names not in the map, and names mapped to null (such as
                // ProcessorRequirement or MemoryRequirement), get no script and are left
                // unchanged.
                var scriptName = remediationScriptMap.ContainsKey(rule.RuleName) ? remediationScriptMap[rule.RuleName] : null;

                // Set up the powershell parameters up here.
                var powershellParameters = new Dictionary<String, String>();

                // Some of the scripts only take in random parameters that aren't similar to other ones, and/or just plain
                // out don't need any parameters.  To make our code easier to read, we'd like to group parameters together
                // that share the same set, so if we have to add new scripts, we automatically know if they need a certain
                // subset of parameters.  Unfortunately, scripts do not all have the same parameters (or order!).
                //
                // We should just change the scripts to have the same parameters, even if most don't use them.
                // However, we can't do that as the scripts with only 1 parameter include behavior
                // to request that parameter interactively.  In addition, it'd be risky and take a lot of time to update
                // and retest 20+ scripts for a laughably useless feature that isn't used by product code, and probably not
                // the field nor end users, either.  =\
                //
                // We can just go ahead and add a special or once-per-many case, without too much effort.
                // If the rule is not OK, we should consider applying a fix.
                if (rule.Status != "OK")
                {
                    switch (rule.RuleName)
                    {
                        case "IISServer":
                            // Parameter names come from the property names through GetMemberName.
                            // Renaming one of these properties renames the script parameter, and
                            // the script must then declare a parameter with that new name.
                            powershellParameters.Add(parameters.GetMemberName(x => x.WebsiteName), parameters.WebsiteName);
                            powershellParameters.Add(parameters.GetMemberName(x => x.IisLocation), parameters.IisLocation);
                            powershellParameters.Add(parameters.GetMemberName(x => x.IisLogLocation), parameters.IisLogLocation);
                            powershellParameters.Add(parameters.GetMemberName(x => x.IisWebsiteLocation), parameters.IisWebsiteLocation);
                            powershellParameters.Add(parameters.GetMemberName(x => x.WindowsInstallSource), parameters.WindowsInstallSource);
                            break;
                        case "WindowsAuthenticationExtendedProtection":
                        case "AnonymousAuthenticationStatus":
                        case "WindowsAuthenticationKernelMode":
                        case "WindowsAuthenticationStatus":
                        case "WindowsAuthenticationNegotiateProvider":
                        case "WindowsAuthenticationNtlmProvider":
                        // This name matches the remediation map key, so its script receives the
                        // website name added here.
                        case "IisAspNetImpersonation":
                            powershellParameters.Add(parameters.GetMemberName(x => x.WebsiteName), parameters.WebsiteName);
                            break;
                        case "WindowsAuthentication":
                        case "ASPNET45":
                        case "StaticContent":
                        case "DefaultDocument":
                        case "ASPNET":
                        case "ISAPIExtensions":
                        case "ISAPIFilter":
                        case "HttpActivation":
                        case "NonHttpActivation":
                        case "NetEnvironment":
                            powershellParameters.Add(parameters.GetMemberName(x => x.WindowsInstallSource), parameters.WindowsInstallSource);
                            break;
                        case "Java":
                            powershellParameters.Add(parameters.GetMemberName(x => x.JavaInstallFileDownloadLink), parameters.JavaInstallFileDownloadLink);
                            // These values are fixed here and are not read from the parameters;
                            // changing the required Java version means editing them.
                            powershellParameters.Add("JavaInstallFile", "jre-win64.zip");
                            powershellParameters.Add("VamiThumbprint", parameters.VirtualApplianceManagementInterfaceThumbprint);
                            powershellParameters.Add("JavaMinVersion", "8");
                            powershellParameters.Add("JavaMinBuild", "201");
                            powershellParameters.Add("PowershellMinVersion", "3.0");
                            break;
                    }

                    // Cleared for every rule, so a rule with no script cannot reuse the script
                    // text from the previous rule.
                    script = null;
                    if (scriptName != null)
                    {
                        // Retrieve the script from the embedded assets
                        script = CommonUtilityHelper.GetTextResource(scriptName, Assembly.GetExecutingAssembly());
                    }

                    if (script != null)
                    {
                        // Actually, let's run it asynchronously.  This allows us to protect against a remediation script
                        // calling something like Read-Host.  If that happens on the non-interactive thread, we'll get an
                        // error back.  While on the interactive thread, it just waits.
                        //
                        // If we don't do this, then we'll just hang forever.  It's a horrible experience and I would
                        // rather make this work for our most tech-savvy users.
                        Action a = () => RunRemediationScript(script, rule, powershellParameters, logOutput, logError);
                        // The lambda captures the shared script variable and the rule by
                        // reference.
                        var t = Task.Run(a);
                        // Waits up to 1800 seconds (30 minutes). The task is not cancelled on
                        // timeout and can keep running. If it later finishes, RunRemediationScript
                        // can still overwrite the Failed status set here.
                        if (!t.Wait(TimeSpan.FromSeconds(1800)))
                        {
                            // The timeout value in the message has to match the wait above.
                            rule.Result = PrereqCheckerAppResource.FixTimeoutMessage.FormatString(1800, rule.RuleName);
                            rule.Status = "Failed";
                            if (logError != null)
                            {
                                var failureInfo = PrereqCheckerAppResource.FixFailedDescription.FormatString(rule.RuleName,
                                    rule.RuleDescription, rule.Result, Environment.NewLine, rule.TroubleshootingGuide);
                                logError(failureInfo, rule.Result);
                            }
                        }
                    }
                }
            }

            return result;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static void RunRemediationScript(string script, CheckerRules rule,
            Dictionary<String, String> powershellParameters, Action<string> logOutput, Action<string, string> logError)
        {
            bool succeeded = true;
            var output = new System.Text.StringBuilder();
            using (var shell = PowerShell.Create())
            {
                try
                {
                    // The process-scoped policy is invoked on its own first, so that it is in
                    // effect before the remediation script runs; it does not change the machine
                    // policy.
                    shell.AddScript("Set-ExecutionPolicy -Scope Process -ExecutionPolicy RemoteSigned -Force");
                    shell.Invoke();
                    shell.AddScript(script);
                    // Dictionary keys become named script parameters, so they must match the
                    // script's parameter names exactly.
                    shell.AddParameters(powershellParameters);
                    shell.Invoke();
                }
                catch (Exception exception)
                {
                    succeeded = false;
                    output.AppendLineFormat(PrereqCheckerAppResource.RemediationError, exception.Message);
                    if (logError != null)
                    {
                        logError(exception.Message, exception.ToString());
                    }
                }
                finally
                {
                    // This runs even after an exception. Non-terminating errors written by the
                    // script also mark the fix as failed, even though Invoke returned normally.
                    if (shell.Streams.Error.Count > 0)
                    {
                        succeeded = false;
                        output.AppendLineFormat(PrereqCheckerAppResource.PowerShellError, rule.RuleName);
                        foreach (var error in shell.Streams.Error)
                        {
                            output.AppendLine(error.Exception.Message);
                            if (logError != null)
                            {
                                logError(error.Exception.Message, error.Exception.ToString());
                            }
                        }
                    }
                }

                if (succeeded)
                {
                    rule.Result = "Fixed";
                    rule.Status = "Fixed";
                    // After a successful fix, the troubleshooting text is replaced with the rule's
                    // success message.
                    rule.TroubleshootingGuide = rule.SuccessMessage;
                    if (logOutput != null)
                    {
                        var outputMessage = PrereqCheckerAppResource.FixAppliedMessage.FormatString(rule.RuleName, rule.RuleDescription, Environment.NewLine);
                        logOutput(outputMessage);
                    }
                }
                else
                {
                    // Warnings are appended only to failure output; a successful run drops them.
                    if (shell.Streams.Warning.Count > 0)
                    {
                        output.AppendLineFormat(PrereqCheckerAppResource.PowerShellWarning, rule.RuleName);
                        output.AppendLines(shell.Streams.Warning.Select(w => w.Message).ToArray());
                    }

                    // The accumulated error and warning text replaces the check's original result.
                    rule.Result = output.ToString();
                    rule.Status = "Failed";
                    if (logError != null)
                    {
                        string failureInfo = PrereqCheckerAppResource.FixFailedDescription.FormatString(rule.RuleName,
                               rule.RuleDescription, rule.Result, Environment.NewLine, rule.TroubleshootingGuide);

                        logError(failureInfo, rule.Result);
                    }
                }
            }
        }

        /// <summary>
        /// Maps a rule name to its embedded script resource name. Lookups are case-sensitive and
        /// must match RuleName exactly. Some rules share a script, and a null value means no fix is
        /// available for that rule.
        /// </summary>
        private static Dictionary<string, string> BuildRemediationMap()
        {
            var map = new Dictionary<string, string>
            {
                {"AnonymousAuthenticationStatus", AnonymousAuthenticationRemediationScriptName},
                {"IISServer", IisRemediationScriptName},
                {"WindowsAuthenticationExtendedProtection", ExtendedProtectionRemediationScriptName},
                {"WindowsAuthenticationKernelMode", KernelRemediationScriptName},
                {"WindowsAuthenticationStatus", WindowsAuthenticationRemediationScriptName},
                {"WindowsAuthenticationNegotiateProvider", WinAuthProvidersRemediationScriptName},
                {"WindowsAuthenticationNtlmProvider", WinAuthProvidersRemediationScriptName},
                {"Java", JavaRemediationScriptName},
                {"MSDTC", MsdtcRemediationScriptName},
                {"SecondaryLogOnService", SecondaryLogonRemediationScriptName},
                {"FIREWALL", FirewallRemediationScriptName},
                {"WindowsAuthentication", IisWindowsAuthenticationRemediationScriptName},
                {"StaticContent", IisStaticContentRemediationScriptName},
                {"DefaultDocument", IisDefaultDocumentRemediationScriptName},
                {"ASPNET", AspNet35RemediationScriptName},
                {"ISAPIExtensions", IisAsapiExtensionsRemediationScriptName},
                {"ISAPIFilter", IisAsapiFilterRemediationScriptName},
                {"ASPNET45", ASPNetRemediationScriptName},
                {"ConfigurationApi", ConfigurationAPIRemediationScriptName},
                {"NetEnvironment", NetEnvironmentRemediationScriptName},
                {"ProcessModel", ProcessModelRemediationScriptName},
                {"HttpActivation", HttpActivationRemediationScriptName},
                {"NonHttpActivation", NonHTTPActivationRemediationScriptName},
                {"WcfActivation", IisWcfRemediationScriptName},
                {"LoopbackCheck", LoopbackCheckRemediationScriptName},
                {"Fips", FipsRemediationScriptName},
                {"ProcessorRequirement", null},
                {"MemoryRequirement", null},
                {"RegistryKeyPermissionCheck", RegistryKeyPermissionRemediationScriptName},
                {"WebDAV", WebDAVScriptName},
                {"IisAspNetImpersonation", IisAspNetImpersonationRemediationScriptName},
                {"SessionState", IisSessionStateRemediationScriptName},
                {"IisResetCheck", IisResetRemediationScriptName},
                {"RebootPending", RebootPendingRemediationScriptName},
                {"Tls12Check", Tls12RemediationScriptName},
                {"NetAppStrongCryptCheck", NetAppStrongCryptoRemediationScriptName},
                {"NetAppDefaultTlsVersionCheck", NetAppDefaultTlsVersionScriptName}
            };

            return map;
        }
    }
}
