using System;
using System.Globalization;
using System.Linq;
using System.Text;
using WellaNor.Tools.PrereqChecker;
using EvteTo.RaldaVik.Installation.Common;
using EvteTo.RaldaVik.Management.Commands.AddInViews;
using EvteTo.RaldaVik.Utilities;

namespace EvteTo.RaldaVik.Management.Commands.Prerequisites
{
    /// <summary>
    /// Resolves the management endpoint the prerequisite checker connects to, taken from the
    /// command's execution context.
    /// </summary>
    public static class ParameterHelper
    {
        /// <summary>
        /// Sets attributes into the prerequisite parameters based on the values in the input command context
        /// </summary>
        /// <param name="context">Command context containing information from the proxy snapin</param>
        /// <param name="prereqParameters">Prerequisite checker parameters that receive the endpoint values</param>
        public static void SetContextParameters(IExecutionContext context, PrereqCheckerParameters prereqParameters)
        {
            // Throws InvalidOperationException when no trusted endpoint exists, so the parameters
            // below are never half set.
            ManagementEndpoint endpoint = GetFirstAvailableEndpointFromContext(context);

            //// Set the context properties here
            prereqParameters.VirtualApplianceManagementInterfaceHost = endpoint.Address;
            prereqParameters.VirtualApplianceManagementInterfaceThumbprint = endpoint.Thumbprint;
        }

        /// <summary>
        /// Retrieves the first available and trusted endpoint from the context
        /// </summary>
        /// <param name="context">Execution context</param>
        /// <returns>The first available endpoint.</returns>
        private static ManagementEndpoint GetFirstAvailableEndpointFromContext(IExecutionContext context)
        {
            // If the alternate endpoint is set in the context, verify that it is trusted and use it
            if (!string.IsNullOrEmpty(context.AlternativeEndpoint.Address))
            {
                // A set alternative endpoint wins outright: if it fails the trust check, the
                // listed endpoints are never tried.
                var validationResult = ConnectivityValidationHelper.VerifyConnectionIsTrusted(context.AlternativeEndpoint.Address, context.AlternativeEndpoint.Thumbprint);
                if (validationResult.IsSuccessful)
                {
                    return context.AlternativeEndpoint;
                }

                // The alternative endpoint's validation message is passed as the format argument,
                // so the error states why it was rejected.
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, RunPrerequisitesStrings.NoValidEndpointsFoundMessage, validationResult.Message));
            }

            // Collects one line per rejected endpoint so the final error can list every reason,
            // not just the last one.
            StringBuilder errorMessages = new StringBuilder();
            // Otherwise, go over the retrieved endpoints and return the first that is trusted
            foreach (ManagementEndpoint endpoint in context.Endpoints)
            {
                var validationResult = ConnectivityValidationHelper.VerifyConnectionIsTrusted(endpoint.Address, endpoint.Thumbprint);
                if (validationResult.IsSuccessful)
                {
                    return endpoint;
                }

                errorMessages.AppendLine(validationResult.Message);
            }

            // Reached when no endpoint passes, including when the list is empty; the combined
            // message is then blank.
            throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, RunPrerequisitesStrings.NoValidEndpointsFoundMessage, errorMessages.ToString()));
        }
    }
}
