namespace EvteTo.RaldaVik.Installation.Common
{
    using System;
    using System.Collections.Generic;
    using System.Security.Cryptography.X509Certificates;

    using Org.BouncyCastle.X509;

    using EvteTo.RaldaVik.Utilities;

    /// <summary>
    /// Common certificate installation parameters.
    /// </summary>
    public class CertificateInstallParameters : RaldaVikCommandParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CertificateInstallParameters"/> class.
        /// </summary>
        public CertificateInstallParameters()
        {
            // The store location defaults to LocalMachine and is kept as a string so that callers
            // can override it by name.
            this.StoreLocation = System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine.ToString();
            this.PrivateKeyExportable = false;
        }

        /// <summary>
        /// Gets or sets the public key certificate data.
        /// </summary>
        public string CertificateData { get; set; }

        /// <summary>
        /// Gets or sets the private key certificate data.
        /// </summary>
        public string PrivateKeyData { get; set; }

        /// <summary>
        /// Gets or sets the private key certificate password.
        /// </summary>
        public string CertificatePassword { get; set; }

        /// <summary>
        /// Gets or sets the certificate friendly name.
        /// </summary>
        public string CertificateFriendlyName { get; set; }

        /// <summary>
        /// Gets or sets the certificate store names.
        /// </summary>
        public string StoreNames { get; set; }

        /// <summary>
        /// Gets or sets the certificate store location.
        /// </summary>
        public string StoreLocation { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the private key is explicitly marked as exportable.
        /// </summary>
        public bool PrivateKeyExportable { get; set; }

        /// <summary>
        /// Extracts the available certificate store names.
        /// </summary>
        public IList<StoreName> ExtractCertificateStoreNames()
        {
            var storeNames = new List<StoreName>();

            StoreName name;
            // Commas, semicolons and spaces all separate store names, and SplitDistinct drops
            // repeated entries.
            foreach (var argument in this.StoreNames.SplitDistinct(new[] { ",", ";", " " }))
            {
                // Store names are matched without regard to case. The first unknown name throws
                // and lists every valid name.
                if (Enum.TryParse(argument.Trim(), true, out name))
                {
                    storeNames.Add(name);
                }
                else
                {
                    var availableNames = string.Join(", ", typeof(StoreName).GetEnumNames());
                    throw new ValidationException(Strings.InvalidArgumentEnumValue.FormatString(argument, this.GetMemberName(x => x.StoreNames), availableNames));
                }
            }

            return storeNames;
        }

        /// <summary>
        /// Extracts the available certificate store location.
        /// </summary>
        public StoreLocation ExtractCertificateStoreLocation()
        {
            StoreLocation storeLocation;

            // Parsing ignores case, and a value that does not match any StoreLocation name throws.
            if (!Enum.TryParse(this.StoreLocation, true, out storeLocation))
            {
                var availableNames = string.Join(", ", typeof(StoreLocation).GetEnumNames());
                throw new ValidationException(Strings.InvalidArgumentEnumValue.FormatString(this.StoreLocation, this.GetMemberName(x => x.StoreLocation), availableNames));
            }

            return storeLocation;
        }

        /// <summary>
        /// Validates the parameters.
        /// </summary>
        protected override void ExecuteValidation()
        {
            base.ExecuteValidation();

            // verify that the public key certificate is not empty.
            ValidationResult publicKeyValidation = ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.CertificateData), this.CertificateData);
            this.ValidationOutput.Add(publicKeyValidation);

            // verify that the cert store names is not empty.
            ValidationResult storeNamesValidation = ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.StoreNames), this.StoreNames);
            this.ValidationOutput.Add(storeNamesValidation);

            // Every listed store name is checked, so each invalid entry gets its own result.
            if (storeNamesValidation.IsSuccessful)
            {
                IList<string> enumNames = this.StoreNames.SplitDistinct(new[] { ",", ";", " " });

                foreach (string enumName in enumNames)
                {
                    this.ValidationOutput.Add(ParameterValidationHelper.VerifyEnumValue(typeof(StoreName), enumName.Trim(), this.GetMemberName(x => x.StoreNames)));
                }
            }

            // An empty store location skips the check here.
            if (!string.IsNullOrEmpty(this.StoreLocation))
            {
                this.ValidationOutput.Add(ParameterValidationHelper.VerifyEnumValue(typeof(StoreLocation), this.StoreLocation, this.GetMemberName(x => x.StoreLocation)));
            }

            // if there is a private key data
            // and the public key is not empty
            // and if this is not a temp profile 
            if (publicKeyValidation.IsSuccessful)
            {
                try
                {
                    // The signing chain returned alongside the certificate is used for the chain
                    // check below.
                    X509Certificate2 certificate = CertificatesHelper.LoadPemCertificate(this.CertificateData, out var signingChain);

                    if (certificate != null)
                    {
                        this.ValidationOutput.Add(CertificateValidationHelper.VerifyCertificateChain(certificate, signingChain));
                        this.ValidationOutput.Add(CertificateValidationHelper.VerifyCertificateValidityPeriod(certificate));

                        // verify the signature algorithm
                        this.ValidationOutput.Add(CertificateValidationHelper.VerifyCertificateSignatureAlgorithm(certificate));

                        // The private key is optional. Without it, only the public certificate is
                        // validated.
                        if (!string.IsNullOrEmpty(this.PrivateKeyData))
                        {
                            ValidationResult temporaryProfileValidation = UserValidationHelper.VerifyUserProfileIsNotTemporary();

                            this.ValidationOutput.Add(temporaryProfileValidation);

                            // The key is checked only when the user profile is not temporary.
                            if (temporaryProfileValidation.IsSuccessful)
                            {
                                // verify that the private key is valid for the certificate
                                this.ValidationOutput.Add(CertificateValidationHelper.VerifyCertificateKeyIsValid(certificate, this.PrivateKeyData, this.CertificatePassword));
                            }
                        }
                    }
                    else
                    {
                        // A null certificate means the data held no usable PEM certificate.
                        this.ValidationOutput.Add(new ValidationResult(ValidationStatusCode.CertificateIsUnreadable, CommonStrings.NoValidCertificateDataFoundMessage));
                    }
                }
                catch (InvalidOperationException exception)
                {
                    this.ValidationOutput.Add(new ValidationResult(ValidationStatusCode.CertificateIsUnreadable, exception.Message, exception.ToString()));
                }
            }
        }
    }
}
