using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Win32;

namespace EvteTo.RaldaVik.Management.Commands.HotfixInstall.Helper
{
    /// <summary>
    /// Utility class to handle all registry operations.
    /// </summary>
    public static class RegistryHelper
    {
        /// <summary>
        /// Reads the registry.
        /// </summary>
        /// <param name="key">The key.</param>
        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "keyName")]
        public static void ReadRegistry(string key)
        {
            // Reads only under HKEY_LOCAL_MACHINE; a missing key yields null and nothing happens.
            using (RegistryKey registryValue = Registry.LocalMachine.OpenSubKey(key))
            {
                if (registryValue != null)
                {
                    string[] valueNames = registryValue.GetSubKeyNames();
                    foreach (string keyName in valueNames)
                    { 
                    }
                }
            }
        }

        /// <summary>
        /// Gets the registry value from local machine
        /// </summary>
        /// <typeparam name="T">Type of request value</typeparam>
        /// <param name="hive">Hive, eg. LocalMachine</param>
        /// <param name="key">Key under the Hive for example Software\EvteTo,Inc.\EvteTo vCloud Automation Center Raldavik\Manager</param>
        /// <param name="value">Value name</param>
        /// <param name="kind">Kind, e.g String is supported</param>
        /// <param name="data">Data</param>
        /// <returns>True if succeeds, false otherwise.</returns>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "4#")]
        public static bool GetLocalRegistryValue<T>(RegistryHive hive, string key, string value, RegistryValueKind kind, out T data)
        {
            // An empty machine name opens the local hive.
            return RegistryHelper.GetRegistryValue<T>(hive, string.Empty, key, value, kind, out data);
        }

        /// <summary>
        /// Gets the registry value
        /// </summary>
        /// <typeparam name="T">Type of request value</typeparam>
        /// <param name="hive">Hive, eg. LocalMachine</param>
        /// <param name="machineName">Name of the remote machine. Empty string for the local machine</param>
        /// <param name="key">Key under the Hive for example Software\EvteTo,Inc.\EvteTo vCloud Automation Center Raldavik\Manager</param>
        /// <param name="value">Value name</param>
        /// <param name="kind">Kind, e.g String is supported</param>
        /// <param name="data">Data</param>
        /// <returns>True if succeeds, false otherwise.</returns>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters")]
        public static bool GetRegistryValue<T>(RegistryHive hive, string machineName, string key, string value, RegistryValueKind kind, out T data)
        {
            bool result = false;
            // data stays default(T) unless every check below passes, so the return value must be
            // checked before using it.
            data = default(T);

            try
            {
                using (RegistryKey baseKey = (string.IsNullOrEmpty(machineName) ? RegistryKey.OpenBaseKey(hive, RegistryView.Default) : RegistryKey.OpenRemoteBaseKey(hive, machineName)))
                {
                    if (null != baseKey)
                    {
                        // Read-only access; a missing key returns null and the method returns
                        // false.
                        using (RegistryKey hotFixInstallRegistry = baseKey.OpenSubKey(key, RegistryKeyPermissionCheck.ReadSubTree))
                        {
                            if (null != hotFixInstallRegistry)
                            {
                                try
                                {
                                    // Throws IOException when the value name does not exist, which
                                    // is caught below and gives false.
                                    RegistryValueKind registryKind = hotFixInstallRegistry.GetValueKind(value);
                                    // A stored kind other than the requested one yields false
                                    // rather than a conversion attempt.
                                    if(registryKind == kind) 
                                    {
                                        object registryData = hotFixInstallRegistry.GetValue(value);
                                        if (null != registryData)
                                        {
                                            // Invariant culture keeps numeric conversions
                                            // independent of machine locale; a value that cannot
                                            // convert throws out of the method.
                                            data = (T)Convert.ChangeType(registryData, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
                                            result = true;
                                        }
                                    }
                                }
                                catch (System.IO.IOException)
                                { 
                                }
                            }    
                        }
                    }
                }
            }
            catch (System.UnauthorizedAccessException)
            {
            }    
            
            return result;
        }

    }
}
