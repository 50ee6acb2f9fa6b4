using System.Collections.Generic;
using EvteTo.RaldaVik.ComponentHelper;
using EvteTo.RaldaVik.Installation.Common;
using EvteTo.RaldaVik.Utilities;

namespace EvteTo.RaldaVik.Upgrade.Common
{
    /// <summary>
    /// Extension forms of the helpers the upgrade classes call on plain values: installer text
    /// dictionaries, install root paths and the service names checked before a full reinstall.
    /// </summary>
    static class UpgradeSyntaxExtensions
    {
        /// <summary>The public properties and fields of the object, by name.</summary>
        public static Dictionary<string, object> Dictionary(this object input)
        {
            return SyntaxHelper.Dictionary(input);
        }

        /// <summary>The root install folder of a component folder (its parent folder).</summary>
        public static string GetRootInstallPath(this string fullPath)
        {
            return Utility.GetRootInstallPath(fullPath);
        }

        /// <summary>
        /// The service name of the component when a full reinstall (optional parameters given) has
        /// to register it again and it is longer than a Windows service name may be; otherwise an
        /// empty string.
        /// </summary>
        public static string GetServiceName(this WorkerUpgradeParameters parameters, InstallBasicServerSettings component)
        {
            return parameters.OptionalParametersProvided && component.ServiceName != null
                   && component.ServiceName.Length > CommandConstants.WindowsServiceNameMaxLength
                       ? component.ServiceName
                       : string.Empty;
        }
    }
}
