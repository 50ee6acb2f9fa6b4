/*
 * Holds the connection, certificate and deletion settings for one vSphere endpoint. There are two
 * ways to build it: directly from a URL, credentials and certificate settings, or from an endpoint
 * name that FetchEndpointData later resolves through RepositoryService. That fetch replaces the
 * credentials, URI, thumbprint, trust flag and archive folder. Both paths end by passing the
 * current Thumbprint and TrustAllCertificates to EndpointCertValidator, so those two values must
 * be in place before that call.
 */
using System;
using System.Linq;

using WellaNor.ManagementModel;

namespace WellaNor.Vrm.Agent.vSphere
{
    public class VSphereHypervisorData
    {
        /// <summary>
        /// On this path EndpointUri, credentials and certificate settings stay unset, and no
        /// validator is set up, until FetchEndpointData runs.
        /// </summary>
        public VSphereHypervisorData(string managementEndpointName, bool doDeletes)
        {
            this.ManagementEndpointName = managementEndpointName;
            this.DoDeletes = doDeletes;
        }

        public VSphereHypervisorData(
            string url,
            string username, 
            string password,
            string thumbprint,
            bool trustAllCertificates)
        {
            // new Uri throws on a null or malformed url before any other field is assigned.
            this.EndpointUri = new Uri(url);
            this.UserName = username;
            this.Password = password;
            this.Thumbprint = thumbprint;
            this.TrustAllCertificates = trustAllCertificates;

            // Initialize the ServerPointcallback in the constructor so that no migrations to
            // a version which includes the ServerPointCallback, and no subsequent fetching
            // of new hypervisor data on update with an authentication time without
            // the callback, will break the service.
            this.InitializeServerPointCallback();
        }

        /// <summary>
        /// FetchEndpointData never touches this flag, so the constructor value stays unless it is
        /// set from outside.
        /// </summary>
        public Boolean DoDeletes { get; set; }

        /// <summary>
        /// Only FetchEndpointData assigns this, so after the URL constructor it stays null.
        /// </summary>
        public string DoDeletesFolder { get; set; }

        public Uri EndpointUri { get; private set; }

        public string ManagementEndpointName { get; private set; }

        public Guid ManagementEndpointId { get; private set; }

        public string Password { get; set; }

        public string UserName { get; private set; }

        public IRepositoryService RepositoryService { get; set; }

        public string Thumbprint { get; private set; }

        public Boolean TrustAllCertificates { get; private set; }

        public void FetchEndpointData()
        {
            // RepositoryService must be assigned first, and the returned endpoint's Credential and
            // ManagementUri are read directly.
            WellaNor.ManagementModel.ManagementEndpoint managementEndpoint = this.RepositoryService.GetManagementEndpoint(this.ManagementEndpointName);
            this.ManagementEndpointId = managementEndpoint.ManagementEndpointID;

            this.UserName = managementEndpoint.Credential.UserName;
            this.Password = managementEndpoint.Credential.Password;
            this.EndpointUri = new Uri(managementEndpoint.ManagementUri);
            this.Thumbprint = managementEndpoint.Certificate;
            // A stored null for TrustAllCertificate counts as false.
            this.TrustAllCertificates = managementEndpoint.TrustAllCertificate.HasValue ? managementEndpoint.TrustAllCertificate.Value : false;
            // The property name is matched case-insensitively; if several properties match, the
            // first one wins.
            ManagementEndpointProperty doDeletesFolderPropertyValue =
                (from p in managementEndpoint.ManagementEndpointProperties
                 where p.Name.Equals("EvteTo.VirtualCenter.DoDeletesFolder", StringComparison.OrdinalIgnoreCase)
                 select p).FirstOrDefault();

            // A missing property falls back to "VRMDeleted", while a property that is present with
            // an empty value is used as is.
            if (doDeletesFolderPropertyValue == null)
            {
                this.DoDeletesFolder = "VRMDeleted";
            }
            else
            {
                this.DoDeletesFolder = doDeletesFolderPropertyValue.Value;
            }

            // This runs after Thumbprint and TrustAllCertificates are refreshed, so validation
            // uses the fetched values.
            this.InitializeServerPointCallback();
        }

        private void InitializeServerPointCallback()
        {
            // Each call builds a new validator from the values held at that moment.
            EndpointCertValidator validator = new EndpointCertValidator(Thumbprint, TrustAllCertificates);
            validator.InitializeServerPointCallback();
        }
    }
}
