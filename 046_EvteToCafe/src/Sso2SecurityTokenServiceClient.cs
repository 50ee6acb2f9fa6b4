using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using WellaNor.Common.Client;
namespace EvteTo.Cafe
{
    /// <summary>
    /// A client used to connect to a SAML token service.
    /// </summary>
    public class SSO2SecurityTokenServiceClient : ISecurityTokenServiceClient
    {
        /// <summary>
        /// Initializes a new instance of the SecurityTokenServiceClient class.
        /// </summary>
        /// <param name="stsEndpoint">URI of the SAML token service.</param>
        /// <param name="isTrustedCertificate">Used to determine if the STS's certificate is trusted or not.</param>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId="sts")]
        public SSO2SecurityTokenServiceClient(
                ComponentRegistryTypes.Endpoint stsEndpoint,
                TrustedCertificatePredicate isTrustedCertificate)
        {
            if (stsEndpoint.Uri == null)
            {
                throw new InvalidOperationException("Uri not defined");
            }

            // Ensure that only URIs ending in "/" are passed (required for URI-combine operations to work)
            if (!stsEndpoint.Uri.PathAndQuery.EndsWith("/", StringComparison.OrdinalIgnoreCase))
            {
                // The URI is rebuilt from OriginalString, so any query string ends up before the
                // appended slash. This also mutates the caller's endpoint object, because the same
                // instance is kept in Endpoint.
                stsEndpoint.Uri = new Uri(stsEndpoint.Uri.OriginalString + "/");
            }

            this.Endpoint = stsEndpoint;
            this.IsTrustedCertificate = isTrustedCertificate;
        }

        /// <summary>
        /// Gets or sets the Endpoint used to communicate with the STS.
        /// </summary>
        public ComponentRegistryTypes.Endpoint Endpoint { get; set; }

        /// <summary>
        /// Gets the URI of the SAML token service we are communicating with.
        /// </summary>
        public Uri Uri
        {
            get { return this.Endpoint.Uri; }
        }

        /// <summary>
        /// Gets or sets a function which determines if this client trusts a server certificate.
        /// </summary>
        private TrustedCertificatePredicate IsTrustedCertificate { get; set; }

        /// <summary>
        /// Creates a SOAP request to obtain a bearer token given credentials.
        /// </summary>
        /// <param name="userName">User name.</param>
        /// <param name="password">Password.</param>
        /// <returns>
        /// Returns the byte array representing a SOAP request messsage containing the ws-security headers and user credentials.
        /// </returns>
        public static byte[] CreateBearerTokenRequest(string userName, string password)
        {
            const string SamlTokenRequestTemplate =
@"<S11:Envelope xmlns:S11=""http://schemas.xmlsoap.org/soap/envelope/"" xmlns:wsu=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"">
	<S11:Header>
		<wsse:Security S11:mustUnderstand=""1"" xmlns:wsse=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd"">
			<wsu:Timestamp wsu:Id=""_0"">
				<wsu:Created>{0}</wsu:Created>
				<wsu:Expires>{1}</wsu:Expires>
			</wsu:Timestamp>
			<wsse:UsernameToken>
				<wsse:Username>{2}</wsse:Username>
				<wsse:Password>{3}</wsse:Password>
			</wsse:UsernameToken>
		</wsse:Security>
	</S11:Header>
	<S11:Body>
		<RequestSecurityToken xmlns=""http://docs.oasis-open.org/ws-sx/ws-trust/200512"">
			<TokenType>urn:oasis:names:tc:SAML:2.0:assertion</TokenType>
			<RequestType>http://docs.oasis-open.org/ws-sx/ws-trust/200512/Issue</RequestType>
			<KeyType>http://docs.oasis-open.org/ws-sx/ws-trust/200512/Bearer</KeyType>
		</RequestSecurityToken>
	</S11:Body>
</S11:Envelope>";

            var requestCreationTimestr = GetRequestCreationTimeString();
            var requestExpirationTimestr = GetRequestExpirationTimeString();

            // User name and password are XML-escaped so that characters such as "<" or "&" cannot
            // break out of the element. Passing null to SecurityElement.Escape returns null, which
            // formats as an empty element.
            var tokenRequest = string.Format(CultureInfo.InvariantCulture, SamlTokenRequestTemplate, requestCreationTimestr, requestExpirationTimestr, SecurityElement.Escape(userName), SecurityElement.Escape(password));

            return Encoding.UTF8.GetBytes(tokenRequest);
        }

