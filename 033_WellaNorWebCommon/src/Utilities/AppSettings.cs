using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using WellaNor.Web.Common.Configuration;

namespace WellaNor.Web.Common.Utilities
{
    /// <summary>
    /// The portal's settings in web.config: appSettings entries of the same names, and the
    /// sections "customThemes", "customViews" and "customExtensions".
    /// </summary>
    public static class AppSettings
    {
        public const string CustomThemesSectionName = "customThemes";
        public const string CustomViewsSectionName = "customViews";
        public const string CustomExtensionsSectionName = "customExtensions";

        public static string TestUser
        {
            get { return ConfigurationManager.AppSettings["TestUser"]; }
        }

        public static string TestGroupAdministrator
        {
            get { return ConfigurationManager.AppSettings["TestGroupAdministrator"]; }
        }

        public static string TestSupportUser
        {
            get { return ConfigurationManager.AppSettings["TestSupportUser"]; }
        }

        public static string TestEnterpriseAdministrator
        {
            get { return ConfigurationManager.AppSettings["TestEnterpriseAdministrator"]; }
        }

        /// <summary>
        /// "Debug" makes style sheet links change on every request, so they are never cached.
        /// </summary>
        public static string EnvironmentConfiguration
        {
            get { return ConfigurationManager.AppSettings["EnvironmentConfiguration"]; }
        }

        /// <summary>
        /// Whether users keep their own theme, view and machine details (else the defaults apply).
        /// </summary>
        public static bool UserPreferences
        {
            get { return GetBoolean("UserPreferences"); }
        }

        public static bool ShowConnectUsingSsh
        {
            get { return GetBoolean("ShowConnectUsingSsh"); }
        }

        public static bool ShowConnectUsingIca
        {
            get { return GetBoolean("ShowConnectUsingIca"); }
        }

        /// <summary>
        /// The machine details shown by default, comma separated.
        /// </summary>
        public static string AvailableMachineDetails
        {
            get { return ConfigurationManager.AppSettings["AvailableMachineDetails"] ?? string.Empty; }
        }

        /// <summary>
        /// The default theme.
        /// </summary>
        public static string Theme
        {
            get
            {
                var section = ConfigurationManager.GetSection(CustomThemesSectionName) as CustomThemesSection;
                return section == null ? null : section.DefaultCustomTheme;
            }
        }

        /// <summary>
        /// The default view.
        /// </summary>
        public static string View
        {
            get
            {
                var section = ConfigurationManager.GetSection(CustomViewsSectionName) as CustomViewsSection;
                return section == null ? null : section.DefaultCustomView;
            }
        }

        public static IEnumerable<AvailableCustomizationElement> AvailableCustomThemes
        {
            get
            {
                var section = ConfigurationManager.GetSection(CustomThemesSectionName) as CustomThemesSection;
                return section == null ? Enumerable.Empty<AvailableCustomizationElement>() : section.AvailableCustomThemes.Cast<AvailableCustomizationElement>();
            }
        }

        public static IEnumerable<AvailableCustomizationElement> AvailableCustomViews
        {
            get
            {
                var section = ConfigurationManager.GetSection(CustomViewsSectionName) as CustomViewsSection;
                return section == null ? Enumerable.Empty<AvailableCustomizationElement>() : section.AvailableCustomViews.Cast<AvailableCustomizationElement>();
            }
        }

        /// <summary>
        /// The type names of the Unity container extensions that customise the portal.
        /// </summary>
        public static IEnumerable<string> CustomExtensions
        {
            get
            {
                var section = ConfigurationManager.GetSection(CustomExtensionsSectionName) as CustomExtensionsSection;
                return section == null ? null : section.CustomExtensions.AllKeys.Select(key => section.CustomExtensions[key].Value).ToList();
            }
        }

        private static bool GetBoolean(string key)
        {
            bool value;
            return bool.TryParse(ConfigurationManager.AppSettings[key], out value) && value;
        }
    }
}
