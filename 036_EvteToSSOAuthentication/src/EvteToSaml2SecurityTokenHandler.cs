using System;
using System.Collections.ObjectModel;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.Xml.Linq;

namespace EvteTo.SSOAuthentication
{
    /// <summary>
    /// SAML2 token handler that reads a token from its XML text and finds the holder-of-key
    /// certificate the client signs its requests with.
    /// </summary>
    public class EvteToSaml2SecurityTokenHandler : Saml2SecurityTokenHandler
    {
        /// <summary>
        /// Reads a SAML2 assertion from its XML text. The certificates in the assertion's signature
        /// resolve its signing key; trust in them is decided later by the certificate validator and
        /// the issuer name registry.
        /// </summary>
        public override SecurityToken ReadToken(string tokenString)
        {
            if (this.Configuration != null)
            {
                var signingTokens = ReadCertificates(tokenString, "Signature")
                    .Select(c => (SecurityToken)new X509SecurityToken(c)).ToList();
                this.Configuration.IssuerTokenResolver = SecurityTokenResolver.CreateDefaultSecurityTokenResolver(
                    new ReadOnlyCollection<SecurityToken>(signingTokens), false);
            }

            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (var stringReader = new StringReader(tokenString))
            using (var reader = XmlReader.Create(stringReader, settings))
            {
                return this.ReadToken(reader);
            }
        }

        /// <summary>
        /// Reads the holder-of-key certificate from the subject confirmation of a SAML2 token.
        /// </summary>
        /// <param name="samlToken">SAML token XML.</param>
        /// <returns>The user's certificate.</returns>
        public static X509Certificate2 ReadUserCertificate(string samlToken)
        {
            var certificate = ReadCertificates(samlToken, "SubjectConfirmationData").FirstOrDefault();
            if (certificate == null)
            {
                throw new AuthenticationException("SAML token has no holder-of-key certificate");
            }
            return certificate;
        }

        private static X509Certificate2[] ReadCertificates(string samlToken, string containerName)
        {
            var xml = XElement.Parse(samlToken);
            return xml.Descendants()
                .Where(e => e.Name.LocalName == containerName)
                .SelectMany(e => e.Descendants().Where(c => c.Name.LocalName == "X509Certificate"))
                .Select(c => new X509Certificate2(Convert.FromBase64String(c.Value.Trim())))
                .ToArray();
        }
    }
}
