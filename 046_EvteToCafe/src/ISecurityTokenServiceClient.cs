/*
 * Turns a tenant plus a user name and password, a certificate, or both into a SecurityContext;
 * only the bearer-token request is synchronous, and the holder-of-key requests return tasks.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using EvteTo.Cafe.ComponentRegistryTypes;

namespace EvteTo.Cafe
{
    public interface ISecurityTokenServiceClient
    {
        Endpoint Endpoint { get; set; }

        Uri Uri { get; }

        SecurityContext RequestBearerToken(string tenant, string userName, string password);

        Task<SecurityContext> RequestHolderOfKeyTokenAsync(string tenant, X509Certificate2 certificate);

        Task<SecurityContext> RequestHolderOfKeyTokenFromCredentialsAsync(string tenant, string userName, string password, X509Certificate2 certificate);
    }
}