        /// <summary>
        /// Creates a SOAP request to obtain a saml bearer token given a user's certificate.
        /// </summary>
        /// <param name="key">The user's key and public certificate.</param>
        /// <returns>
        /// Returns the byte array representing a SOAP request messsage containing the ws-security headers and user certificate in the base 64 payload.
        /// </returns>
        public static byte[] CreateHolderOfKeyTokenRequest(X509Certificate2 key)
        {
            const string SamlTokenRequestTemplate =
@"<S11:Envelope
		xmlns:S11=""http://schemas.xmlsoap.org/soap/envelope/""
		xmlns:wsu=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"">
	<S11:Header>
		<wsse:Security S11:mustUnderstand=""1"" xmlns:wsse=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd"">
			<wsu:Timestamp wsu:Id=""Timestamp"">
				<wsu:Created>{0}</wsu:Created>
				<wsu:Expires>{1}</wsu:Expires>
			</wsu:Timestamp>
			<wsse:BinarySecurityToken wsu:Id=""x509cert00""
				EncodingType=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary""
				ValueType=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3"">
			{2}
			</wsse:BinarySecurityToken>
		</wsse:Security>
	</S11:Header>
	<S11:Body wsu:Id=""MsgBody"">
		<RequestSecurityToken xmlns=""http://docs.oasis-open.org/ws-sx/ws-trust/200512"">
			<TokenType>urn:oasis:names:tc:SAML:2.0:assertion</TokenType>
			<RequestType>http://docs.oasis-open.org/ws-sx/ws-trust/200512/Issue</RequestType>
			<Renewing Allow=""true"" OK=""false""/>
			<Delegatable>true</Delegatable>
			<KeyType>http://docs.oasis-open.org/ws-sx/ws-trust/200512/PublicKey</KeyType>
		</RequestSecurityToken>
	</S11:Body>
</S11:Envelope>";

            var requestCreationTimestr = GetRequestCreationTimeString();
            var requestExpirationTimestr = GetRequestExpirationTimeString();

            var encodedCertificate = Convert.ToBase64String(key.GetRawCertData());
            var messageBody = string.Format(CultureInfo.InvariantCulture, SamlTokenRequestTemplate, requestCreationTimestr, requestExpirationTimestr, encodedCertificate);

            var tokenRequest = new XmlDocument();
            tokenRequest.LoadXml(messageBody);

            return SignXmlRequest(tokenRequest, key);
        }

