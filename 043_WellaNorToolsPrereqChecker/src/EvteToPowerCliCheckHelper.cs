namespace WellaNor.Tools.PrereqChecker
{
    using System;
    using System.Globalization;
    using System.Text.RegularExpressions;
    using Microsoft.Win32;
    using EvteTo.RaldaVik.Utilities;

    /// <summary>
    /// The EvteTo power CLI check helper.
    /// </summary>
    public static class EvteToPowerCliCheckHelper
    {
        /// <summary>
        /// Determines whether [is EvteTo power CLI installed] [the specified power CLI root key].
        /// </summary>
        /// <param name="powerCliRootKey">The power CLI root key.</param>
        /// <param name="powerCliKeyValue">The power CLI key value.</param>
        /// <param name="majorMinorVersion">The major minor version.</param>
        /// <returns>Returns true if evteto powerCLI is installed with major minor version</returns>
        public static bool IsEvteToPowerCliInstalled(string powerCliRootKey, string powerCliKeyValue, string majorMinorVersion)
        {
            bool isInstalled = false;
            string registryValue = string.Empty;
            if (CommonUtilityHelper.GetRegistryValue<string>(RegistryHive.LocalMachine, string.Empty, powerCliRootKey, powerCliKeyValue, RegistryValueKind.String, out registryValue))
            {
                // The version is inserted unescaped and anchored only at the start, so "6.5"
                // matches "6.5.1", "6.50" and "605".
                string versionMatch = string.Format(CultureInfo.CurrentCulture, @"^{0}", majorMinorVersion);

                Match regexVersion = Regex.Match(registryValue, versionMatch, RegexOptions.IgnoreCase);

                if (regexVersion.Success)
                {
                    isInstalled = true;
                }
            }

            return isInstalled;
        }
    }
}
