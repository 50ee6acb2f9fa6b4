namespace WellaNor.Cdk.Tooling.ViewModel
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Reflection;
    using WellaNor.Cdk.Tooling.Services;

    /// <summary>
    /// Provides the data context for an instance of <see cref="AboutView"/>
    /// </summary>
    public class AboutViewModel : ViewModelBase
    {
        private ILicensingService licensingService;

        /// <summary>
        /// Initializes a new instance of the AboutViewModel class.
        /// </summary>
        /// <param name="licensingService">The licensing service.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="licensingService" /> is null.</exception>
        public AboutViewModel(ILicensingService licensingService)
        {
            if (licensingService == null)
            {
                throw new ArgumentNullException("licensingService");
            }

            // The field must be set before GetLicensingInformation runs below, since that method
            // reads the license message through it.
            this.licensingService = licensingService;

            // The three static helpers share no state, so their order among themselves does not
            // matter.
            this.Copyright = GetCopyrightInformation();
            this.Trademark = GetTrademarkInformation();
            this.VersionString = GetVersionString();
            this.GetLicensingInformation();

            // set the display name
            this.DisplayName = ApplicationResources.About_View_DisplayName;
        }

        /// <summary>
        /// Read straight from the resources on every get instead of being stored like the other
        /// values.
        /// </summary>
        public static string ApplicationName
        {
            get
            {
                return ApplicationResources.Application_ApplicationName;
            }
        }

        /// <summary>
        /// Gets the name of the screen.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return base.DisplayName;
            }

            protected set
            {
                base.DisplayName = value;
            }
        }

        /// <summary>
        /// Gets the application version information.
        /// </summary>
        public string VersionString { get; private set; }

        public string Copyright { get; private set; }

        public string Trademark { get; private set; }

        public string LicenseMessage { get; private set; }

        private static string GetCopyrightInformation()
        {
            AssemblyCopyrightAttribute attribute = GetAssemblyAttribute<AssemblyCopyrightAttribute>();

            // A missing attribute yields an empty string rather than null, so a bound view shows
            // blank text.
            if (attribute == null)
            {
                return string.Empty;
            }

            return attribute.Copyright;
        }

        private static string GetTrademarkInformation()
        {
            AssemblyTrademarkAttribute attribute = GetAssemblyAttribute<AssemblyTrademarkAttribute>();

            if (attribute == null)
            {
                return string.Empty;
            }

            return attribute.Trademark;
        }

        private static string GetVersionString()
        {
            Version studioBuildId;

            if (!Version.TryParse(FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion, out studioBuildId))
            {
                // When parsing fails the default Version is 0.0, whose Build and Revision are -1,
                // and those values are what get formatted.
                studioBuildId = new Version();
            }

            string shortVersion = string.Format(CultureInfo.CurrentUICulture, ApplicationResources.About_InformationShortVersionFormatString, studioBuildId.Major, studioBuildId.Minor, studioBuildId.Build);
            return string.Format(CultureInfo.CurrentUICulture, ApplicationResources.About_InformationalFormatString, shortVersion, studioBuildId.Revision);
        }

        private static TAttribute GetAssemblyAttribute<TAttribute>()
            where TAttribute : Attribute
        {
            // Looks the attribute up on the assembly that defines AboutViewModel and gives null
            // when that assembly has none; the cast matches because the lookup uses the same type.
            return (TAttribute)Attribute.GetCustomAttribute(typeof(AboutViewModel).Assembly, typeof(TAttribute));
        }

        private void GetLicensingInformation()
        {
            this.LicenseMessage = this.licensingService.LicenseMessage;
        }
    }
}
