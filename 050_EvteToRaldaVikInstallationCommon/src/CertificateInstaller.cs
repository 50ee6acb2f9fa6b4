namespace EvteTo.RaldaVik.Installation.Common
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using Utilities;

    /// <summary>
    /// RaldaVik Certificate Installer
    /// </summary>
    public static class CertificateInstaller
    {
        /// <summary>
        /// Install state - performs all the necessary tasks for installing a certificate to be used by the RaldaVik components
        /// </summary>
        /// <param name="parameters">Parameters for the Install state</param>
        /// <param name="notifyUserEvent">Notify user events</param>
        public static void Install(CertificateInstallParameters parameters, NotifyUserEventHandler notifyUserEvent)
        {
            // The message is sent before Validate so the user knows no changes follow, even if
            // validation throws.
            if (parameters.ValidationMode)
            {
                notifyUserEvent.Call(Strings.ValidationModeMessage);
            }

            // Validation always runs; in validation mode the method then returns before touching
            // any store.
            parameters.Validate();

            if (parameters.ValidationMode)
            {
                return;
            }

            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            notifyUserEvent.Call(CommonStrings.CertificateInstallationStartedMessage);

            try
            {
                // Load the certificate exported as *.pem in binary form.
                List<X509Certificate2> additionalCertificates;
                // Any chain certificates in the PEM data come back in additionalCertificates,
                // ordered so that the last one is the root.
                X509Certificate2 certificate = CertificatesHelper.LoadPemCertificate(
                    parameters.CertificateData,
                    parameters.PrivateKeyData,
                    parameters.PrivateKeyExportable,
                    parameters.CertificatePassword,
                    parameters.CertificateFriendlyName,
                    out additionalCertificates);

                var certificateStoreLocation = parameters.ExtractCertificateStoreLocation();
                var storeNames = parameters.ExtractCertificateStoreNames();

                foreach (var storeName in storeNames)
                {
                    // Trusted People gets the certificate only when it does not verify, so
                    // certificates that already chain to a trusted root are left out of that
                    // store.
                    if (storeName == StoreName.TrustedPeople)
                    {
                        // Store the certificate in trusted people store only when it is not a trusted root certificate
                        if (!certificate.Verify())
                        {
                            // A copy without the private key is stored, due to the "Access Denied" error. The Trusted People store is not allowed to acces the private key.
                            // Later stores still receive the certificate with its key.
                            CertificatesHelper.StoreCertificate(new X509Certificate2(certificate.RawData), storeName, certificateStoreLocation);
                            notifyUserEvent.Call(CommonStrings.CertificateAddedToStore.FormatString(certificate.Thumbprint, "Trusted People"));
                        }
                    }
                    else
                    {
                        // Add the certificate to store
                        CertificatesHelper.StoreCertificate(certificate, storeName, certificateStoreLocation);
                        // StoreName.My is shown to the user as "Personal"; any other store is
                        // shown by its enum name.
                        notifyUserEvent.Call(CommonStrings.CertificateAddedToStore.FormatString(certificate.Thumbprint, storeName.Equals(StoreName.My) ? "Personal" : storeName.ToString()));
                    }
                }

                // Add all additional certificates to the store. The last one is the trusted root certificate.
                if (additionalCertificates != null && additionalCertificates.Any())
                {
                    // The last chain certificate is taken as the root and removed from the list,
                    // so the loop below sees only intermediates; with a single extra certificate
                    // the loop adds nothing.
                    var rootCertificate = additionalCertificates.Last();
                    additionalCertificates.RemoveAt(additionalCertificates.Count - 1);
                    CertificatesHelper.StoreCertificate(rootCertificate, StoreName.Root, certificateStoreLocation);
                    notifyUserEvent.Call(CommonStrings.CertificateAddedToStore.FormatString(rootCertificate.Thumbprint, "Trusted Root Certification Authorities"));
                }

                // The remaining ones (except for the trusted root certificate) are intermediate certificates.
                foreach (var additionalCertificate in additionalCertificates)
                {
                    CertificatesHelper.StoreCertificate(
                        additionalCertificate,
                        StoreName.CertificateAuthority,
                        certificateStoreLocation);
                    notifyUserEvent.Call(CommonStrings.CertificateAddedToStore.FormatString(additionalCertificate.Thumbprint, "Intermediate Certification Authorities"));
                }

                notifyUserEvent.Call(CommonStrings.CertificateInstallationSucceededMessage);
            }
            catch (Exception e)
            {
                notifyUserEvent.Call(CommonStrings.CertificateInstallationFailedMessage.FormatString(e.Message));
                // The failure is reported and then rethrown, so callers still see the exception;
                // the finally block still reports the elapsed time.
                throw;
            }
            finally
            {
                stopwatch.Stop();
                notifyUserEvent.Call(CommonStrings.ExecutionTimeMessage.FormatString(stopwatch.Elapsed));
            }
        }
    }
}