        /// <summary>
        /// Creates a SOAP request to obtain a saml bearer token given a user's credentials and certificate.
        /// </summary>
        /// <param name="userName">User name.</param>
        /// <param name="password">Password.</param>
        /// <param name="key">The user's key and public certificate.</param>
        /// <returns>
        /// Returns the byte array representing a SOAP request messsage containing the ws-security headers and user certificate in the base 64 payload.
        /// </returns>
        public static byte[] CreateHolderOfKeyTokenFromCredentialsRequest(string userName, string password, X509Certificate2 key)
        {
            const string SamlTokenRequestTemplate =
@"<S11:Envelope xmlns:S11=""http://schemas.xmlsoap.org/soap/envelope/""
			xmlns=""http://docs.oasis-open.org/ws-sx/ws-trust/200512""
			xmlns:wsu=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd""
			xmlns:wsse=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd"">
	<S11:Header>
		<wsse:Security >
			<wsu:Timestamp wsu:Id=""Timestamp"">
				<wsu:Created>{0}</wsu:Created>
				<wsu:Expires>{1}</wsu:Expires>
			</wsu:Timestamp>
			<wsse:UsernameToken>
				<wsse:Username>{2}</wsse:Username>
				<wsse:Password>{3}</wsse:Password>
			</wsse:UsernameToken>
			<wsse:BinarySecurityToken
				EncodingType=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary""
				ValueType=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3""
				wsu:Id=""x509cert00"">{4}</wsse:BinarySecurityToken>
		</wsse:Security>
	</S11:Header>
	<S11:Body wsu:Id=""MsgBody"">
		<RequestSecurityToken>
			<TokenType>urn:oasis:names:tc:SAML:2.0:assertion</TokenType>
			<RequestType>http://docs.oasis-open.org/ws-sx/ws-trust/200512/Issue</RequestType>
			<Lifetime>
				<wsu:Created>{0}</wsu:Created>
				<wsu:Expires>{5}</wsu:Expires>
			</Lifetime>
			<Renewing Allow=""true"" OK=""false""/>
			<Delegatable>true</Delegatable>
			<KeyType>http://docs.oasis-open.org/ws-sx/ws-trust/200512/PublicKey</KeyType>
		</RequestSecurityToken>
	</S11:Body>
</S11:Envelope>";

            var requestCreationTimestr = GetRequestCreationTimeString();
            var requestExpirationTimestr = GetRequestExpirationTimeString();

            var encodedCertificate = Convert.ToBase64String(key.GetRawCertData());
            // The expiration string fills both the header Timestamp Expires and the requested
            // token Lifetime Expires. Created {0} is reused in Lifetime, so both windows run from
            // the same instant.
            var messageBody = string.Format(CultureInfo.InvariantCulture, SamlTokenRequestTemplate, requestCreationTimestr, requestExpirationTimestr, SecurityElement.Escape(userName), SecurityElement.Escape(password), encodedCertificate, requestExpirationTimestr);

            var tokenRequest = new XmlDocument();
            tokenRequest.LoadXml(messageBody);

            return SignXmlRequest(tokenRequest, key);
        }

        /// <summary>
        /// Downloads Public Certificates from STS server.
        /// </summary>
        /// <returns>STS public cert.</returns>
        public X509Certificate2Collection DownloadPublicCertificates()
        {
            return DownloadPublicCertificates(string.Empty);
        }

        /// <summary>
        /// Downloads Public Certificates from STS server.
        /// </summary>
        /// <param name="tenantId">The tenant id to download the cert from.</param>
        /// <returns>STS public cert.</returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public X509Certificate2Collection DownloadPublicCertificates(string tenantId)
        {
            X509Certificate2Collection returnedCollection = new X509Certificate2Collection();
            // The path starts with "/", so it is resolved against the host root and ignores the
            // path of the endpoint URI. An empty tenant id requests "/websso/SAML2/Metadata/".
            var relativeUri = new Uri("/websso/SAML2/Metadata/" + tenantId, UriKind.Relative);
            Uri metadataUri = new Uri(this.Uri, relativeUri);

            ServerAuthenticationMessageHandler messageHandler = new ServerAuthenticationMessageHandler(this.Endpoint, this.IsTrustedCertificate);
            using(var httpClient = new HttpClient(messageHandler))
            {
                // Blocks on the task result, so failures surface as AggregateException. The status
                // code is not checked, so an error page reaches LoadXml and fails there.
                HttpResponseMessage responseMessage = httpClient.GetAsync(metadataUri).Result;
                string responseStr = responseMessage.Content.ReadAsStringAsync().Result;

                XmlDocument responseXml = new XmlDocument();
                responseXml.LoadXml(responseStr);

                /* retrieve public cert from metadata */
                var nsmgr = new XmlNamespaceManager(responseXml.NameTable);
                nsmgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
                nsmgr.AddNamespace("d", "urn:oasis:names:tc:SAML:2.0:metadata");
                // Collects every X509Certificate element exactly three levels below an
                // IDPSSODescriptor; a document with none yields an empty collection rather than an
                // error.
                XmlNodeList certNodes = responseXml.SelectNodes("//d:IDPSSODescriptor/*/*/*/ds:X509Certificate", nsmgr);

                foreach (XmlNode certNode in certNodes)
                {
                    // Each certificate node must contain only base64 text. Whitespace tolerated by
                    // Convert.FromBase64String is accepted, and any other content throws
                    // FormatException.
                    X509Certificate2 publicCertificate = new X509Certificate2(Convert.FromBase64String(certNode.InnerText));
                    returnedCollection.Add(publicCertificate);
                }
            }
            return returnedCollection;
        }

