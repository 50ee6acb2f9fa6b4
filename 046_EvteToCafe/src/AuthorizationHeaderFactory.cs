namespace EvteTo.Cafe
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.IO.Compression;
    using System.Net.Http.Headers;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using Org.BouncyCastle.Crypto;
    using Org.BouncyCastle.Security;
    using Org.BouncyCastle.X509;

    /// <summary>
    /// Authorization header factory.
    /// </summary>
    public static class AuthorizationHeaderFactory
    {
        /// <summary>
        /// Name of the http authorization header
        /// </summary>
        public const string AuthorizationHeaderName = "Authorization";

        /// <summary>
        /// Prefix for http authorization header for SAML token
        /// </summary>
        public const string AuthorizationSamlSpecification = "SIGN ";

        /// <summary>
        /// Prefix for http authorization header for OAUth2 token
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Auth", Justification = "OAuth is an industry standard with fixed spelling")]
        public const string AuthorizationOAuthSpecification = "Bearer ";

        /// <summary>
        /// Name of the signature algorithm as defined by EvteTo Software Group.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "SHA", Justification = "This SHA can't be changed as it is an agreed upon naming convention with the SSO server used by the vRealize Suite")]
        public const string EvteToSignatureAlgorithmSHA256 = "RSA-SHA256";

        /// <summary>
        /// Name of the signature algorithm as defined by the BouncyCastle developers.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "SHA", Justification = "This name can not be changed as it is defined by the BouncyCastle library")]
        public const string BouncyCastleSignatureAlgorithmSHA256 = "SHA256withRSA";

        /// <summary>
        /// Name of the signature algorithm as defined by EvteTo Software Group.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "SHA", Justification = "This SHA can't be changed as it is an agreed upon naming convention with the SSO server used by the vRealize Suite")]
        public const string EvteToSignatureAlgorithmSHA384 = "RSA-SHA384";

        /// <summary>
        /// Name of the signature algorithm as defined by the BouncyCastle developers.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "SHA", Justification = "This name can not be changed as it is defined by the BouncyCastle library")]
        public const string BouncyCastleSignatureAlgorithmSHA384 = "SHA384withRSA";

        /// <summary>
        /// Name of the signature algorithm as defined by the BouncyCastle developers.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "SHA", Justification = "This name can not be changed as it is defined by the BouncyCastle library")]
        public const string BouncyCastleSignatureAlgorithmSHA512 = "SHA512withRSA";

        /// <summary>
        /// Checks the existence and type of the authorization header.
        /// </summary>
        /// <param name="authorizationHeader">The authorization header.</param>
        /// <returns>
        /// true if the authorization header is supported; otherwise false
        /// </returns>
        public static bool IsSupportedAuthorizationHeaderPresent(string authorizationHeader)
        {
            // The prefix test is ordinal and case-sensitive and includes the trailing space. For
            // example, "sign x" or "Bearer" with no space returns false.
            return !string.IsNullOrEmpty(authorizationHeader)
                   && (authorizationHeader.StartsWith(
                           AuthorizationSamlSpecification, StringComparison.Ordinal)
                       || authorizationHeader.StartsWith(
                           AuthorizationOAuthSpecification, StringComparison.Ordinal));
        }

        /// <summary>
        /// Builds the authorization header for a specified request.
        /// </summary>
        /// <param name="method">The HTTP verb to be used.</param>
        /// <param name="requestUri">The URI to send the request to.</param>
        /// <param name="rawUrl">The URL to which rest client should send request, as specified un provider configuration.</param>
        /// <param name="bodyData">The body data.</param>
        /// <param name="token">The token to be used to aquire this header.</param>
        /// <returns>
        /// Authorization header.
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1054:UriParametersShouldNotBeStrings", MessageId = "2#", Justification = "We'll leave this as a plain URI to match the signature of the HttpRequestMessage constructor")]
        public static AuthenticationHeaderValue BuildAuthorizationHeader(string method, Uri requestUri, string rawUrl, byte[] bodyData, SecurityContext token)
        {
            AuthenticationHeaderValue authHeader = null;
            // Any authorization type other than OAuth2 takes the SAML path, and that path throws
            // unless the type is SAML.
            if (token.AuthorizationType == AuthorizationType.OAuth2)
            {
                authHeader = BuildOAuth2AuthorizationHeader(token);
            }
            else
            {
                authHeader = BuildSamlAuthorizationHeader(method, requestUri, rawUrl, bodyData, token);
            }

            return authHeader;
        }

        /// <summary>
        /// Generates the bodyhash field for the authorization header as defined by EvteTo Software Group specification.
        /// </summary>
        /// <param name="bodyData">The body contents.</param>
        /// <returns>Bytes that represent the bodyhash.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Bodyhash", Justification = "Name is part of SAML spec")]
        public static byte[] GenerateAuthorizationHeaderBodyhashValue(byte[] bodyData)
        {
            // A null body is hashed as an empty array, so a SHA-512 digest of 64 bytes is produced
            // for any body.
            if (bodyData == null)
            {
                bodyData = new byte[0];
            }

            byte[] signature = null;
            if (bodyData != null)
            {
                using (var sha512 = new SHA512Managed())
                {
                    signature = sha512.ComputeHash(bodyData);
                }
            }

            return signature;
        }

        /// <summary>
        /// Extracts the information from an authentication header.
        /// </summary>
        /// <param name="authHeader">The authentication header.</param>
        /// <returns>Returns a containing all important items of a EvteTo SAML Authorization header.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "auth", Justification = "Following authorization header format as specified")]
        public static AuthorizationHeaderParameters ExtractHeaderParameters(string authHeader)
        {
            // remove the "SIGN" header
            authHeader = authHeader.Remove(0, AuthorizationSamlSpecification.Length);

            // split into it's parts
            string[] parts = authHeader.Split(new[] { ',' });

            // add them to the dictionary
            Dictionary<string, string> entries = new Dictionary<string, string>();
            // Parts are split on commas. A quoted value that itself contains a comma is therefore
            // cut into separate parts.
            foreach (var entry in parts)
            {
                // Only the first '=' splits key from value, so Base64 padding such as "abc=="
                // stays in the value.
                string[] keyValue = entry.Split(new[] { '=' }, 2);
                if (keyValue.Length < 2)
                {
                    // One part without '=' makes the whole header unparseable, and the method
                    // returns null instead of partial parameters.
                    return null;
                }

                // The key is trimmed of spaces, because parts after the first begin with ", ". The
                // value is trimmed only of double quotes.
                string key = keyValue[0].Trim();
                string value = keyValue[1].Trim(new char[] { '"' });
                if (entries.ContainsKey(key))
                {
                    // A repeated key appends its value to the earlier one. For example,
                    // token="ab", token="cd" gives "abcd".
                    entries[key] += value;
                }
                else
                {
                    entries[key] = value;
                }
            }

            // A field absent from the header becomes null in the returned parameters.
            var token = entries.ContainsKey("token") ? entries["token"] : null;
            var nonce = entries.ContainsKey("nonce") ? entries["nonce"] : null;
            var bodyHash = entries.ContainsKey("bodyhash") ? entries["bodyhash"] : null;
            var signatureAlg = entries.ContainsKey("signature_alg") ? entries["signature_alg"] : null;
            var signature = entries.ContainsKey("signature") ? entries["signature"] : null;

            return new AuthorizationHeaderParameters(token, nonce, bodyHash, signatureAlg, signature);
        }

        /// <summary>
        /// Reads the token.
        /// </summary>
        /// <param name="headerParameters">The header parameters.</param>
        /// <returns>Plain text of saml token.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Auth", Justification = "Following authorization header format as specified")]
        public static string ReadSamlTokenFromAuthHeader(AuthorizationHeaderParameters headerParameters)
        {
            if (headerParameters == null)
            {
                return null;
            }

            var encodedToken = headerParameters.Token;
            // The token is read back in the form BuildSamlAuthorizationHeader writes it: Base64 of
            // the gzipped UTF-8 text. A null token makes FromBase64String throw.
            var compressedToken = Convert.FromBase64String(encodedToken);
            using (var memStream = new MemoryStream(compressedToken))
            {
                var unzipper = new GZipStream(memStream, CompressionMode.Decompress);
                using (var unzippedTokenStream = new MemoryStream())
                {
                    unzipper.CopyTo(unzippedTokenStream);

                    var tokenReader = new StreamReader(unzippedTokenStream);

                    // CopyTo leaves the position at the end, so the stream must be rewound before
                    // reading. The reader only reads at ReadToEnd, after the rewind.
                    unzippedTokenStream.Seek(0, SeekOrigin.Begin);
                    return tokenReader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Reads the OAuth token from a possibly correct auth header.
        /// </summary>
        /// <param name="authHeader">The authentication header.</param>
        /// <returns>Bearer token if existed, otherwise empty string.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Auth", Justification = "Following authorization header format as specified")]
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "auth", Justification = "OAuth is an industry standard with fixed spelling")]
        public static string ReadOAuthTokenFromAuthHeader(string authHeader)
        {
            // Null or empty input gives an empty string, not null.
            if (string.IsNullOrEmpty(authHeader))
            {
                return string.Empty;
            }

            // remove the "Bearer" header
            authHeader = authHeader.Remove(0, AuthorizationOAuthSpecification.Length);
            // The first seven characters, the length of "Bearer ", are dropped without checking
            // that they are that prefix. The caller must pass a header that starts with it.
            return authHeader;
        }

        /// <summary>
        /// Generates the message signature.
        /// </summary>
        /// <param name="certificate">The certificate.</param>
        /// <param name="signatureAlgorithm">The signature algorithm.</param>
        /// <param name="nonce">The nonce.</param>
        /// <param name="method">The method.</param>
        /// <param name="requestUri">The normalized request URI.</param>
        /// <param name="rawUrl">The Raw URL, as specified in rest provider options.</param>
        /// <param name="bodyHashValue">The body hash value.</param>
        /// <returns>
        /// Generated signature.
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1054:UriParametersShouldNotBeStrings", MessageId = "5#", Justification = "We'll leave this as a plain URI to match the signature of the HttpRequestMessage constructor")]
        public static string GenerateMessageSignature(X509Certificate2 certificate, string signatureAlgorithm, string nonce, string method, Uri requestUri, string rawUrl, byte[] bodyHashValue)
        {
            var signer = GetSigner(signatureAlgorithm);
            // The certificate must carry a private key that DotNetUtilities can convert into a
            // BouncyCastle key pair.
            var keyPair = DotNetUtilities.GetKeyPair(certificate.PrivateKey);
            signer.Init(true, keyPair.Private);

            // The signature covers the normalized request bytes. A verifier must rebuild the same
            // bytes from the same nonce, method, URI, raw URL and body hash.
            var normalizedRequest = GenerateNormalizedRequest(nonce, method, requestUri, rawUrl, bodyHashValue);
            signer.BlockUpdate(normalizedRequest, 0, normalizedRequest.Length);

            var signature = signer.GenerateSignature();
            return Convert.ToBase64String(signature);
        }

        /// <summary>
        /// Verifies the message signature.
        /// </summary>
        /// <param name="certificate">The certificate.</param>
        /// <param name="signatureAlgorithm">The signature algorithm.</param>
        /// <param name="signatureValue">The signature value.</param>
        /// <param name="requestHashValue">The request hash value.</param>
        /// <returns>
        /// true if signature verifies; otherwise false
        /// </returns>
        public static bool VerifyMessageSignature(X509Certificate2 certificate, string signatureAlgorithm, byte[] signatureValue, byte[] requestHashValue)
        {
            // An unknown algorithm name falls back to SHA-512, the same mapping
            // GenerateMessageSignature uses, so both sides agree on the algorithm.
            var signer = GetSigner(signatureAlgorithm);
            var certificateParser = new X509CertificateParser();
            var bcCertificate = certificateParser.ReadCertificate(certificate.RawData);
            signer.Init(false, bcCertificate.GetPublicKey());

            // requestHashValue is fed to the signer as the message itself, so it must be the
            // output of GenerateNormalizedRequest.
            signer.BlockUpdate(requestHashValue, 0, requestHashValue.Length);
            return signer.VerifySignature(signatureValue);
        }

        /// <summary>
        /// Generates the normalized request.
        /// </summary>
        /// <param name="nonce">The nonce.</param>
        /// <param name="method">The method.</param>
        /// <param name="requestUri">The request URI.</param>
        /// <param name="rawUrl">The raw URL.</param>
        /// <param name="bodyHashValue">The body hash value.</param>
        /// <returns>
        /// Message to sign or verify.
        /// </returns>
        [SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase", Justification = "Follow the prescribed encoding and case specifications")]
        [SuppressMessage("Microsoft.Design", "CA1054:UriParametersShouldNotBeStrings", MessageId = "3#", Justification = "We'll leave this as a plain URI to match the signature of the HttpRequestMessage constructor")]
        public static byte[] GenerateNormalizedRequest(string nonce, string method, Uri requestUri, string rawUrl, byte[] bodyHashValue)
        {
            byte[] normalizedRequest;
            MemoryStream stream = null;
            try
            {
                stream = new MemoryStream();
                var inputStream = stream;
                // The writer owns the stream from here on. Setting stream to null keeps the
                // finally block from disposing it a second time.
                using (var writer = new BinaryWriter(inputStream))
                {
                    stream = null;
                    // BinaryWriter.Write of a byte array writes the raw bytes with no length
                    // prefix. The fields are separated only by the 0x0a bytes.
                    writer.Write(Encoding.UTF8.GetBytes(nonce));
                    writer.Write((byte)0x0a);
                    // The method is upper-cased, and the scheme and host are lower-cased below, so
                    // case differences in the input give the same signature.
                    writer.Write(Encoding.UTF8.GetBytes(method.ToUpperInvariant()));
                    writer.Write((byte)0x0a);
                    var sb = new StringBuilder();
                    sb.Append(requestUri.Scheme.ToLowerInvariant());
                    sb.Append("://");
                    sb.Append(requestUri.Host.ToLowerInvariant());
                    sb.Append(":");
                    sb.Append(requestUri.Port.ToString(CultureInfo.InvariantCulture));
                    sb.Append(rawUrl);
                    writer.Write(Encoding.UTF8.GetBytes(sb.ToString()));
                    writer.Write((byte)0x0a);
                    writer.Write(Encoding.UTF8.GetBytes(requestUri.Host.ToLowerInvariant()));
                    writer.Write((byte)0x0a);
                    writer.Write(Encoding.UTF8.GetBytes(requestUri.Port.ToString(CultureInfo.InvariantCulture)));
                    writer.Write((byte)0x0a);
                    // A null hash is left out, but the newline after it is still written, so the
                    // line count stays fixed.
                    if (bodyHashValue != null)
                    {
                        writer.Write(bodyHashValue);
                    }

                    writer.Write((byte)0x0a);

                    //// end normalized request construction
                }

                // MemoryStream.ToArray still works after the writer has closed the stream.
                normalizedRequest = inputStream.ToArray();
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                }
            }

            return normalizedRequest;
        }

        /// <summary>
        /// Builds the OAuth2 authorization header.
        /// </summary>
        /// <param name="token">The OAuth2 token to be used to aquire this header.</param>
        /// <returns>
        /// Authorization header.
        /// </returns>
        private static AuthenticationHeaderValue BuildOAuth2AuthorizationHeader(SecurityContext token)
        {
            // This check only guards a direct call with a mismatched token;
            // BuildAuthorizationHeader already routes by type.
            if (token.AuthorizationType != AuthorizationType.OAuth2)
            {
                throw new InvalidOperationException("Token type not valid for current SSO provider");
            }

            return new AuthenticationHeaderValue("Bearer", token.Token);
        }

        /// <summary>
        /// Builds the SAML authorization header.
        /// </summary>
        /// <param name="method">The HTTP method.</param>
        /// <param name="requestUri">The normalized request URI.</param>
        /// <param name="rawUrl">The Raw URL, as specified in rest provider options.</param>
        /// <param name="bodyData">The body data.</param>
        /// <param name="samlToken">The SAML token.</param>
        /// <returns>
        /// Authorization header.
        /// </returns>
        [SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase", Justification = "Follow the prescribed encoding and case specifications")]
        [SuppressMessage("Microsoft.Design", "CA1054:UriParametersShouldNotBeStrings", MessageId = "2#", Justification = "We'll leave this as a plain URI to match the signature of the HttpRequestMessage constructor")]
        private static AuthenticationHeaderValue BuildSamlAuthorizationHeader(string method, Uri requestUri, string rawUrl, byte[] bodyData, SecurityContext samlToken)
        {
            // Types other than SAML and OAuth2 reach this point and are rejected here.
            if (samlToken.AuthorizationType != AuthorizationType.SAML)
            {
                throw new InvalidOperationException("Token type not valid for current SSO provider");
            }

            string compressedToken;

            // use a statement block to clean up easily
            {
                // make sure the token is gzipped.
                // also ensures that the token is single line which is required for the authorization header
                MemoryStream zippedTokenStream = null;
                try
                {
                    zippedTokenStream = new MemoryStream();
                    var inOutStream = zippedTokenStream;
                    // leaveOpen is true so that the memory stream can still be read after the gzip
                    // stream is disposed. Disposing the gzip stream first writes its trailing
                    // bytes, which is why ToArray is called after the using block.
                    using (var zipper = new GZipStream(zippedTokenStream, CompressionMode.Compress, true))
                    {
                        // The gzip stream now holds the memory stream. Clearing the local keeps
                        // the finally block from disposing it once more on success.
                        zippedTokenStream = null;
                        var utf8Token = Encoding.UTF8.GetBytes(samlToken.Token);
                        zipper.Write(utf8Token, 0, utf8Token.Length);
                    }

                    compressedToken = Convert.ToBase64String(inOutStream.ToArray());
                }
                finally
                {
                    if (zippedTokenStream != null)
                    {
                        zippedTokenStream.Dispose();
                    }
                }
            }

            // compute the time since unix time epoch (in milliseconds)
            var diff = DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
            // The nonce has the form "<milliseconds since the Unix epoch>:<new GUID>", for example
            // "1234:" followed by a GUID. The GUID keeps two requests in the same millisecond
            // distinct.
            var nonce = Convert.ToInt64(diff.TotalMilliseconds).ToString(CultureInfo.InvariantCulture) + ":" + Guid.NewGuid().ToString();

            // calculate sha512 sum on body for signing
            var bodyHashValue = GenerateAuthorizationHeaderBodyhashValue(bodyData);

            // For SAML Authorization headers we will only support the RSA-SHA512 signature.
            var sigAlgorithm = "RSA-SHA512";

            // get the signature from the certificate
            var signatureValue = "BearerToken"; // placeholder used when no certificate is available; the field must not be missing from the header.
            // Without a certificate, signature_alg still says RSA-SHA512 while the signature field
            // carries the fixed placeholder text.
            if (samlToken.Certificate != null)
            {
                signatureValue = GenerateMessageSignature(samlToken.Certificate, sigAlgorithm, nonce, method, requestUri, rawUrl, bodyHashValue);
            }

            // SIGN token="<compressed_token>", nonce="<nonce>", bodyhash="<body_hash>", signature_alg="<algorithm>", signature="<signature>"
            var builder = new StringBuilder();
            builder.AppendFormat("token=\"{0}\"", compressedToken);
            builder.AppendFormat(", nonce=\"{0}\"", nonce);
            if (bodyHashValue != null)
            {
                builder.AppendFormat(", bodyhash=\"{0}\"", Convert.ToBase64String(bodyHashValue));
            }

            builder.AppendFormat(", signature_alg=\"{0}\"", sigAlgorithm);
            builder.AppendFormat(", signature=\"{0}\"", signatureValue);
            // The "SIGN" scheme renders as "SIGN token=...", which matches the "SIGN " prefix that
            // IsSupportedAuthorizationHeaderPresent and ExtractHeaderParameters expect.
            return new AuthenticationHeaderValue("SIGN", builder.ToString());
        }

        /// <summary>
        /// Gets a signer for a given signature algorithm.
        /// </summary>
        /// <param name="signatureAlgorithm">The signature algorithm.</param>
        /// <returns>Returns a signer capable of generating or verifying a signature for a certain algorithm.</returns>
        private static ISigner GetSigner(string signatureAlgorithm)
        {
            // Names are compared without regard to case. Any other name, including null and
            // "RSA-SHA512", maps to SHA512withRSA.
            if (string.Equals(signatureAlgorithm, EvteToSignatureAlgorithmSHA256, StringComparison.OrdinalIgnoreCase))
            {
                return SignerUtilities.GetSigner(BouncyCastleSignatureAlgorithmSHA256);
            }
            else if (string.Equals(signatureAlgorithm, EvteToSignatureAlgorithmSHA384, StringComparison.OrdinalIgnoreCase))
            {
                return SignerUtilities.GetSigner(BouncyCastleSignatureAlgorithmSHA384);
            }

            return SignerUtilities.GetSigner(BouncyCastleSignatureAlgorithmSHA512);
        }
    }

    /// <summary>
    /// Representation of a EvteTo specified SAML Authorization Header
    /// </summary>
    public class AuthorizationHeaderParameters
    {
        /// <summary>
        /// Token field name.
        /// </summary>
        public const string AuthorizationHeaderTokenParameter = "token";

        /// <summary>
        /// Bodyhash field name.
        /// </summary>
        public const string AuthorizationHeaderBodyHashParameter = "bodyhash";

        /// <summary>
        /// Signature field name.
        /// </summary>
        public const string AuthorizationHeaderSignatureParameter = "signature";

        /// <summary>
        /// Signature algorithm name.
        /// </summary>
        public const string AuthorizationHeaderSignatureAlgorithmParameter = "signature_alg";

        /// <summary>
        /// Nonce name.
        /// </summary>
        public const string AuthorizationHeaderNonceParameter = "nonce";

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthorizationHeaderParameters" /> class.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="nonce">The nonce.</param>
        /// <param name="bodyHash">The body hash.</param>
        /// <param name="signatureAlgorithm">The signature algorithm.</param>
        /// <param name="signature">The signature.</param>
        public AuthorizationHeaderParameters(string token, string nonce, string bodyHash, string signatureAlgorithm, string signature)
        {
            this.Token = token;
            this.Nonce = nonce;
            this.BodyHash = bodyHash;
            this.SignatureAlgorithm = signatureAlgorithm;
            this.Signature = signature;
        }

        /// <summary>
        /// Gets the zipped and Base64 encoded SAML assertion.
        /// </summary>
        public string Token { get; private set; }

        /// <summary>
        /// Gets the random unique nonce value.
        /// </summary>
        public string Nonce { get; private set; }

        /// <summary>
        /// Gets the SHA512 hash of the body of the HTTP request buffer.
        /// Omit if this is a GET or HEAD.
        /// </summary>
        public string BodyHash { get; private set; }

        /// <summary>
        /// Gets the signature algorithm used to produce signature.
        /// </summary>
        public string SignatureAlgorithm { get; private set; }

        /// <summary>
        /// Gets the base64 encoded signature as computed by the REST service provider.
        /// </summary>
        public string Signature { get; private set; }
    }
}
