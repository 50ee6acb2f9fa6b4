using System.IO;

namespace WellaNor.Cdk.Tooling.Services {
    /// <summary>
    /// Provides information about user-specific configuration settings
    /// </summary>
    public interface IUserSettingsService {
        /// <summary>
        /// Root directory of user-specific configuration settings, a subdirectory of the user's application data folder
        /// </summary>
        DirectoryInfo RootDirectory { get; }
    }
}