        /// <summary>
        /// Sends a request for a bearer token to the client's SAML token service.
        /// </summary>
        /// <param name="tenant">The tenant.</param>
        /// <param name="userName">User name.</param>
        /// <param name="password">Password.</param>
        /// <returns>Returns security context information on success.</returns>
        public SecurityContext RequestBearerToken(string tenant, string userName, string password)
        {
            var messageBody = CreateBearerTokenRequest(userName, password);

            var stsRequest = CreateIssueRequest(this.Uri, tenant, messageBody);

            using (ServerAuthenticationMessageHandler messageHandler = new ServerAuthenticationMessageHandler(this.Endpoint, this.IsTrustedCertificate))
            {
                // Keep-alive is turned off so the connection is not pooled and reused under a
                // different certificate validation callback.
                stsRequest.KeepAlive = false;
                // The callback is assigned before the request stream is opened, so validation
                // applies to the TLS handshake.
                stsRequest.ServerCertificateValidationCallback =
                    new RemoteCertificateValidationCallback(messageHandler.ServerCertificateValidation);

                using (Stream webStream = stsRequest.GetRequestStream())
                {
                    webStream.Write(messageBody, 0, messageBody.Length);
                }

                HttpWebResponse stsResponse;
                try
                {
                    stsResponse = (HttpWebResponse)stsRequest.GetResponse();
                }
                catch (WebException webException)
                {
                    // Only SOAP faults returned as text/xml are translated; any other failure is
                    // rethrown unchanged further down.
                    if (webException.Response != null &&
                        webException.Response.ContentType.Contains("text/xml"))
                    {
                        using (var stream = webException.Response.GetResponseStream())
                        using (var streamReader = new StreamReader(stream, Encoding.UTF8))
                        {
                            var responseXml = new XmlDocument();
                            responseXml.Load(streamReader);

                            var nsmgr = new XmlNamespaceManager(responseXml.NameTable);
                            nsmgr.AddNamespace("S", "http://schemas.xmlsoap.org/soap/envelope/");

                            var faultCode = responseXml.DocumentElement.SelectSingleNode("//S:Fault/faultcode", nsmgr);
                            var faultString = responseXml.DocumentElement.SelectSingleNode("//S:Fault/faultstring", nsmgr);

                            // An authentication fault becomes InvalidCredentialException carrying
                            // the tenant and user name, but never the password, in Data so callers
                            // can tell bad credentials apart from other faults.
                            if (faultCode.InnerText == "ns0:FailedAuthentication")
                            {
                                var ex = new InvalidCredentialException(faultString.InnerText, webException);
                                ex.Data["tenant"] = tenant;
                                ex.Data["username"] = userName;
                                throw ex;
                            }
                            throw new WebException(faultString.InnerText, webException);
                        }
                    }

                    throw;
                }

                if (stsResponse.StatusCode == HttpStatusCode.OK)
                {
                    var encoding = Encoding.UTF8;
                    using (var reader = new StreamReader(stsResponse.GetResponseStream(), encoding))
                    {
                        var responseXml = new XmlDocument();
                        responseXml.Load(reader);

                        var nsmgr = new XmlNamespaceManager(responseXml.NameTable);
                        nsmgr.AddNamespace("saml2", "urn:oasis:names:tc:SAML:2.0:assertion");
                        nsmgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");

                        var assertionNode = responseXml.DocumentElement.SelectSingleNode("//saml2:Assertion", nsmgr);

                        return new SecurityContext(tenant, assertionNode.OuterXml);
                    }
                }

                throw new WebException("Bad Status code");
            }
        }

