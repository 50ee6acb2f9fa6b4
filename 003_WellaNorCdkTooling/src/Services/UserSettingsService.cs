namespace WellaNor.Cdk.Tooling.Services
{
    using System;
    using System.IO;

    /// <summary>
    /// Provides a service for requesting user application settings information
    /// and an abstraction for saving and retrieving application settings off disk.
    /// </summary>
    public class UserSettingsService : IUserSettingsService
    {
        private readonly String CompanyName = ApplicationResources.Application_CompanyName;
        private readonly String ApplicationName = ApplicationResources.Application_ApplicationName;

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="UserSettingsService"/> class.
        /// </summary>
        public UserSettingsService()
        {
            // retreive the root directory for the application
            this.RootDirectory = new DirectoryInfo(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify),
                this.CompanyName,
                this.ApplicationName));

            // DoNotVerify returns the path even when the folder does not exist yet. Create then
            // makes every missing level, for example the company folder and the application folder
            // under it.
            if (!this.RootDirectory.Exists)
            {
                this.RootDirectory.Create();
            }
        }

        /// <summary>
        /// Gets the name of the root application directory.
        /// </summary>
        public DirectoryInfo RootDirectory { get; private set; }
    }
}
