namespace EvteTo.RaldaVik.Installation.Common
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Net;
    using System.Net.Http;
    using System.Net.Security;
    using System.Net.Sockets;
    using System.Security.Cryptography.X509Certificates;
    using EvteTo.RaldaVik.Utilities;

    /// <summary>
    /// Validation helper for connecting to a https or a tcp address.
    /// </summary>
    public static class ConnectivityValidationHelper
    {
        /// <summary>
        /// Verifies the host name can be resolved.
        /// </summary>
        /// <param name="hostName">Hostname to be resolved.</param>
        public static ValidationResult VerifyHostNameCanBeResolved(string hostName)
        {
            return VerifyHostNameCanBeResolved(hostName, null);
        }

        /// <summary>
        /// Verifies the host name can be resolved.
        /// </summary>
        /// <param name="hostName">Hostname to be resolved.</param>
        /// <param name="hostDetails">Details about the host for error message.</param>
        public static ValidationResult VerifyHostNameCanBeResolved(string hostName, string hostDetails)
        {
            // The prefix is empty when no host details are given, so the messages below start
            // directly with the host-specific text.
            var errorAddress = string.IsNullOrEmpty(hostDetails) ?
                string.Empty :
                CommonStrings.FailedToValidateHostMessage.FormatString(hostDetails);

            // Null or empty names are rejected before any DNS call, so the ArgumentException
            // branch below is not reached for an empty string from this path.
            if (!string.IsNullOrEmpty(hostName))
            {
                try
                {
                    // attempt to resolve
                    Dns.GetHostEntry(hostName);
                    return ValidationResult.Success;
                }
                catch (SocketException ex)
                {
                    // could not resolve host name
                    return new ValidationResult(
                        ValidationStatusCode.HostNotFound,
                        errorAddress + CommonStrings.HostNotFoundMessage.FormatString(hostName),
                        ex.ToString());
                }
                catch (ArgumentOutOfRangeException ex)
                {
                    // ArgumentOutOfRange on Dns.GetHostEntry is thrown only if the hostname length is larger than 255 characters
                    return new ValidationResult(
                        ValidationStatusCode.InvalidHostName,
                        errorAddress + CommonStrings.InvalidHostNameTooLongMessage.FormatString(hostName),
                        ex.ToString());
                }
                catch (ArgumentException ex)
                {
                    // ArgumentException on Dns.GetHostEntry is thrown when hostname is empty string
                    return new ValidationResult(
                        ValidationStatusCode.InvalidHostName,
                        errorAddress + CommonStrings.InvalidHostNameMessage.FormatString(hostName),
                        ex.ToString());
                }
            }
            else
            {
                return new ValidationResult(
                    ValidationStatusCode.InvalidHostName,
                    errorAddress + CommonStrings.InvalidHostNameMessage.FormatString(hostName));
            }
        }

        /// <summary>
        /// Verifies the connection is trusted.
        /// </summary>
        /// <param name="address">The address to be checked for connection.</param>
        public static ValidationResult VerifyConnectionIsTrusted(string address)
        {
            return VerifyConnectionIsTrusted(address, null, null);
        }

        /// <summary>
        /// Verifies the connection is trusted using thumbprint to validate the certificate if thumbprint is provided.
        /// </summary>
        /// <param name="address">The address to be checked for connection.</param>
        /// <param name="thumbprint">The thumbprint of the certificate for the remote server.</param>
        [SuppressMessage("Microsoft.Design", "CA1057:StringUriOverloadsCallSystemUriOverloads")]
        public static ValidationResult VerifyConnectionIsTrusted(string address, string thumbprint)
        {
            return VerifyConnectionIsTrusted(address, thumbprint, null);
        }

        /// <summary>
        /// Verifies the connection is trusted using thumbprint to validate the certificate if thumbprint is provided.
        /// </summary>
        /// <param name="address">The address to be checked for connection.</param>
        /// <param name="thumbprint">The thumbprint of the certificate for the remote server.</param>
        public static ValidationResult VerifyConnectionIsTrusted(Uri address, string thumbprint)
        {
            return VerifyConnectionIsTrusted(address, thumbprint, null);
        }

        /// <summary>
        /// Verifies the connection is trusted using thumbprint to validate the certificate if thumbprint is provided
        /// and using the credentials to authenticate in case such are provided.
        /// </summary>
        /// <param name="address">The address to be checked for connection.</param>
        /// <param name="thumbprint">The thumbprint of the certificate for the remote server.</param>
        /// <param name="credentials">The credentials to check for in case authentication is needed.</param>
        public static ValidationResult VerifyConnectionIsTrusted(string address, string thumbprint, ICredentials credentials)
        {
            try
            {
                // UriFormatException and ArgumentNullException thrown while building the Uri are
                // turned into results; exceptions from the Uri overload called next are not caught
                // here.
                var addressUri = SyntaxHelper.GetValidUri(address);
                return VerifyConnectionIsTrusted(addressUri, thumbprint, credentials);
            }
            catch (UriFormatException ex)
            {
                var errorMessage = CommonStrings.TrustVerificationFailedWithReasonMessage.FormatString(address, ex.Message);
                return new ValidationResult(
                    ValidationStatusCode.TrustVerificationFailed,
                    errorMessage,
                    ex.ToString());
            }
            catch (ArgumentNullException ex)
            {
                return new ValidationResult(
                    ValidationStatusCode.TrustVerificationFailed,
                    ex.Message,
                    ex.ToString());
            }
        }

        /// <summary>
        /// Verifies the connection is trusted using thumbprint to validate the certificate if thumbprint is provided
        /// and using the credentials to authenticate in case such are provided.
        /// </summary>
        /// <param name="address">The address to be checked for connection.</param>
        /// <param name="thumbprint">The thumbprint of the certificate for the remote server.</param>
        /// <param name="credentials">The credentials to check for in case authentication is needed.</param>
        public static ValidationResult VerifyConnectionIsTrusted(Uri address, string thumbprint, ICredentials credentials)
        {
            return VerifyConnectionIsTrusted(address, thumbprint, credentials, false);
        }

        /// <summary>
        /// Verifies the connection is trusted using thumbprint to validate the certificate if thumbprint is provided
        /// and using the credentials to authenticate in case such are provided.
        /// </summary>
        /// <param name="address">The address to be checked for connection.</param>
        /// <param name="thumbprint">The thumbprint of the certificate for the remote server.</param>
        /// <param name="credentials">The credentials to check for in case authentication is needed.</param>
        /// <param name="getSslErrors">Flag which controls whether the native SSL validation callback will be executed to return the errors</param>
        private static ValidationResult VerifyConnectionIsTrusted(Uri address, string thumbprint, ICredentials credentials, bool getSslErrors)
        {
            ValidationResult sslValidation = null;
            var validationMessage = string.Empty;
            try
            {
                // The handler is disposed after the call; GetResultFromCall also disposes it
                // through the HttpClient, so the handler is not reused.
                using (var handler = new WebRequestHandler())
                {
                    // Without explicit credentials the current process identity is sent, so
                    // endpoints using Windows authentication can still answer.
                    handler.Credentials = credentials != null ? credentials : CredentialCache.DefaultCredentials;
                    if (!string.IsNullOrEmpty(thumbprint))
                    {
                        // Thumbprint is available and this will be used for trust verification
                        handler.ServerCertificateValidationCallback = delegate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
                        {
                            if (!certificate.GetCertHashString().Equals(thumbprint.RemoveSubstrings(":"), StringComparison.OrdinalIgnoreCase))
                            {
                                validationMessage = CommonStrings.TrustVerificationFailedWithReasonMessage.FormatString(
                                    address,
                                    CommonStrings.CertificateThumbprintMismatchMessage.FormatString(address, thumbprint));
                                // The callback records the reason in a captured local because
                                // returning false only makes the request fail; the catch block
                                // below reads it.
                                sslValidation = new ValidationResult(
                                    ValidationStatusCode.TrustVerificationFailed,
                                    validationMessage);
                                return false;
                            }

                            return true;
                        };
                    }
                    else if (getSslErrors)
                    {
                        // Trust is built using SSL validation which will allow fetching the sslPolicyErrors
                        // This flag is internal and only will be triggered from second iteration when such error is found
                        handler.ServerCertificateValidationCallback = delegate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
                        {
                            validationMessage = ConstructSslValidationMessage(address, chain, sslPolicyErrors);
                            if (!string.IsNullOrEmpty(validationMessage))
                            {
                                // Each error line ends with a newline; trimming removes the
                                // trailing one before the text is embedded in the outer message.
                                validationMessage = validationMessage.TrimEnd(Environment.NewLine.ToCharArray());
                                sslValidation = new ValidationResult(
                                    ValidationStatusCode.TrustVerificationFailed,
                                    CommonStrings.TrustVerificationFailedWithReasonMessage.FormatString(address, validationMessage));
                                return false;
                            }
                            else
                            {
                                // In this case, the problem is already described below by HttpRequestException
                                return true;
                            }
                        };
                    }
                    
                    // GetResultFromCall blocks on .Result, so connection and TLS failures arrive
                    // as AggregateException.
                    return GetResultFromCall(address, handler);
                }
            }
            catch (AggregateException ex)
            {
                // A reason captured by a callback takes priority over the generic innermost
                // exception message.
                if (sslValidation != null)
                {
                    // The error is described from the SSL validation which is more granular
                    return sslValidation;
                }

                // The retry happens only on the first, unpinned pass; with a thumbprint, or
                // already on the retry, there is no recursion, so the depth is at most two.
                if (!getSslErrors && string.IsNullOrEmpty(thumbprint))
                {
                    //If there are no Ssl errors, the call will failed with HttpRequestException possibly due 
                    //to misconfigured http client and/or missing thumbprint. It is not easy to get the cause
                    //without additional steps, hence call the verification once more. Second time SSL validation 
                    //will be the source of the failure
                    var retryVerification = VerifyConnectionIsTrusted(address, thumbprint, credentials, true);
                    // If the retry succeeds, the original failure is still reported below from its
                    // innermost exception.
                    if (!retryVerification.IsSuccessful)
                    {
                        return retryVerification;
                    }
                }

                // Innermost exception text is used because the AggregateException and
                // HttpRequestException wrappers give little detail.
                var innerMostException = SyntaxHelper.GetInnermostException(ex);
                validationMessage = CommonStrings.TrustVerificationFailedWithReasonMessage.FormatString(address, innerMostException.Message);
                return new ValidationResult(
                    ValidationStatusCode.TrustVerificationFailed,
                    validationMessage,
                    ex.ToString());
            }
        }

        /// <summary>
        /// Returns a messages with all errors from the SSL validation policies
        /// </summary>
        /// <param name="address">The address of the remote server.</param>
        /// <param name="chain">The chain returned from the failed SSL validation.</param>
        /// <param name="sslPolicyErrors">The errors from the SSL validation.</param>
        private static string ConstructSslValidationMessage(Uri address, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            var message = string.Empty;
            // Iterating all enum values includes None; None is 0, so (x & None) == None always
            // holds, but the switch has no case for it and adds nothing.
            Array values = Enum.GetValues(typeof(SslPolicyErrors));
            foreach (SslPolicyErrors error in values)
            {
                // Flags are tested one by one because several can be set together, for example
                // name mismatch and chain errors, giving one line each.
                if ((sslPolicyErrors & error) == error)
                {
                    switch (error)
                    {
                        case SslPolicyErrors.RemoteCertificateNameMismatch:
                            message += CommonStrings.CertificateNameMismatchMessage + Environment.NewLine;
                            break;
                        case SslPolicyErrors.RemoteCertificateNotAvailable:
                            message += CommonStrings.CertificateNotAvailableMessage + Environment.NewLine;
                            break;
                        case SslPolicyErrors.RemoteCertificateChainErrors:
                            var certMessage = CommonStrings.RemoteCertificateChainErrorsMessage.FormatString(address, CertificatesHelper.BuildChainErrorsMessage(chain));
                            message += certMessage + Environment.NewLine;
                            break;
                    }
                }
            }

            return message;
        }

        /// <summary>
        /// Tries to check if the given call is accessible using the provided web request handler.
        /// </summary>
        /// <param name="address">The address of the remote server.</param>
        /// <param name="handler">The handler to be used for the call.</param>
        private static ValidationResult GetResultFromCall(Uri address, WebRequestHandler handler)
        {
            try
            {
                // Disposing the HttpClient also disposes the handler passed in.
                using (var httpClient = new HttpClient(handler))
                {
                    var status = default(HttpStatusCode);
                    var statusCode = ValidationStatusCode.TrustVerificationFailed;
                    var message = string.Empty;
                    HttpResponseMessage response;
                    // Without this timeout an unreachable host would block installation for
                    // HttpClient's default timeout; a timeout surfaces as an AggregateException to
                    // the caller.
                    httpClient.Timeout = CommandConstants.TrustVerificationTimeout;
                    using (var request = new HttpRequestMessage(HttpMethod.Get, address))
                    {
                        // The response is read after the request is disposed; only its status and
                        // ToString are used.
                        response = httpClient.SendAsync(request).Result;
                        status = response.StatusCode;
                    }
                    
                    // Every 2xx code listed counts as reachable and trusted; redirects and other
                    // statuses fall to default.
                    switch (status)
                    {
                        case HttpStatusCode.OK:
                        case HttpStatusCode.Created:
                        case HttpStatusCode.Accepted:
                        case HttpStatusCode.NonAuthoritativeInformation:
                        case HttpStatusCode.NoContent:
                        case HttpStatusCode.ResetContent:
                        case HttpStatusCode.PartialContent:
                            {
                                return ValidationResult.Success;
                            }
                        case HttpStatusCode.Unauthorized:
                            {
                                // A 401 still means TLS succeeded, so the result reports bad
                                // credentials instead of a trust problem.
                                statusCode = ValidationStatusCode.TrustVerificationFailedUnauthorized;
                                message = CommonStrings.TrustVerificationFailedWithReasonMessage.FormatString(
                                    address, 
                                    CommonStrings.InvalidCredentialsMessage);
                                break;
                            }
                        case HttpStatusCode.NotFound:
                            {
                                statusCode = ValidationStatusCode.TrustVerificationFailedNotFound;
                                message = CommonStrings.TrustVerificationFailedWithReasonMessage.FormatString(
                                    address, 
                                    CommonStrings.CallFailedWithStatusCodeMessage.FormatString(
                                        address, 
                                        status, 
                                        (int)status));
                                break;
                            }
                        // Other statuses keep the default TrustVerificationFailed status
                        // code and only change the message.
                        default:
                            {
                                message = CommonStrings.TrustVerificationFailedWithReasonMessage.FormatString(
                                    address, 
                                    CommonStrings.CallFailedWithStatusCodeMessage.FormatString(
                                        address, 
                                        status, 
                                        (int)status));
                                break;
                            }
                    }

                    return new ValidationResult(
                        statusCode,
                        message,
                        response.ToString());
                }
            }
            catch (InvalidOperationException ex)
            {
                // HttpClient throws InvalidOperationException for cases such as a relative request
                // URI; it is reported with its own message.
                return new ValidationResult(
                    ValidationStatusCode.TrustVerificationFailed,
                    ex.Message,
                    ex.ToString());
            }
        }
    }
}
