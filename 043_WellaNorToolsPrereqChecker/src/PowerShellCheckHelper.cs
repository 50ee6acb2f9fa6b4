/*
 * Reads registry values to decide two PowerShell prerequisites. IsPowerShellInstalled reads a
 * compatible-version string first under the PowerShell 3 root key and then under the other root
 * key, both named in PrereqCheckerAppResource. It succeeds when either string contains the
 * requested version text. IsPowerShellScriptExecutionEnabled reads EnableScripts and
 * ExecutionPolicy under the PowerShell policies key and treats both values being absent as
 * enabled.
 */
using System;
using Microsoft.Win32;
using EvteTo.RaldaVik.Utilities;

namespace WellaNor.Tools.PrereqChecker
{
    public static class PowerShellCheckHelper
    {
        /// <summary>
        /// Checks if the given powershell version is installed
        /// </summary>
        public static bool IsPowerShellInstalled(string powerShellVersion)
        {
            string powershellInstalledVersion = string.Empty;
            if (CommonUtilityHelper.GetRegistryValue<string>(RegistryHive.LocalMachine, string.Empty,
                    PrereqCheckerAppResource.ResourcePowerShell3RootKey, PrereqCheckerAppResource.ResourcePowerShellCompatibleVersion, RegistryValueKind.String, //CompatibleVersion is sting value
                    out powershellInstalledVersion) &&
                !string.IsNullOrEmpty(powershellInstalledVersion) && powershellInstalledVersion.Contains(powerShellVersion))
            {
                return true;
            }

            // Reached only when the first read fails, is empty or lacks the version; this read
            // overwrites the out variable.
            if (CommonUtilityHelper.GetRegistryValue<string>(RegistryHive.LocalMachine, string.Empty,
                   PrereqCheckerAppResource.ResourcePowerShellRootKey, PrereqCheckerAppResource.ResourcePowerShellCompatibleVersion, RegistryValueKind.String,        
                   out powershellInstalledVersion) &&
               !string.IsNullOrEmpty(powershellInstalledVersion) && powershellInstalledVersion.Contains(powerShellVersion))
            {
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Checks if the powershell script execution is enabled
        /// </summary>
        public static bool IsPowerShellScriptExecutionEnabled()
        {
            bool exePolicy;
            string executionPolicyValue;
            bool exeValueExist = CommonUtilityHelper.GetLocalRegistryValue<bool>(@"Software\Policies\Microsoft\Windows\PowerShell", "EnableScripts",
                                RegistryValueKind.DWord, out exePolicy);
            bool exeExist = CommonUtilityHelper.GetLocalRegistryValue<string>(@"Software\Policies\Microsoft\Windows\PowerShell", "ExecutionPolicy",
                                RegistryValueKind.String, out executionPolicyValue);

            //If the registry values exit then it is applicable 
            if (exeValueExist && exeExist)
            {
                return exePolicy && string.Equals(executionPolicyValue, "RemoteSigned");
            }

            // if the policy setting does not exist then it is applicable
            if (!exeValueExist && !exeExist)
            {
                return true;
            }

            return false;        
        }      
    }
}
