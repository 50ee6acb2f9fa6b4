/*
 * Administers an SSO tenant by posting hand-built SOAP envelopes over HTTPS. The constructor
 * derives the admin endpoint from the token service's address. Login gets a bearer SAML token from
 * that service for the stored credentials, sends a Login call carrying it, and keeps the token
 * only if that call succeeds. DeleteLocalPrincipal reuses the kept token, so Login must run first.
 * Both calls go through one sender that checks the server certificate with a handler built from
 * the token service endpoint and the trust callback, and throws on a non-OK reply.
 */
namespace EvteTo.Cafe
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Security;
    using System.Text;

    using WellaNor.Common.Tracking;

    /// <summary>
    /// The EvteTo SSO administration client.
    /// </summary>
    public class SSOAdminClient : ISSOAdminClient
    {
        /// <summary>
        /// Category under which every trace line written by this class is logged.
        /// </summary>
        public const string LogCategory = "EvteTo.Cafe";

        /// <summary>
        /// Initializes a new instance of the <see cref="SSOAdminClient" /> class.
        /// </summary>
        /// <param name="ssoAdminUserName">Username for administration service.</param>
        /// <param name="ssoAdminPassword">Password for administration service.</param>
        /// <param name="tenant">The tenant to administer.</param>
        /// <param name="stsClient">The security token service client to be used.</param>
        /// <param name="isTrustedCertificate">Callback to determine if the server's certificate is trusted.</param>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "sts")]
        public SSOAdminClient(string ssoAdminUserName, string ssoAdminPassword, string tenant, ISecurityTokenServiceClient stsClient, TrustedCertificatePredicate isTrustedCertificate)
        {
            // Only the token service client is checked for null, because the admin URL below and
            // every later request depend on it; the user name, password, tenant and trust callback
            // are stored as given.
            if (stsClient == null)
            {
                throw new ArgumentNullException("stsClient");
            }

            this.STSClient = stsClient;
            this.UserName = ssoAdminUserName;
            this.Password = ssoAdminPassword;
            this.Tenant = tenant;

            this.SSOAdminUrl = string.Format(
                CultureInfo.InvariantCulture,
                "{0}/sso-adminserver/sdk/{1}",
                stsClient.Uri.GetLeftPart(UriPartial.Authority),
                tenant);

            this.IsTrustedCertificate = isTrustedCertificate;
        }

        private ISecurityTokenServiceClient STSClient { get; set; }

        private string UserName { get; set; }

        private string Password { get; set; }

        private string Tenant { get; set; }

        private string SSOAdminUrl { get; set; }

        /// <summary>
        /// Stays empty until Login succeeds; DeleteLocalPrincipal refuses to run while it is null
        /// or empty.
        /// </summary>
        private string LoginSAMLToken { get; set; }

        private TrustedCertificatePredicate IsTrustedCertificate { get; set; }

        /// <summary>
        /// Delete a local principal.
        /// </summary>
        /// <param name="principalName"></param>
        public void DeleteLocalPrincipal(string principalName)
        {
            if (string.IsNullOrEmpty(LoginSAMLToken))
            {
                throw new InvalidOperationException("Please call Login() first");
            }

            // Slot {0} takes the WS-Security header and slot {1} the principal name; because the
            // template goes through string.Format, it must not contain any other literal braces.
            var soapCallBlobTemplate =
            @"<?xml version=""1.0"" encoding=""UTF-8""?>
<soapenv:Envelope xmlns:soapenc=""http://schemas.xmlsoap.org/soap/encoding/"" xmlns:soapenv=""http://schemas.xmlsoap.org/soap/envelope/"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"">
{0}
  <soapenv:Body wsu:Id=""body"" xmlns:wsu=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"">
    <DeleteLocalPrincipal xmlns=""urn:sso"">
      <_this type=""SsoAdminPrincipalManagementService"">principalManagementService</_this>
      <principalName type=""string"">{1}</principalName>
    </DeleteLocalPrincipal>
  </soapenv:Body>
</soapenv:Envelope>";

            // The principal name is XML-escaped so characters such as < or & cannot break the
            // envelope, while the token is inserted as-is because it becomes XML content of the
            // Security element.
            string soapCallBlob = string.Format(
                CultureInfo.InvariantCulture,
                soapCallBlobTemplate,
                CreateSecuritySoapHeader(this.LoginSAMLToken),
                SecurityElement.Escape(principalName));

            this.WriteWebRequestAndHandleResponse(soapCallBlob);
        }

        /// <summary>
        /// Log in with this client.
        /// </summary>
        public void Login()
        {
            var soapCallBlobTemplate =
            @"<?xml version=""1.0"" encoding=""UTF-8""?>
<soapenv:Envelope xmlns:soapenc=""http://schemas.xmlsoap.org/soap/encoding/"" xmlns:soapenv=""http://schemas.xmlsoap.org/soap/envelope/"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"">
{0}
<soapenv:Body wsu:Id=""body"" xmlns:wsu=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"">
    <Login xmlns=""urn:sso"">
      <_this type=""SsoSessionManager"">ssoSessionManager</_this>
    </Login>
  </soapenv:Body>
</soapenv:Envelope>";

            // Asks the token service for a bearer token for the tenant with the stored
            // credentials; this runs on every Login call, so calling Login again replaces the kept
            // token with a fresh one.
            var securityContext = STSClient.RequestBearerToken(this.Tenant, this.UserName, this.Password);

            string soapCallBlob = string.Format(CultureInfo.InvariantCulture,
                soapCallBlobTemplate,
                CreateSecuritySoapHeader(securityContext.Token));

            this.WriteWebRequestAndHandleResponse(soapCallBlob);
            // Stored only after the request returns without throwing, so a failed Login leaves any
            // earlier token, or none, in place.
            this.LoginSAMLToken = securityContext.Token;
        }

        /// <summary>
        /// Wraps a SAML token in a WS-Security SOAP header, placing the token string unchanged
        /// inside the Security element.
        /// </summary>
        private static string CreateSecuritySoapHeader(string samlToken)
        {
            var soapHeaderTemplate =
            @"
<soapenv:Header>
    <wsse:Security xmlns:wsse=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd"" xmlns:wsse11=""http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd"" xmlns:wsu=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"">{0}</wsse:Security>
</soapenv:Header>";

            string soapHeader = string.Format(
                CultureInfo.InvariantCulture,
                soapHeaderTemplate,
                samlToken);

            return soapHeader;
        }

        private void WriteWebRequestAndHandleResponse(string soapCallBlob)
        {
            // The handler supplies the certificate check for this one request and is disposed when
            // the request finishes.
            using (var handler = new ServerAuthenticationMessageHandler(this.STSClient.Endpoint, this.IsTrustedCertificate))
            {
                // Each call builds a new request to the admin URL; nothing is pooled or retried
                // here.
                var webRequest = WebRequest.Create(new Uri(this.SSOAdminUrl)) as HttpWebRequest;
                webRequest.ServerCertificateValidationCallback = handler.ServerCertificateValidation;
                webRequest.Method = "POST";
                webRequest.Headers.Add("SOAPAction", "urn:sso/version1");

                Logs.WriteFormatted(System.Diagnostics.TraceEventType.Verbose, LogCategory, "POST {0}", this.SSOAdminUrl);

                // The body is the envelope encoded as UTF-8, matching the encoding declared in its
                // XML prologue.
                using (var requestStream = webRequest.GetRequestStream())
                {
                    var bytesToWrite = Encoding.UTF8.GetBytes(soapCallBlob);
                    requestStream.Write(bytesToWrite, 0, bytesToWrite.Length);
                    requestStream.Flush();
                }

                // GetResponse already throws WebException for error statuses, so the check below
                // covers replies that arrive without an exception but are not 200.
                using (var httpWebResponse = webRequest.GetResponse() as HttpWebResponse)
                {
                    if (httpWebResponse.StatusCode != HttpStatusCode.OK)
                    {
                        Logs.WriteFormatted(System.Diagnostics.TraceEventType.Warning, LogCategory, "Soap response: {0} to POST {1}", httpWebResponse.StatusCode, this.SSOAdminUrl);
                        // The response is attached to the exception so callers can read its status
                        // code.
                        throw new WebException("Bad Status code", null, WebExceptionStatus.UnknownError, httpWebResponse);
                    }
                    else
                    {
                        Logs.WriteFormatted(System.Diagnostics.TraceEventType.Verbose, LogCategory, "Soap response: {0}", httpWebResponse.StatusCode);
                    }
                }
            }
        }
    }
}
