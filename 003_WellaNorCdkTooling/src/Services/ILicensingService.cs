using System.Collections.ObjectModel;
using WellaNor.Common.Parsing;
using WellaNor.ManagementModel;

namespace WellaNor.Cdk.Tooling.Services {
    /// <summary>
    /// Provides licensing information
    /// </summary>
    public interface ILicensingService {
        /// <summary>
        /// Level of CloudUtil functionality permitted by the license file.
        /// </summary>
        LicensingLevel LicensingLevel { get; }

        /// <summary>
        /// Gets the license key.
        /// </summary>
        /// <value>The license key.</value>
        WellaNor.ManagementModel.LicenseKey LicenseKey { get; }

        /// <summary>
        /// Gets the license message.
        /// </summary>
        /// <value>The license message.</value>
        string LicenseMessage { get; }

        /// <summary>
        /// Gets the available commands.
        /// </summary>
        /// <value>The available commands.</value>
        ReadOnlyCollection<CommandLineSubCommand> AvailableCommands { get; }

        /// <summary>
        /// Determines whether [is action permitted] [the specified action].
        /// </summary>
        /// <param name="action">The action.</param>
        /// <returns>
        ///   <c>true</c> if [is action permitted] [the specified action]; otherwise, <c>false</c>.
        /// </returns>
        bool IsActionPermitted(string action);
    }

    /// <summary>
    /// Levels of functionality based on license file contents.
    /// </summary>
    public enum LicensingLevel {
        /// <summary>
        /// The license has not been initialized yet
        /// </summary>
        Uninitialized = 0,

        /// <summary>
        /// Unlicensed mode - only basic functions permitted
        /// </summary>
        Unlicensed = 1,

        /// <summary>
        /// Licensed mode - all functionality permitted
        /// </summary>
        Licensed = 2,

        /// <summary>
        /// The license file has become corrupted or does not pass integrity validation
        /// </summary>
        LicensedInvalid = 3,
    }
}
