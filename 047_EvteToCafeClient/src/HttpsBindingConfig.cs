/*
 * Finds or creates a self-signed certificate for an IP address and attaches a certificate to an
 * IIS site's HTTPS binding on port 443. FindOrCreateCert resolves two names for the address,
 * falling back to the address itself when lookups fail. It reuses the first unexpired certificate
 * whose Subject Alternative Name data contains both names, and otherwise creates and stores a
 * one-year certificate. UpdateOrCreateHttpBinding writes a certificate's hash and store name into
 * the site's binding, then commits the change to IIS.
 */
#define CODE_ANALYSIS

using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using WellaNor.Common;
using WellaNor.Common.Tracking;
using JHSoftware;
using Microsoft.Web.Administration;

namespace EvteTo.Cafe.Client
{
    public static class HttpsBindingConfig
    {
        /// <summary>
        /// UpdateOrCreateHttpBinding names TrustedPeople on its own, so changing this constant
        /// alone would split the stored certificates from the store the bindings point at.
        /// </summary>
        private const StoreName CertStoreName = StoreName.TrustedPeople;
        private const StoreLocation CertStoreLocation = StoreLocation.LocalMachine;

        public static void UpdateOrCreateHttpBinding(X509Certificate cert, string websiteName)
        {
            using (var iisManager = new ServerManager())
            {
                // This means all addresses, port 443, no host header; because the match is an
                // exact string comparison, a binding that has a host name is not updated.
                const string bindingInfo = "*:443:";

                var site = iisManager.Sites[websiteName];
                if (site == null)
                {
                    // An unknown site name falls back to the server's first site.
                    site = iisManager.Sites.FirstOrDefault();
                }

                var binding = site.Bindings.Where(b => b.BindingInformation == bindingInfo).FirstOrDefault();
                if(binding == null)
                {
                    Logs.WriteInfoFormatted("Created binding for {0}", bindingInfo);
                    site.Bindings.Add(bindingInfo, cert.GetCertHash(), StoreName.TrustedPeople.ToString());
                }
                else
                {
                    Logs.WriteInfoFormatted("Updated binding for {0}", bindingInfo);
                    binding.CertificateHash = cert.GetCertHash();
                    binding.CertificateStoreName = StoreName.TrustedPeople.ToString();
                }

                // ServerManager changes stay in memory until committed; disposing without this
                // call discards them.
                iisManager.CommitChanges();
            }
        }

        /// <summary>
        /// The attribute is kept only because CODE_ANALYSIS is defined above.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "ip")]
        public static X509Certificate2 FindOrCreateCert(string ipAddress)
        {
            // Check for an existing certificate version.
            string[] addrs;
            try
            {
                // Only these four DNS failures fall back to the raw address; other exceptions,
                // including a FormatException from Parse, propagate.
                addrs = DnsClient.LookupReverse(IPAddress.Parse(ipAddress), null);
            }
            catch(DnsClient.NoDnsServersException)
            {
                addrs = new string[]{ipAddress};
            }
            catch (DnsClient.NXDomainException)
            {
                addrs = new string[] { ipAddress };
            }
            catch (DnsClient.NoDataException)
            {
                addrs = new string[] { ipAddress };
            }
            catch (DnsClient.NoDefinitiveAnswerException)
            {
                addrs = new string[] { ipAddress };
            }

            // Only the first returned name is used.
            var domain = addrs[0];
            string hostname;
            try
            {
                // This is a second lookup through the system resolver, so its result can differ
                // from the reverse DNS name.
                var hostentry = Dns.GetHostEntry(ipAddress);
                hostname = hostentry.HostName;
            }
            catch (SocketException)
            {
                hostname = ipAddress;
            }

            var certificates = Certificates.GetCertificates(ipAddress, CertStoreName, CertStoreLocation);

            X509Certificate2 foundCert = null;
            //there may be multiple certs with this cn and alt subject name
            foreach (var cert in certificates)
            {
                // Expired certificates are skipped; NotAfter is compared in local time.
                if(cert.NotAfter < DateTime.Now)
                {
                    continue; //if cert is not valid use another
                }
                
                X509Extension subjectName = cert.Extensions[Oid.FromFriendlyName("Subject Alternative Name", OidGroup.All).Value];
                if (subjectName != null)
                {
                    // The SAN extension is DER-encoded, but ASCII DNS names appear intact among
                    // its bytes, so a plain substring test finds them; a name also matches when it
                    // is part of a longer name.
                    var data = Encoding.UTF8.GetString(subjectName.RawData);
                    if (data.Contains(hostname) && data.Contains(domain))
                    {
                        foundCert = cert;
                        Logs.WriteInfoFormatted("Found certificate for CN={0} and alternative subjects = {1}, {2}", ipAddress, hostname, domain);
                        break;
                    }
                }
            }

            // Create if needed.
            if (foundCert == null)
            {
                Logs.WriteInfoFormatted("Creating certificate for CN={0} and alternative subjects = {1}, {2}", ipAddress, hostname, domain);
                // The CN is the address. If both lookups fell back, the two SAN entries are the
                // same address string.
                foundCert = Certificates.CreateSelfSignedCertificate(ipAddress, TimeSpan.FromDays(365), new[] { hostname, domain });
                Certificates.StoreCertificate(foundCert, CertStoreName, CertStoreLocation);
            }

            return foundCert;
        }
    }
}