        /// <summary>
        /// Sends a request for a holder-of-key token to the client's SAML token service.
        /// </summary>
        /// <param name="tenant">The tenant.</param>
        /// <param name="certificate">A certificate which uniquely identifies the requester.</param>
        /// <returns>Returns security context information on success.</returns>
        public async Task<SecurityContext> RequestHolderOfKeyTokenAsync(string tenant, X509Certificate2 certificate)
        {
            if (certificate == null)
            {
                throw new InvalidOperationException("Certificate not defined");
            }

            using (var messageHandler = new ServerAuthenticationMessageHandler(this.Endpoint, this.IsTrustedCertificate))
            using (var httpClient = new HttpClient(messageHandler))
            {
                var messageBody = CreateHolderOfKeyTokenRequest(certificate);

                var requestContent = new ByteArrayContent(messageBody);
                requestContent.Headers.Add("SOAPAction", "\"http://docs.oasis-open.org/ws-sx/ws-trust/200512/RST/Issue\"");

                // The handler validates the server certificate through IsTrustedCertificate; it is
                // disposed together with the client when the using block ends.
                var responseMessage = await httpClient.PostAsync(GetTenantUri(this.Uri, tenant), requestContent);
                if (responseMessage.StatusCode == HttpStatusCode.OK)
                {
                    var encoding = Encoding.UTF8;
                    using (var stream = await responseMessage.Content.ReadAsStreamAsync())
                    using (var reader = new StreamReader(stream, encoding))
                    {
                        var responseXml = new XmlDocument();
                        responseXml.Load(reader);

                        var nsmgr = new XmlNamespaceManager(responseXml.NameTable);
                        nsmgr.AddNamespace("saml2", "urn:oasis:names:tc:SAML:2.0:assertion");
                        nsmgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");

                        // The first saml2:Assertion anywhere in the response is taken. If none is
                        // present the node is null and the following OuterXml throws
                        // NullReferenceException.
                        var assertionNode = responseXml.DocumentElement.SelectSingleNode("//saml2:Assertion", nsmgr);

                        var isDelegatable = IsDelegatable(responseXml);
                        var expiration = GetExpiration(responseXml);

                        return new SecurityContext(tenant, assertionNode.OuterXml, certificate, delegable: isDelegatable, renewable: false, expiration: expiration);
                    }
                }

                // Any status other than OK is reported with the whole response message attached,
                // so callers can inspect the body.
                throw new HtmlResponseException(responseMessage);
            }
        }

        /// <summary>
        /// Sends a request for a holder-of-key token to the client's SAML token service.
        /// </summary>
        /// <param name="tenant">The tenant.</param>
        /// <param name="certificate">A certificate which uniquely identifies the requester.</param>
        /// <returns>Returns security context information on success.</returns>
        public SecurityContext RequestHolderOfKeyToken(string tenant, X509Certificate2 certificate)
        {
            if (certificate == null)
            {
                throw new InvalidOperationException("Certificate not defined");
            }

            var messageBody = CreateHolderOfKeyTokenRequest(certificate);

            var stsRequest = CreateIssueRequest(this.Uri, tenant, messageBody);

            using(ServerAuthenticationMessageHandler messageHandler = new ServerAuthenticationMessageHandler(this.Endpoint, this.IsTrustedCertificate))
            {
                stsRequest.ServerCertificateValidationCallback =
                    new RemoteCertificateValidationCallback(messageHandler.ServerCertificateValidation);

                using (Stream webStream = stsRequest.GetRequestStream())
                {
                    webStream.Write(messageBody, 0, messageBody.Length);
                }

                var stsResponse = (HttpWebResponse)stsRequest.GetResponse();

                if (stsResponse.StatusCode == HttpStatusCode.OK)
                {
                    var encoding = Encoding.UTF8;
                    using (var reader = new StreamReader(stsResponse.GetResponseStream(), encoding))
                    {
                        var responseXml = new XmlDocument();
                        responseXml.Load(reader);

                        var nsmgr = new XmlNamespaceManager(responseXml.NameTable);
                        nsmgr.AddNamespace("saml2", "urn:oasis:names:tc:SAML:2.0:assertion");
                        nsmgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");

                        var assertionNode = responseXml.DocumentElement.SelectSingleNode("//saml2:Assertion", nsmgr);

                        var isDelegatable = IsDelegatable(responseXml);
                        var expiration = GetExpiration(responseXml);

                        return new SecurityContext(tenant, assertionNode.OuterXml, certificate, delegable: isDelegatable, renewable: false, expiration: expiration);
                    }
                }

                throw new WebException("Bad Status code");
            }
        }

