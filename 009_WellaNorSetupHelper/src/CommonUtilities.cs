using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Win32;
using WellaNor.Setup.Logger;

namespace WellaNor.Setup.Helper
{
    /// <summary>
    /// Registry, conversion, account and process helpers shared by the configuration tools.
    /// </summary>
    public static class CommonUtilities
    {
        private const int Logon32LogonNetwork = 3;
        private const int Logon32ProviderDefault = 0;

        /// <summary>
        /// Reads a value of the expected kind under the given key of the local machine. A missing
        /// key or value, or a value of another kind, gives false.
        /// </summary>
        public static bool GetRegistryValue<T>(RegistryHive hive, string key, string value, RegistryValueKind kind, out T data)
        {
            data = default(T);
            try
            {
                using (RegistryKey root = RegistryKey.OpenBaseKey(hive, RegistryView.Default))
                using (RegistryKey registryKey = root.OpenSubKey(key, false))
                {
                    if (registryKey == null || registryKey.GetValueKind(value) != kind)
                    {
                        return false;
                    }

                    object regValue = registryKey.GetValue(value, null);
                    if (regValue == null)
                    {
                        return false;
                    }

                    data = (T)Convert.ChangeType(regValue, typeof(T), CultureInfo.InvariantCulture);
                    return true;
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (SecurityException)
            {
            }

            return false;
        }

        /// <summary>
        /// Writes a value under the given key, creating the key when it is missing.
        /// </summary>
        public static bool SetRegistryValue(RegistryHive hive, string key, string value, object data, RegistryValueKind kind)
        {
            try
            {
                using (RegistryKey root = RegistryKey.OpenBaseKey(hive, RegistryView.Default))
                using (RegistryKey registryKey = root.CreateSubKey(key))
                {
                    registryKey.SetValue(value, data, kind);
                    return true;
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (SecurityException)
            {
            }

            return false;
        }

        /// <summary>
        /// The name a feature is listed and looked up by: its enum member name.
        /// </summary>
        public static string ConvertFeatureEnumToString(Enum feature)
        {
            return Enum.GetName(feature.GetType(), feature);
        }

        /// <summary>
        /// The FEATURE member of the given name (case-sensitive); FEATURE.Invalid for any other text.
        /// </summary>
        public static FEATURE ConvertStringToFeatureEnum(string feature)
        {
            FEATURE result;
            if (string.IsNullOrEmpty(feature) || !Enum.IsDefined(typeof(FEATURE), feature) || !Enum.TryParse(feature, out result))
            {
                return FEATURE.Invalid;
            }

            return result;
        }

        public static bool ConvertStringToBoolean(string value)
        {
            bool result;
            return bool.TryParse((value ?? string.Empty).Trim(), out result) && result;
        }

        public static string ConvertBooleanToString(bool value)
        {
            return value ? bool.TrueString : bool.FalseString;
        }

        public static bool ConvertStringToNumber(string value, out int number)
        {
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number);
        }

        /// <summary>
        /// The install folder of the .NET Framework named by the registry key (its InstallPath
        /// value), or an empty string.
        /// </summary>
        public static string GetNetFrameworkPath(string regKey)
        {
            string path;
            if (string.IsNullOrEmpty(regKey) || !GetRegistryValue(RegistryHive.LocalMachine, regKey, "InstallPath", RegistryValueKind.String, out path))
            {
                return string.Empty;
            }

            return path;
        }

        /// <summary>
        /// Logs the command line a process is about to run, with passwords masked.
        /// </summary>
        public static void NotifyTroubleshooter(Process process, VcacLogger logger)
        {
            if (process == null || logger == null)
            {
                return;
            }

            string arguments = process.StartInfo.Arguments;
            SearchAndReplace(@"-(p|P)\s+\S+", ref arguments, "-p ******", RegexOptions.Singleline);
            SearchAndReplace(@"(Password|SmtpPassword)=(""[^""]*""|\S+)", ref arguments, "$1=******", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            logger.LogConfigurationMessage(string.Format(CultureInfo.InvariantCulture, "Executing {0} {1}", process.StartInfo.FileName, arguments), CONFIG_OUTPUT_TYPE.INFO);
        }

        /// <summary>
        /// Replaces every match of the pattern in the value; null or empty input and an invalid
        /// pattern leave it unchanged.
        /// </summary>
        public static void SearchAndReplace(string pattern, ref string searchedValue, string replacedValue, RegexOptions regexOption)
        {
            if (string.IsNullOrEmpty(searchedValue))
            {
                return;
            }

            try
            {
                searchedValue = new Regex(pattern, regexOption).Replace(searchedValue, replacedValue);
            }
            catch (ArgumentException)
            {
            }
        }

        public static DialogResult ShowWindowsMessageBox(string message, MessageBoxIcon icon)
        {
            return MessageBox.Show(message, ConfigurationHelperResource.ConfigurationToolShowvCACMessageBoxTitle, MessageBoxButtons.OK, icon);
        }

        /// <summary>
        /// Logs a warning and shows it to the user.
        /// </summary>
        public static void WarnUser(string message, VcacLogger logger)
        {
            if (logger != null)
            {
                logger.LogConfigurationMessage(message, CONFIG_OUTPUT_TYPE.WARNING);
            }

            ShowWindowsMessageBox(message, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// The user part of DOMAIN\USER (or of USER@DOMAIN); the whole text when it has no domain.
        /// </summary>
        public static string GetDomainUser(string domainUser)
        {
            if (string.IsNullOrEmpty(domainUser))
            {
                return string.Empty;
            }

            int slash = domainUser.IndexOf('\\');
            if (slash >= 0)
            {
                return domainUser.Substring(slash + 1);
            }

            int at = domainUser.IndexOf('@');
            return at >= 0 ? domainUser.Substring(0, at) : domainUser;
        }

        /// <summary>
        /// The domain part of DOMAIN\USER (or of USER@DOMAIN); empty when it has none.
        /// </summary>
        public static string GetDomainName(string domainUser)
        {
            if (string.IsNullOrEmpty(domainUser))
            {
                return string.Empty;
            }

            int slash = domainUser.IndexOf('\\');
            if (slash >= 0)
            {
                return domainUser.Substring(0, slash);
            }

            int at = domainUser.IndexOf('@');
            return at >= 0 ? domainUser.Substring(at + 1) : string.Empty;
        }

        /// <summary>
        /// The account running this tool, as DOMAIN\USER.
        /// </summary>
        public static string GetCurrentLogOnUser()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}\\{1}", Environment.UserDomainName, Environment.UserName);
        }

        public static string GetFQDNHostName()
        {
            IPGlobalProperties properties = IPGlobalProperties.GetIPGlobalProperties();
            if (!string.IsNullOrEmpty(properties.DomainName) && properties.DomainName != "(none)")
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", properties.HostName, properties.DomainName);
            }

            return properties.HostName;
        }

        /// <summary>
        /// A TCP port number from 1 to 65535.
        /// </summary>
        public static bool IsValidPort(string port)
        {
            int number;
            return int.TryParse(port, NumberStyles.None, CultureInfo.InvariantCulture, out number) && number > 0 && number <= 65535;
        }

        /// <summary>
        /// A full (rooted) path without invalid characters.
        /// </summary>
        public static bool IsValidPath(string path)
        {
            if (string.IsNullOrEmpty(path) || path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                return false;
            }

            try
            {
                return Path.IsPathRooted(path) && !string.IsNullOrEmpty(Path.GetFullPath(path));
            }
            catch (ArgumentException)
            {
                return false;
            }
            catch (NotSupportedException)
            {
                return false;
            }
            catch (PathTooLongException)
            {
                return false;
            }
        }

        /// <summary>
        /// The path lies on a drive that is present on this machine.
        /// </summary>
        public static bool IsValidSystemDrive(string path)
        {
            string root = IsValidPath(path) ? Path.GetPathRoot(path) : null;
            return !string.IsNullOrEmpty(root) && DriveInfo.GetDrives().Any(d => string.Equals(d.Name, root, StringComparison.OrdinalIgnoreCase) && d.IsReady);
        }

        /// <summary>
        /// Checks the account and password with a Windows logon. Where no Windows logon exists the
        /// account cannot be confirmed and is refused.
        /// </summary>
        public static bool IsValidWindowsLogonUser(string domainUser, string password)
        {
            if (string.IsNullOrEmpty(domainUser) || password == null)
            {
                return false;
            }

            IntPtr token = IntPtr.Zero;
            try
            {
                string domain = GetDomainName(domainUser);
                return LogonUser(GetDomainUser(domainUser), string.IsNullOrEmpty(domain) ? "." : domain, password, Logon32LogonNetwork, Logon32ProviderDefault, out token);
            }
            catch (DllNotFoundException)
            {
                return false;
            }
            catch (EntryPointNotFoundException)
            {
                return false;
            }
            finally
            {
                if (token != IntPtr.Zero)
                {
                    CloseHandle(token);
                }
            }
        }

        public static SecureString StringToSecureString(string value)
        {
            var secure = new SecureString();
            foreach (char c in value ?? string.Empty)
            {
                secure.AppendChar(c);
            }

            secure.MakeReadOnly();
            return secure;
        }

        /// <summary>
        /// The path without trailing backslashes (a quoted "C:\dir\" would escape its closing quote).
        /// </summary>
        public static string RemoveBackSlashAtEnd(string path)
        {
            return string.IsNullOrEmpty(path) ? path : path.TrimEnd('\\');
        }

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool LogonUser(string userName, string domain, string password, int logonType, int logonProvider, out IntPtr token);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);
    }
}
