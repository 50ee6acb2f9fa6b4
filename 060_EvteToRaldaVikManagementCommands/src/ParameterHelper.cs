namespace EvteTo.RaldaVik.Management.Commands.Upgrade
{
    using System;
    using System.Globalization;
    using System.Text;
    using EvteTo.RaldaVik.Installation.Common;
    using EvteTo.RaldaVik.Management.Commands.AddInViews;
    using EvteTo.RaldaVik.Upgrade.Common;
    using EvteTo.RaldaVik.Utilities;

    /// <summary>
    /// Class contains helper methods that are shared among the commands UpgradeAgent and UpgradeServer.
    /// </summary>
    public static class ParameterHelper
    {
        /// <summary>
        /// Sets the context parameters for the upgrade.
        /// </summary>
        /// <param name="context">Type: IExecutionContext - the current context of execution.</param>
        /// <param name="installParameters">The install parameters including the console node.</param>
        public static void SetContextParameters(IExecutionContext context, InstallParameters installParameters)
        {
            // The endpoint is picked and its trust checked here, so an unreachable or untrusted
            // appliance stops the command with an exception before any upgrade step runs.
            var endpoint = GetFirstAvailableEndpointFromContext(context);

            installParameters.VirtualApplianceManagementInterfaceHost = endpoint.Address;
            installParameters.VirtualApplianceManagementInterfaceThumbprint = endpoint.Thumbprint;
        }

        /// <summary>
        /// Gets the first available endpoint from the given execution context.
        /// The first one is the alternative endpoint from the command context.
        /// The second endpoint(s), if found, are the endpoints from the context credential.
        /// </summary>
        /// <param name="context">Type: IExecutionContext.</param>
        /// <returns>The current active endpoint.</returns>
        private static ManagementEndpoint GetFirstAvailableEndpointFromContext(IExecutionContext context)
        {
            var alternativeEndpoint = context.AlternativeEndpoint;

            // A non-empty alternative address takes precedence and is the only endpoint tried; the
            // credential endpoints are never consulted as a fallback, even if it fails.
            if (!string.IsNullOrEmpty(alternativeEndpoint.Address))
            {
                ValidationResult validationResult = ConnectivityValidationHelper.VerifyConnectionIsTrusted(context.AlternativeEndpoint.Address, context.AlternativeEndpoint.Thumbprint);

                if (validationResult.IsSuccessful)
                {
                    return context.AlternativeEndpoint;
                }
                else
                {
                    // The validation message is passed as a format argument, so it only shows if
                    // the resource string carries a {0} placeholder.
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, CommonStrings.NoValidEndpointsFoundMessage, validationResult.Message));
                }
            }
            else
            {
                StringBuilder endpointErrorMessages = new StringBuilder();

                // Endpoints are tried in order and the first trusted one wins; an empty list falls
                // straight through to the exception with no messages collected.
                foreach (var endpoint in context.Endpoints)
                {
                    ValidationResult validationResult = ConnectivityValidationHelper.VerifyConnectionIsTrusted(endpoint.Address, endpoint.Thumbprint);

                    if (validationResult.IsSuccessful)
                    {
                        return endpoint;
                    }
                    else
                    {
                        // Each failure adds one line, so the final exception lists every
                        // endpoint's reason in the order tried.
                        endpointErrorMessages.AppendLine(validationResult.Message);
                    }
                }

                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, CommonStrings.NoValidEndpointsFoundMessage, endpointErrorMessages.ToString()));
            }
        }
    }
}