       /// <summary>
        /// Sends a request for a holder-of-key token to the client's SAML token service.
        /// </summary>
        /// <param name="tenant">The tenant.</param>
        /// <param name="userName">User name.</param>
        /// <param name="password">Password.</param>
        /// <param name="certificate">A certificate which uniquely identifies the requester.</param>
        /// <returns>Returns security context information on success.</returns>
        public async Task<SecurityContext> RequestHolderOfKeyTokenFromCredentialsAsync(string tenant, string userName, string password, X509Certificate2 certificate)
        {
            if (certificate == null)
            {
                throw new InvalidOperationException("Certificate not defined");
            }

            using (var messageHandler = new ServerAuthenticationMessageHandler(this.Endpoint, this.IsTrustedCertificate))
            using (var httpClient = new HttpClient(messageHandler))
            {
                var messageBody = CreateHolderOfKeyTokenFromCredentialsRequest(userName, password, certificate);

                var requestContent = new ByteArrayContent(messageBody);
                requestContent.Headers.Add("SOAPAction", "\"http://docs.oasis-open.org/ws-sx/ws-trust/200512/RST/Issue\"");

                var responseMessage = await httpClient.PostAsync(GetTenantUri(this.Uri, tenant), requestContent);
                if (responseMessage.StatusCode == HttpStatusCode.OK)
                {
                    var encoding = Encoding.UTF8;
                    using (var stream = await responseMessage.Content.ReadAsStreamAsync())
                    using (var reader = new StreamReader(stream, encoding))
                    {
                        var responseXml = new XmlDocument();
                        responseXml.Load(reader);

                        var nsmgr = new XmlNamespaceManager(responseXml.NameTable);
                        nsmgr.AddNamespace("saml2", "urn:oasis:names:tc:SAML:2.0:assertion");
                        nsmgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");

                        var assertionNode = responseXml.DocumentElement.SelectSingleNode("//saml2:Assertion", nsmgr);

                        var isDelegatable = IsDelegatable(responseXml);
                        var expiration = GetExpiration(responseXml);

                        return new SecurityContext(tenant, assertionNode.OuterXml, certificate, delegable: isDelegatable, renewable: false, expiration: expiration);
                    }
                }

                throw new HtmlResponseException(responseMessage);
            }
        }

        /// <summary>
        /// Generates an IssueRequest.
        /// </summary>
        /// <param name="requestUri">The URI of the service to which security context is being requested from.</param>
        /// <param name="tenant">The tenant for do the authentication.</param>
        /// <param name="bodyData">data contained within the body.</param>
        /// <returns>The request.</returns>
        private static HttpWebRequest CreateIssueRequest(Uri requestUri, string tenant, byte[] bodyData)
        {
            HttpWebRequest stsRequest = (HttpWebRequest)WebRequest.Create(GetTenantUri(requestUri, tenant));
            stsRequest.Method = "POST";
            // The SOAPAction value here is unquoted, while the HttpClient paths send it wrapped in
            // double quotes.
            stsRequest.Headers.Add("SOAPAction", "http://docs.oasis-open.org/ws-sx/ws-trust/200512/RST/Issue");

            // The body is written by the caller after it has attached its certificate
            // validation callback.
            return stsRequest;
        }

        /// <summary>
        /// Gets the request endpoint.
        /// </summary>
        /// <param name="baseUri">The base uri.</param>
        /// <param name="tenant">The tenant.</param>
        /// <returns>the request endpoint</returns>
        private static Uri GetTenantUri(Uri baseUri, string tenant)
        {
            var tenantUri = new Uri(tenant, UriKind.Relative);
            return new Uri(baseUri, tenantUri);
        }

