namespace EvteTo.RaldaVik.Installation.Common
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Text.RegularExpressions;
    using Org.BouncyCastle.Crypto;
    using Org.BouncyCastle.Crypto.Parameters;
    using Org.BouncyCastle.OpenSsl;
    using Org.BouncyCastle.Security;
    using EvteTo.RaldaVik.Utilities;

    /// <summary>
    /// Provides helper methods for certificates import/export
    /// </summary>
    public static class CertificatesHelper
    {
        /// <summary>
        /// Imports a certificate with private key to specified store
        /// </summary>
        /// <param name="cert">The certificate with private key</param>
        /// <param name="storeName">The store name</param>
        /// <param name="storeLocation">The store location</param>
        /// <returns>True if the certificate has been imported successfully, false otherwise</returns>
        public static bool StoreCertificate(X509Certificate2 cert, StoreName storeName, StoreLocation storeLocation)
        {
            X509Store store = new X509Store(storeName, storeLocation);
            bool result = false;

            // The store is opened before the try so that Close runs only on an opened store. The
            // method returns true or throws; an exception from Add propagates after the store is
            // closed.
            store.Open(OpenFlags.ReadWrite);
            try
            {
                store.Add(cert);
                result = true;
            }
            finally
            {
                store.Close();
            }

            return result;
        }

        /// <summary>
        /// Gets a certificate with a specific friendly name or thumbprint from the local machine certificate store
        /// </summary>
        /// <param name="certificateIdentifier">The friendly name of thumbprint of the certificate</param>
        /// <param name="storeName">The store name where to look for the certificate</param>
        /// <returns>The certificate with a specific friendly name or thumbprint form the local machine certificate store or null if such certificate does not exists</returns>
        public static X509Certificate2 GetCertificateFromStore(string certificateIdentifier, StoreName storeName)
        {
            X509Certificate2 certificate = null;
            // A null or empty identifier returns null without opening the store.
            if (string.IsNullOrEmpty(certificateIdentifier))
            {
                return certificate;
            }

            X509Store store = new X509Store(storeName, StoreLocation.LocalMachine);
            try
            {
                // OpenExistingOnly makes Open throw when the store does not exist, instead of
                // creating it.
                store.Open(OpenFlags.ReadWrite | OpenFlags.OpenExistingOnly);
                foreach (X509Certificate2 cert in store.Certificates)
                {
                    // The friendly name and the thumbprint are both compared case-insensitively,
                    // and the first match in store order wins.
                    if (cert.FriendlyName.Equals(certificateIdentifier, StringComparison.OrdinalIgnoreCase) || cert.Thumbprint.Equals(certificateIdentifier, StringComparison.OrdinalIgnoreCase))
                    {
                        certificate = cert;
                        break;
                    }
                }
            }
            finally
            {
                store.Close();
            }

            return certificate;
        }

        /// <summary>
        /// Loads a certificate from the input string. Verifies the certificate and the private key.
        /// </summary>
        /// <param name="certificateInput">An input string containing the certificate to load in PEM format</param>
        /// <param name="privateKeyInput">An input string containing the certificate's private key to load in PEM format</param>
        /// <param name="privateKeyExportable">Indicates if private key should be exportable, null if we are not expecting a private key</param>
        /// <param name="password">The password used to encrypt the pem file</param>
        /// <param name="friendlyName">The friendly name that will be set to the certificate</param>
        /// <param name="signingChain">The certificate signing chain</param>
        /// <returns>Returns an X509Certificate2 object, null if the input is null</returns>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "5#")]
        public static X509Certificate2 LoadPemCertificate(string certificateInput, string privateKeyInput, bool privateKeyExportable, string password, string friendlyName, out List<X509Certificate2> signingChain)
        {
            X509Certificate2 certificate = null;
            signingChain = new List<X509Certificate2>();

            if (!string.IsNullOrEmpty(certificateInput))
            {
                List<Org.BouncyCastle.X509.X509Certificate> bcSigningChain = new List<Org.BouncyCastle.X509.X509Certificate>();
                // The empty list created here is replaced by the out argument.
                certificate = LoadPemCertificate(certificateInput, out bcSigningChain);

                if (certificate != null)
                {
                    byte[] certificateRawData = new byte[0];

                    try
                    {
                        certificateRawData = certificate.RawData;

                        X509KeyStorageFlags keyStorageFlags = X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet;
                        if (privateKeyExportable)
                        {
                            keyStorageFlags |= X509KeyStorageFlags.Exportable;
                        }

                        // The certificate is reloaded from its DER bytes with the chosen key
                        // storage flags. MachineKeySet and PersistKeySet are always set;
                        // Exportable is added only when the caller asks for it.
                        certificate = new X509Certificate2(certificateRawData, string.Empty, keyStorageFlags);
                    }
                    catch (CryptographicException ex)
                    {
                        throw new InvalidOperationException(CommonStrings.ErrorLoadingCertificate.FormatString(ex.Message), ex);
                    }
                    finally
                    {
                        // The copy of the raw bytes is zeroed whether or not loading succeeded. On
                        // the initial empty array this does nothing.
                        Array.Clear(certificateRawData, 0, certificateRawData.Length);
                    }

                    if (!string.IsNullOrEmpty(privateKeyInput))
                    {
                        // The key is decoded into a new machine key container and joined to a copy
                        // of the reloaded certificate. A null password is passed through to the PEM
                        // reader unchanged.
                        RSACryptoServiceProvider privateKey = DecodePemPrivateKey(privateKeyInput, password);
                        certificate = certificate.CopyWithPrivateKey(privateKey);
                    }

                    if (!string.IsNullOrEmpty(friendlyName))
                    {
                        certificate.FriendlyName = friendlyName;
                    }
                }

                // The signing chain is converted even when no private key or friendly name was
                // given. It is empty whenever the certificate is null, because the inner overload
                // returns null only when no certificate was decoded.
                foreach (Org.BouncyCastle.X509.X509Certificate cert in bcSigningChain)
                {
                    signingChain.Add(new X509Certificate2(DotNetUtilities.ToX509Certificate(cert)));
                }
            }

            return certificate;
        }

        /// <summary>
        /// Loads a certificate from the input string. Verifies the certificate chain.
        /// </summary>
        /// <param name="certificateInput">An input string containing the certificate to load in PEM format</param>
        /// <param name="signingCertificates">The certificate signing chain</param>
        /// <returns>Returns an X509Certificate2 object, null if the input is null</returns>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "1#")]
        public static X509Certificate2 LoadPemCertificate(string certificateInput, out List<Org.BouncyCastle.X509.X509Certificate> signingCertificates)
        {
            X509Certificate2 certificate = null;
            signingCertificates = new List<Org.BouncyCastle.X509.X509Certificate>();

            if (!string.IsNullOrEmpty(certificateInput))
            {
                try
                {
                    string certificates = NormalizePemInput(certificateInput);
                    // Only certificate objects are kept, in file order. Other PEM blocks such as
                    // keys are skipped.
                    signingCertificates = DecodeChain(certificates).ToList();

                    if (signingCertificates.Count > 0)
                    {
                        // The first certificate in the input is taken as the leaf, and the rest
                        // stay in the out list as its signing chain. Their order is not checked
                        // here; ConstructChain does that.
                        certificate = new X509Certificate2(DotNetUtilities.ToX509Certificate(signingCertificates.First()));
                        signingCertificates.RemoveAt(0);
                    }
                }
                catch (FormatException ex)
                {
                    throw new InvalidOperationException(CommonStrings.ErrorLoadingCertificate.FormatString(ex.Message), ex);
                }
                catch (CryptographicException ex)
                {
                    throw new InvalidOperationException(CommonStrings.ErrorLoadingCertificate.FormatString(ex.Message), ex);
                }
            }

            return certificate;
        }

        /// <summary>
        /// Builds error message from certificate chain errors
        /// </summary>
        /// <param name="chain">The chain which failed with validation errors</param>
        /// <returns>The chain error message</returns>
        public static string BuildChainErrorsMessage(this X509Chain chain)
        {
            // Each chain status gives one line, and the lines are joined with the platform
            // newline.
            return string.Join(Environment.NewLine, chain.ChainStatus.Select<X509ChainStatus, string>(status => CommonStrings.ChainStatusTemplate.FormatString(status.Status, status.StatusInformation)));
        }

        /// <summary>
        /// Binds certificate to port. First deletes any existing bindings on that port. Then creates a binding of that port with the certificate thumbprint and the given application ID.
        /// </summary>
        /// <param name="cert">The certificate to be used to bind to the port</param>
        /// <param name="port">The port used to bind the certificate to</param>
        /// <param name="appId">The Application ID used to bind the certificate on specific port</param>
        /// <param name="notifyUserEvent">The individual event handler that will be used during logging</param>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "3#")]
        public static void UpdateCertificatePortBinding(X509Certificate2 cert, string port, Guid appId, NotifyUserEventHandler notifyUserEvent)
        {
            // Whitespace and quotes are rejected because the port is pasted into the netsh
            // argument string, where either could split or add arguments. A null port passes this
            // check.
            ValidatePortArgument(port);

            #region Deleting old bindings on the specified ip address + port
            string netshArguments = string.Format(CultureInfo.CurrentCulture, "http delete sslcert ipport=0.0.0.0:{0}", port);

            if (notifyUserEvent != null)
            {
                notifyUserEvent(string.Format(CultureInfo.InvariantCulture, CommonStrings.ExecutingNetshCommand, netshArguments));
            }

            using (Process process = new Process())
            {
                process.StartInfo = new ProcessStartInfo("netsh", netshArguments) { ErrorDialog = false, CreateNoWindow = true, UseShellExecute = false, RedirectStandardOutput = true, WindowStyle = ProcessWindowStyle.Hidden };
                process.Start();
                process.WaitForExit();
                string netshOutput = process.StandardOutput.ReadToEnd();

                if (process.ExitCode != 0)
                {
                    // ExitCode 1 is also thrown when there is no binding with the specified ip+port in the registry 
                    if (netshOutput.IndexOf(Constants.NetshDeleteNonExistingBindingError, StringComparison.OrdinalIgnoreCase) <= 0)
                    {
                        var netshError = string.Format(CultureInfo.InvariantCulture, CommonStrings.ExecutionFailedWithExitCode, process.ExitCode);
                        if (notifyUserEvent != null)
                        {
                            notifyUserEvent(netshError);
                            notifyUserEvent(netshOutput);
                        }
                        throw new CommandLineInstallerException(netshError);
                    }
                }
                else
                {
                    if (notifyUserEvent != null)
                    {
                        notifyUserEvent(netshOutput);
                    }
                }
            }
            #endregion

            // The "B" format wraps the GUID in braces and hyphens, for example
            // {00000000-0000-0000-0000-000000000000}, which is the form the appid argument takes.
            netshArguments = string.Format(CultureInfo.CurrentCulture, "http add sslcert ipport=0.0.0.0:{0} certhash={1} appid={2}", port, cert.Thumbprint, appId.ToString("B"));

            if (notifyUserEvent != null)
            {
                notifyUserEvent(string.Format(CultureInfo.InvariantCulture, CommonStrings.ExecutingNetshCommand, netshArguments));
            }

            using (Process process = new Process())
            {
                process.StartInfo = new ProcessStartInfo("netsh", netshArguments) { ErrorDialog = false, CreateNoWindow = true, UseShellExecute = false, RedirectStandardOutput = true, WindowStyle = ProcessWindowStyle.Hidden };
                process.Start();
                process.WaitForExit();
                string netshOutput = process.StandardOutput.ReadToEnd();

                if (process.ExitCode != 0)
                {
                    var netshError = string.Format(CultureInfo.InvariantCulture, CommonStrings.ExecutionFailedWithExitCode, process.ExitCode);
                    if (notifyUserEvent != null)
                    {
                        notifyUserEvent(netshError);
                        notifyUserEvent(netshOutput);
                    }
                    throw new CommandLineInstallerException(netshError);
                }
                else
                {
                    if (notifyUserEvent != null)
                    {
                        notifyUserEvent(netshOutput);
                    }
                }
            }
        }

        /// <summary>
        /// Checks if certificate is already bound to specified port and cert hash
        /// </summary>
        /// <param name="cert">The certificate to check binding to</param>
        /// <param name="port">The port for certificate to check binding on</param>
        /// <param name="notifyUserEvent">The individual event handler that will be used during logging</param>
        /// <returns>True - if binding exist, false - otherwise</returns>
        public static bool IsCertificateBoundToPort(System.Security.Cryptography.X509Certificates.X509Certificate cert, string port, NotifyUserEventHandler notifyUserEvent)
        {
            ValidatePortArgument(port);

            string netshArguments = "http show sslcert ipport=0.0.0.0:{0}".FormatString(port);

            if (notifyUserEvent != null)
            {
                notifyUserEvent(string.Format(CultureInfo.InvariantCulture, CommonStrings.ExecutingNetshCommand, netshArguments));
            }

            string netshOutput;
            using (Process process = new Process())
            {
                process.StartInfo = new ProcessStartInfo("netsh", netshArguments) { ErrorDialog = false, CreateNoWindow = true, UseShellExecute = false, RedirectStandardOutput = true, WindowStyle = ProcessWindowStyle.Hidden };
                process.Start();
                process.WaitForExit();
                netshOutput = process.StandardOutput.ReadToEnd();

                if (notifyUserEvent != null)
                {
                    notifyUserEvent(netshOutput);
                }

                // The output is logged before the exit code is checked, so it reaches the handler
                // even when the command then throws.
                if (process.ExitCode != 0)
                {
                    // netsh exits non-zero with this message when no binding exists on the port.
                    // That case returns false instead of throwing, so callers can ask about ports
                    // that were never bound.
                    if (netshOutput.Contains("The system cannot find the file specified."))
                    {
                        return false;
                    }

                    var netshError = string.Format(CultureInfo.InvariantCulture, CommonStrings.ExecutionFailedWithExitCode, process.ExitCode);
                    if (notifyUserEvent != null)
                    {
                        notifyUserEvent(netshError);
                    }
                    throw new CommandLineInstallerException(netshError);
                }
                else
                {
                    // With no certificate to compare, any binding on the port counts as bound.
                    if (cert == null)
                    {
                        return true;
                    }

                    // GetCertHashString gives the thumbprint as hex, and the match ignores case,
                    // so a hash printed in either case counts as bound.
                    bool isCertificateBoundToPort = (netshOutput.IndexOf(cert.GetCertHashString(), StringComparison.OrdinalIgnoreCase) > 0);

                    return isCertificateBoundToPort;
                }
            }
        }

        /// <summary>
        /// Decodes a certificate chain from the specified certificate input.
        /// </summary>
        /// <param name="certificateInput">The certificate input.</param>
        /// <returns>List of X509 certificates.</returns>
        public static IList<Org.BouncyCastle.X509.X509Certificate> DecodeChain(string certificateInput)
        {
            using (StringReader stringReader = new StringReader(certificateInput))
            {
                PemReader pemReader = new PemReader(stringReader);
                List<Org.BouncyCastle.X509.X509Certificate> certificates = new List<Org.BouncyCastle.X509.X509Certificate>();
                try
                {
                    object pemObject;
                    // ReadObject returns null at end of input. Any reader error is turned into a
                    // FormatException so that LoadPemCertificate maps it to
                    // InvalidOperationException.
                    while ((pemObject = pemReader.ReadObject()) != null)
                    {
                        Org.BouncyCastle.X509.X509Certificate certificate = pemObject as Org.BouncyCastle.X509.X509Certificate;
                        if (certificate != null)
                        {
                            certificates.Add(certificate);
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new FormatException(CommonStrings.ErrorDecodingCertificateChainMessage.FormatString(ex.Message), ex);
                }

                return certificates;
            }
        }

        /// <summary>
        /// Constructs X509Chain object for given certificate chain.
        /// </summary>
        /// <param name="certificates">The certificates.</param>
        /// <returns>X509 certificate chain object.</returns>
        public static X509Chain ConstructChain(this IList<Org.BouncyCastle.X509.X509Certificate> certificates)
        {
            // Each certificate must be signed by the one after it, otherwise a FormatException is
            // thrown before any chain object is created.
            if (!VerifyChainOrder(certificates))
            {
                throw new FormatException(CommonStrings.InvalidCertificateChainMessage);
            }

            X509Chain certificateChain = new X509Chain();
            foreach (Org.BouncyCastle.X509.X509Certificate certificate in certificates)
            {
                // The first entry is the end-entity certificate and is left out of ExtraStore, so
                // the caller must pass it to Build. ReferenceEquals only skips that exact object,
                // so an equal copy later in the list is still added.
                if (!ReferenceEquals(certificate, certificates[0]))
                {
                    certificateChain.ChainPolicy.ExtraStore.Add(new X509Certificate2(DotNetUtilities.ToX509Certificate(certificate)));
                }
            }

            return certificateChain;
        }

        /// <summary>
        /// Decodes the PEM private key input.
        /// </summary>
        /// <param name="privateKeyInput">The private key input.</param>
        /// <param name="password">The password.</param>
        /// <returns>Private key as an RSACryptoServiceProvider object.</returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "The object has to be returned and cannot be disposed otherwise a Safe-handle-has-been-closed exception is being thrown.")]
        public static RSACryptoServiceProvider DecodePemPrivateKey(this string privateKeyInput, string password)
        {
            RSACryptoServiceProvider privateKey = null;
            if (string.IsNullOrEmpty(privateKeyInput))
            {
                return privateKey;
            }

            try
            {
                string key = NormalizePemInput(privateKeyInput);

                using (StringReader stringReader = new StringReader(key))
                {
                    PemReader pemReader = new PemReader(stringReader, new Password(password));
                    object pemObject = pemReader.ReadObject();
                    if (pemObject == null)
                    {
                        // An empty or unreadable PEM body yields null from ReadObject and is
                        // reported as a parse failure.
                        throw new PemException(CommonStrings.UnableToParsePrivateKey);
                    }

                    RSACryptoServiceProvider rsa;
                    AsymmetricCipherKeyPair asymmetricCipherKeyPair = pemObject as AsymmetricCipherKeyPair;
                    if (asymmetricCipherKeyPair != null)
                    {
                        RsaKeyParameters privateKeyParameters = asymmetricCipherKeyPair.Private as RsaKeyParameters;
                        RsaPrivateCrtKeyParameters privateCrtKeyParameters = privateKeyParameters as RsaPrivateCrtKeyParameters;

                        if (privateCrtKeyParameters != null)
                        {
                            rsa = (RSACryptoServiceProvider)DotNetUtilities.ToRSA(privateCrtKeyParameters);
                        }
                        else
                        {
                            rsa = (RSACryptoServiceProvider)DotNetUtilities.ToRSA(privateKeyParameters);
                        }
                    }
                    else
                    {
                        // A PEM object that is not a key pair must be RSA CRT private key
                        // parameters. Any other type throws InvalidCastException, which none of
                        // the catch blocks below handle.
                        rsa = (RSACryptoServiceProvider)DotNetUtilities.ToRSA((RsaPrivateCrtKeyParameters)pemObject);
                    }

                    // The private parameters are copied out and imported into a new provider, so
                    // the key ends up in a named machine-store container rather than an ephemeral
                    // one.
                    RSAParameters keyParameters = rsa.ExportParameters(true);

                    // A fresh GUID container name for each call keeps separate imports from
                    // overwriting each other's keys. KeyNumber 1 is the exchange key slot.
                    CspParameters cspParameters = new CspParameters()
                    {
                        KeyContainerName = Guid.NewGuid().ToString(),
                        KeyNumber = 1,
                        Flags = CspProviderFlags.UseMachineKeyStore
                    };

                    privateKey = new RSACryptoServiceProvider(cspParameters);
                    privateKey.ImportParameters(keyParameters);
                }
            }
            catch (IOException ex)
            {
                throw new InvalidOperationException(CommonStrings.ErrorDecodingPrivateKeyMessage.FormatString(ex.Message), ex);
            }
            catch (CryptographicException ex)
            {
                throw new InvalidOperationException(CommonStrings.ErrorDecodingPrivateKeyMessage.FormatString(ex.Message), ex);
            }
            catch (FormatException ex)
            {
                throw new InvalidOperationException(CommonStrings.ErrorDecodingPrivateKeyMessage.FormatString(ex.Message), ex);
            }

            return privateKey;
        }

        /// <summary>
        /// Retrieves certificate for store.
        /// </summary>
        /// <param name="certHash">The cert hash.</param>
        /// <param name="storeName">Name of the store.</param>
        /// <returns>Certificate by it's cert hash.</returns>
        public static X509Certificate2 GetCertificate(byte[] certHash, string storeName)
        {
            X509Store store = new X509Store(storeName, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadOnly);
            // BitConverter.ToString gives uppercase hex pairs joined by dashes, which are removed
            // to form the thumbprint. For example, bytes 0x0A,0xFF give "0A-FF" and then "0AFF".
            string certThumprint = BitConverter.ToString(certHash).Replace("-", string.Empty);
            // validOnly is false, so expired or untrusted certificates are still found.
            X509Certificate2Collection certificates = store.Certificates.Find(X509FindType.FindByThumbprint, certThumprint, false);
            store.Close();

            // No match and more than one match both return null.
            if (certificates != null && certificates.Count == 1)
            {
                return certificates[0];
            }
            else
            {
                return null;
            }
        }

        private static void ValidatePortArgument(string port)
        {
            if (port != null && port.Any(c => char.IsWhiteSpace(c) || c == '"'))
            {
                throw new ArgumentException("The port contains invalid characters.", "port");
            }
        }

        private static string NormalizePemInput(string input)
        {
            string normalizedInput = string.Empty;

            // Input without any begin marker is rejected before the loop, so an empty result
            // always means an error was thrown.
            if (!Regex.IsMatch(input, CommandConstants.BeginMarkerRegex))
            {
                throw new FormatException(CommonStrings.InvalidPemMissingBeginMarkerMessage);
            }

            // Each pass takes the first begin marker and the first end marker still in the input.
            // Text before the first begin marker and after the last end marker is dropped.
            while (Regex.IsMatch(input, CommandConstants.BeginMarkerRegex))
            {
                var beginMarker = Regex.Match(input, CommandConstants.BeginMarkerRegex);
                var endMarker = Regex.Match(input, CommandConstants.EndMarkerRegex);

                if (!endMarker.Success)
                {
                    throw new FormatException(CommonStrings.InvalidPemMissingEndMarkerMessage);
                }

                // grab the sub string under the markers and strip off any extra white spaces and new lines
                int startIndex = beginMarker.Index + beginMarker.Length;
                // An end marker that comes before its begin marker would give a negative length,
                // so it is reported as a missing begin marker.
                if (startIndex > endMarker.Index)
                {
                    throw new FormatException(CommonStrings.InvalidPemMissingBeginMarkerMessage);
                }

                string content = input.Substring(startIndex, endMarker.Index - startIndex).RemoveNewLines().RemoveSpaces();

                // Remove the block of content we just handled so we can process the rest of the input
                input = input.Remove(0, endMarker.Index + endMarker.Length);

                // Each block is rebuilt with its original markers and ends with a newline, so
                // concatenated blocks stay separate for the PEM reader.
                normalizedInput = normalizedInput + FormatPem(content, beginMarker.ToString(), endMarker.ToString()) + Environment.NewLine;
            }

            return normalizedInput;
        }

        private static string FormatPem(string content, string beginMarker, string endMarker)
        {
            // split the content into lines
            string formatted = Regex.Replace(content, CommandConstants.PemTerminationIntervalRegex, CommandConstants.PemNewLineSeparatorRegex);

            // There are two variants of the format because we want to ensure that the input always terminates with a newline and
            // we don't want to insert newlines inside the ternary expression because that could introduce surprise behavior with new lines
            // being doubled inappropriately
            if (!formatted.EndsWith(Environment.NewLine, StringComparison.OrdinalIgnoreCase))
            {
                return CommandConstants.PemMarkersFormat.FormatString(beginMarker, formatted, endMarker, Environment.NewLine);
            }
            else
            {
                return CommandConstants.PemMarkersExtraNewLineFormat.FormatString(beginMarker, formatted, endMarker, Environment.NewLine);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static bool VerifyChainOrder(IList<Org.BouncyCastle.X509.X509Certificate> certificates)
        {
            // Lists of zero or one certificate pass. The last certificate is never verified, so a
            // self-signed root at the end is accepted as is.
            for (int i = 0; i < certificates.Count - 1; i++)
            {
                Org.BouncyCastle.X509.X509Certificate currentCert = certificates[i];
                Org.BouncyCastle.X509.X509Certificate nextCert = certificates[i + 1];

                try
                {
                    // Next command will throw whenever the next certificate is not the issuer or is not in the correct order in the chain.
                    currentCert.Verify(nextCert.GetPublicKey());
                }
                catch (Exception)
                {
                    return false;
                }
            }

            return true;
        }

        private class Password : IPasswordFinder
        {
            private char[] pwd;

            public Password(string password)
            {
                // A null password stays null, so the reader gets null when asked for a password.
                this.pwd = password == null ? null : password.ToCharArray();
            }

            public char[] GetPassword()
            {
                return this.pwd;
            }
        }
    }
}
