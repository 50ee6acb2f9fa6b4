using System;
using System.Globalization;
using System.Net;
using System.Security;
using Microsoft.Win32;

namespace WellaNor.Common.Utils
{
    /// <summary>
    /// Utility class for handling TLS/SSL related concerns.
    /// </summary>
    public static class SslHelper
    {
        /// <summary>
        /// Registry key under which the enabled/disabled flags for TLS/SSL protocols are stored
        /// </summary>
        public const string ProtocolsRegistryKey = @"SYSTEM\CurrentControlSet\Control\SecurityProviders\SCHANNEL\Protocols\{0}\Client";

        /// <summary>
        /// The name of the registry entry indicating whether the protocol is enabled
        /// </summary>
        private const string EnabledRegistryEntryName = "Enabled";

        /// <summary>
        /// The name of the registry entry indicating whether the protocol should be disabled
        /// by default, if not explicitly enabled.
        /// </summary>
        private const string DisabledByDefaultRegistryEntryName = "DisabledByDefault";

        /// <summary>
        /// Holds the previously enabled protocols
        /// </summary>
        private static SecurityProtocolType enabledProtocols;

        /// <summary>
        /// Determines if the specified TLS/SSL protocol has been disabled in the Windows registry
        /// </summary>
        /// <param name="protocol">
        /// The <see cref="SecurityProtocolType"/> to inspect.  This parameter is white-listed to not
        /// allow composite flags, as they are not valid for this class or for the registry.
        /// </param>
        /// <returns>
        /// True if the registry explicitly opts out of using that prototol, or if the protocol
        /// is disabled by default but not enabled in the registry.  Otherwise, false.
        /// </returns>
        public static bool IsSslProtocolDisabled(SecurityProtocolType protocol)
        {
            string versionString = GetProtocolRegistrySubKey(protocol);

            // A protocol with no registry mapping, such as a composite flag, is never reported as
            // disabled.
            if (String.IsNullOrEmpty(versionString))
            {
                return false;
            }

            // A missing key means nothing is configured, so the protocol counts as not disabled.
            using (RegistryKey protocolKey = Registry.LocalMachine.OpenSubKey(string.Format(CultureInfo.InvariantCulture, ProtocolsRegistryKey, versionString)))
            {
                if (protocolKey != null)
                {
                    // A value that is not a DWORD reads as null and is ignored.
                    int? enabled = protocolKey.GetValue(EnabledRegistryEntryName) as int?;
                    int? disabledByDefault = protocolKey.GetValue(DisabledByDefaultRegistryEntryName) as int?;

                    // Enabled=0, or DisabledByDefault=1 with no Enabled value, counts as disabled;
                    // the first null check only restates that a null never equals a number.
                    if ((enabled == 0 && enabled != null)
                        || (disabledByDefault == 1 && enabled == null))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Enables the specified security protocol on .Net networking requests if it
        /// hasn't been disabled in the Windows registry.
        /// </summary>
        /// <param name="protocol">
        /// The <see cref="SecurityProtocolType"/> to enable.  This parameter is white-listed to not
        /// allow composite flags.
        /// </param>
        public static void EnableSslInServicePointManager(SecurityProtocolType protocol)
        {
            try
            {
                // A protocol already on in ServicePointManager is left alone.
                if (ServicePointManager.SecurityProtocol.HasFlag(protocol))
                {
                    return;
                }

                // Each protocol is checked once per process, so a later registry change is not
                // seen.
                if (enabledProtocols.HasFlag(protocol))
                {
                    return;
                }

                // The protocol is recorded before the registry check, so a disabled protocol is
                // not looked up again.
                enabledProtocols |= protocol;

                if (!IsSslProtocolDisabled(protocol))
                {
                    // Bits are only added, so protocols set elsewhere stay on.
                    ServicePointManager.SecurityProtocol |= protocol;
                }
            }
            catch (SecurityException)
            {
                // Thrown in multi-domain environments
            }
        }

        /// <summary>
        /// Gets the registry key corresponding to the given protocol version
        /// </summary>
        /// <param name="protocol">
        /// The <see cref="SecurityProtocolType"/> to find the registry key for. This parameter is
        /// white-listed to not allow composite flags, as they are not valid for this class or for the registry.
        /// </param>
        /// <returns>
        /// The registry key corresponding to the given protocol version, or null if the given protocol
        /// version does not have a registry key.
        /// </returns>
        private static string GetProtocolRegistrySubKey(SecurityProtocolType protocol)
        {
            // Only single protocol flags map to a registry subkey; any other value returns null.
            switch (protocol)
            {
                case SecurityProtocolType.Ssl3:
                    return "SSL 3.0";

                case SecurityProtocolType.Tls:
                    return "TLS 1.0";

                case SecurityProtocolType.Tls11:
                    return "TLS 1.1";

                case SecurityProtocolType.Tls12:
                    return "TLS 1.2";

                default:
                    return null;
            }
        }
    }
}