        /// <summary>
        /// Signs the key information in the request xml with their security certificate.
        /// </summary>
        /// <param name="requestXml">The request xml.</param>
        /// <param name="key">The key.</param>
        /// <returns>The array of data to which the request was signed against.</returns>
        private static byte[] SignXmlRequest(XmlDocument requestXml, X509Certificate2 key)
        {
            const string SecurityTokenReference = @"<ds:KeyInfo xmlns:ds=""http://www.w3.org/2000/09/xmldsig#"">
	<wsse:SecurityTokenReference xmlns:wsse=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd"">
		<wsse:Reference URI=""#x509cert00""
			ValueType=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3"" />
	</wsse:SecurityTokenReference>
</ds:KeyInfo>";

            SignedXml signedXml = new SignedXmlWithId(requestXml);
            // Needs a certificate that carries an accessible private key; with only a public
            // certificate, PrivateKey is null and ComputeSignature throws.
            signedXml.SigningKey = key.PrivateKey;

            /* sets the canonicalization method for SignedInfo */
            signedXml.SignedInfo.CanonicalizationMethod = "http://www.w3.org/2001/10/xml-exc-c14n#";

            // Reference: Timestamp
            Reference timestampRef = new Reference();
            // Must match the wsu:Id "Timestamp" in the holder-of-key templates. The bearer
            // template uses "_0" and is never signed, so the two may differ only while it stays
            // unsigned.
            timestampRef.Uri = "#Timestamp";
            // Exclusive canonicalization with the wsu and S11 prefixes listed as inclusive
            // namespaces, so the digest keeps those prefix declarations even though they are
            // declared on the Envelope, outside the referenced element.
            XmlDsigExcC14NTransform tsTransform = new XmlDsigExcC14NTransform("wsu S11");
            timestampRef.AddTransform(tsTransform);
            signedXml.AddReference(timestampRef);

            // Reference: MsgBody
            Reference msgBodyRef = new Reference();
            // Must match the wsu:Id "MsgBody" on the S11:Body element in both holder-of-key
            // templates.
            msgBodyRef.Uri = "#MsgBody";
            XmlDsigExcC14NTransform msgBodyTransform = new XmlDsigExcC14NTransform("wsu S11");
            msgBodyRef.AddTransform(msgBodyTransform);
            signedXml.AddReference(msgBodyRef);

            /* add the key info (a reference to the security token) */
            signedXml.ComputeSignature();
            XmlElement xmlDigitalSignature = signedXml.GetXml();
            XmlDocumentFragment xmlDocFragment = requestXml.CreateDocumentFragment();
            xmlDocFragment.InnerXml = SecurityTokenReference;
            xmlDigitalSignature.AppendChild(xmlDocFragment);

            var nsmgr = new XmlNamespaceManager(requestXml.NameTable);
            nsmgr.AddNamespace("wsse", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");
            nsmgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");

            var securityNode = requestXml.DocumentElement.SelectSingleNode("//wsse:Security", nsmgr);
            // The signature is placed inside wsse:Security after it has been computed. Neither
            // signed reference contains the Security header itself, so appending here does not
            // invalidate either digest.
            securityNode.AppendChild(xmlDigitalSignature);

            using (var signedDataStream = new MemoryStream())
            {
                using(var xmlStreamWriter = new XmlTextWriter(signedDataStream, new UTF8Encoding()))
                {
                    // The document is serialized only once, after signing. Any reformatting or
                    // edit after ComputeSignature would change the canonical form of Timestamp or
                    // MsgBody and break the digests.
                    requestXml.Save(xmlStreamWriter);  // Generates final byte stream used to send request
                    return signedDataStream.ToArray();
                }
            }
        }

        /// <summary>
        /// Determines if the token returned for most recent request is delegatable.
        /// </summary>
        /// <param name="responseXml">The xml document containing the response.</param>
        /// <returns>True if the SAML bearer token can be used with a different
        /// security token or passed to another security token service, false otherwise.</returns>
        private static bool IsDelegatable(XmlDocument responseXml)
        {
            var nsmgr = new XmlNamespaceManager(responseXml.NameTable);
            nsmgr.AddNamespace("wst", "http://docs.oasis-open.org/ws-sx/ws-trust/200512");

            var delegatableNode = responseXml.DocumentElement.SelectSingleNode("//wst:RequestSecurityTokenResponse/wst:Delegatable", nsmgr);

            if (delegatableNode == null)
            {
                // A missing Delegatable element in the response means the token is not
                // delegatable.
                return false;	/* Spec: If the element is not present, a value of "false" MUST be assumed. */
            }

            // tolerate both "true|false" and "True|False"
            return delegatableNode.InnerText.StartsWith("t", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Gets the expiration date of the token.
        /// </summary>
        /// <param name="responseXml">The xml document containing the response.</param>
        /// <returns>The expiration date of the token.</returns>
        private static DateTime GetExpiration(XmlDocument responseXml)
        {
            var nsmgr = new XmlNamespaceManager(responseXml.NameTable);
            nsmgr.AddNamespace("saml2", "urn:oasis:names:tc:SAML:2.0:assertion");

            var notOnOrAfterAttribute = responseXml.DocumentElement.SelectSingleNode("//saml2:Conditions/@NotOnOrAfter", nsmgr);

            DateTime expiryTime;
            // DateTime.TryParse converts a trailing "Z" to local time, and ToUniversalTime then
            // brings it back to UTC.
            if (notOnOrAfterAttribute != null && DateTime.TryParse(notOnOrAfterAttribute.InnerText, out expiryTime))
            {
                return expiryTime.ToUniversalTime();
            }

            // When the attribute is missing or cannot be parsed, the token is treated as already
            // expiring now.
            return DateTime.UtcNow;
        }

        /// <summary>
        /// Gets the time as a string at which a request was created.
        /// </summary>
        /// <returns>The time as a string at which a request was created.</returns>
        private static string GetRequestCreationTimeString()
        {
            // The "s" format has no zone, so "Z" is appended. This is correct only because UtcNow
            // is used, and it gives values such as 2000-01-01T10:00:00Z.
            return DateTime.UtcNow.ToString("s", CultureInfo.InvariantCulture) + "Z";
        }

        /// <summary>
        /// Gets the time as a string at which a request will expire.
        /// </summary>
        /// <returns>The time as a string at which a request will expire.</returns>
        private static string GetRequestExpirationTimeString()
        {
            // The request is valid for five minutes. For example, if it is created at 10:00:00Z it
            // expires at 10:05:00Z. Creation and expiry each read the clock separately, so the two
            // can differ by slightly more than five minutes.
            return (DateTime.UtcNow + TimeSpan.FromMinutes(5)).ToString("s", CultureInfo.InvariantCulture) + "Z";
        }

        /// <summary>
        /// Since we generate a pseudo-strongly typed signature we want the ID field to point
        /// to our generated type information. This class provides that mechanism.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
        public class SignedXmlWithId : SignedXml
        {
            /// <summary>
            /// Initializes a new instance of the SignedXmlWithId class.
            /// </summary>
            /// <param name="xml">The xml document to which the signature links.</param>
            [SuppressMessage("Microsoft.Design", "CA1059:MembersShouldNotExposeCertainConcreteTypes", MessageId = "System.Xml.XmlNode")]
            public SignedXmlWithId(XmlDocument xml)
                : base(xml)
            {
            }

            /// <summary>
            /// Initializes a new instance of the SignedXmlWithId class.
            /// </summary>
            /// <param name="xmlElement">The xml element to which the signature links.</param>
            [SuppressMessage("Microsoft.Design", "CA1059:MembersShouldNotExposeCertainConcreteTypes", MessageId = "System.Xml.XmlNode")]
            public SignedXmlWithId(XmlElement xmlElement)
                : base(xmlElement)
            {
            }

            /// <summary>
            /// Retrieve the XmlElement that corresponds to the specified ID.
            /// </summary>
            /// <param name="document">The document to look into.</param>
            /// <param name="id">The ID to search for.</param>
            /// <returns>An XmlElement that has the specified ID.</returns>
            [SuppressMessage("Microsoft.Naming", "CA1725:ParameterNamesShouldMatchBaseDeclaration", MessageId="1#")]
            public override XmlElement GetIdElement(XmlDocument document, string id)
            {
                var ret = base.GetIdElement(document, id);
                // The base lookup only matches plain "Id"-style attributes, so elements marked
                // with wsu:Id such as Timestamp and MsgBody are found here instead. The id is
                // spliced into an XPath string literal, so an id containing a double quote is
                // skipped rather than allowed to break the expression.
                if (ret == null && id != null && id.IndexOf('"') < 0)
                {
                    var nsmgr = new XmlNamespaceManager(document.NameTable);
                    nsmgr.AddNamespace("wsu", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd");

                    // Returns the first element anywhere in the document whose wsu:Id matches; if
                    // nothing matches, or the node is not an element, the result stays null and
                    // signing fails to resolve that reference.
                    ret = document.SelectSingleNode("//*[@wsu:Id=\"" + id + "\"]", nsmgr) as XmlElement;
                }

                return ret;
            }
        }
    }
}
