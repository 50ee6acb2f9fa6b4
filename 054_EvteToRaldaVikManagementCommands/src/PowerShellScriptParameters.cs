/*
 * Builds the download settings for a script command from the command parameters and the execution
 * context. The constructor takes the script name, derives the checksum file name from it, and
 * chooses a management endpoint whose connection is verified as trusted. The endpoint's address
 * and thumbprint are then used by PowerShellScriptHelper for downloading and certificate checking.
 */
namespace EvteTo.RaldaVik.Management.Commands.ExecutePowerShellScript.Helper
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using EvteTo.RaldaVik.Installation.Common;
    using EvteTo.RaldaVik.Management.Commands.AddInViews;
    using EvteTo.RaldaVik.Utilities;

    /// <summary>
    /// Represents common parameters for download script
    /// </summary>
    public class PowerShellScriptParameters
    {
        private const string SCRIPTNAME = "ScriptName";

        /// <summary>
        /// Initializes a new instance of the PowerShellScriptParameters class
        /// </summary>
        /// <param name="context">The execution context</param>
        /// <param name="parameters">The command parameters</param>
        public PowerShellScriptParameters(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            var scriptName = parameters.GetValue(SCRIPTNAME);

            // The endpoint is resolved before the script name is checked, so a missing trusted
            // endpoint throws even when no script name was given.
            ManagementEndpoint endpoint = PowerShellScriptParameters.GetFirstAvailableEndpointFromContext(context);
            // Without a ScriptName parameter, ScriptName and ChecksumFileName stay null.
            if (scriptName != null)
            {
                this.ScriptName = scriptName;
                // The checksum file sits beside the script, e.g. "setup.ps1" gives
                // "setup.ps1.md5".
                this.ChecksumFileName = scriptName + ".md5";
            }

            this.VamiAddress = endpoint.Address;
            this.VamiThumbprint = endpoint.Thumbprint;
        }

        /// <summary>
        /// Gets or sets the script name
        /// </summary>
        public string ScriptName { get; set; }

        /// <summary>
        /// Gets or sets the endpoints vami address
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Vami")]
        public string VamiAddress { get; set; }

        /// <summary>
        /// Gets or sets the checksum file name
        /// </summary>
        public string ChecksumFileName { get; set; }

        /// <summary>
        /// Gets or sets the endpoints vami thumbprint
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Vami")]
        public string VamiThumbprint { get; set; }

        /// <summary>
        /// A non-empty alternative endpoint takes precedence. If it is set but not trusted, this
        /// throws at once and the regular endpoint list is never tried.
        /// </summary>
        private static ManagementEndpoint GetFirstAvailableEndpointFromContext(IExecutionContext context)
        {
            ManagementEndpoint managementEndpoint = context.AlternativeEndpoint;
            if (!string.IsNullOrEmpty(managementEndpoint.Address))
            {
                if (ConnectivityValidationHelper.VerifyConnectionIsTrusted(context.AlternativeEndpoint.Address, context.AlternativeEndpoint.Thumbprint).IsSuccessful)
                {
                    return context.AlternativeEndpoint;
                }

                throw new InvalidOperationException(CommonStrings.NoValidEndpointsFoundMessage);
            }

            // Otherwise the first endpoint in list order that passes the trust check is used. An
            // empty list, or a list with no trusted endpoint, ends in the same exception.
            foreach (ManagementEndpoint raldavikManagementEndpoint in context.Endpoints)
            {
                if (ConnectivityValidationHelper.VerifyConnectionIsTrusted(raldavikManagementEndpoint.Address, raldavikManagementEndpoint.Thumbprint).IsSuccessful)
                {
                    return raldavikManagementEndpoint;
                }
            }

            throw new InvalidOperationException(CommonStrings.NoValidEndpointsFoundMessage);
        }
    }
}
