namespace WellaNor.Repository
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// The strings of the repository client assembly (AssemblyStrings.resx).
    /// </summary>
    internal static class AssemblyStrings
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager
        {
            get { return resourceManager ?? (resourceManager = new ResourceManager("WellaNor.Repository.AssemblyStrings", typeof(AssemblyStrings).Assembly)); }
        }

        internal static CultureInfo Culture { get; set; }

        /// <summary>
        ///   Looks up a localized string similar to E-mail is not configured: no SMTP server is set in the global property EmailDefault.SmtpServer..
        /// </summary>
        internal static string EmailNotConfigured
        {
            get { return ResourceManager.GetString("EmailNotConfigured", Culture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The domain of the repository user..
        /// </summary>
        internal static string HelpRepoDomainArgument
        {
            get { return ResourceManager.GetString("HelpRepoDomainArgument", Culture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The configuration file that holds the credentials (by default the configuration file of this program)..
        /// </summary>
        internal static string HelpRepoFilenameArgument
        {
            get { return ResourceManager.GetString("HelpRepoFilenameArgument", Culture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The password of the repository user..
        /// </summary>
        internal static string HelpRepoPasswordArgument
        {
            get { return ResourceManager.GetString("HelpRepoPasswordArgument", Culture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The user name the repository clients connect with..
        /// </summary>
        internal static string HelpRepoUserArgument
        {
            get { return ResourceManager.GetString("HelpRepoUserArgument", Culture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Removes the stored repository client credentials from a configuration file..
        /// </summary>
        internal static string HelpRepositoryClientRemoveCredentials
        {
            get { return ResourceManager.GetString("HelpRepositoryClientRemoveCredentials", Culture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stores the user name, password and domain that the repository clients connect with, encrypted, in a configuration file..
        /// </summary>
        internal static string HelpRepositoryClientSetCredentials
        {
            get { return ResourceManager.GetString("HelpRepositoryClientSetCredentials", Culture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to InnerException:.
        /// </summary>
        internal static string InnerException
        {
            get { return ResourceManager.GetString("InnerException", Culture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Windows PowerShell is not installed on this machine..
        /// </summary>
        internal static string PowerShellNotInstalled
        {
            get { return ResourceManager.GetString("PowerShellNotInstalled", Culture); }
        }
    }
}
