/*
 * Holds the inputs for an install command: installer folder, installation path, log folder, and
 * the management interface host and thumbprint. The installer folder and installation path take
 * defaults from Constants and Embed, and their setters fall back to those defaults when given null
 * or empty text. ExecuteValidation extends the base checks and adds one ValidationResult per check
 * to ValidationOutput. Drive, disk-space and connectivity checks run only after the earlier
 * results they depend on have passed.
 */
using System.IO;
using EvteTo.RaldaVik.Utilities;

namespace EvteTo.RaldaVik.Installation.Common
{
    public class InstallParameters : RaldaVikCommandParameters
    {
        private string installerFolder;
        private string installationPath;

        public InstallParameters()
            : base()
        {
            InstallerFolder = Constants.InstallFolderLocation;
            InstallationPath = Embed.VcacInstallationFolder;
            // Copied once at construction; assigning InstallationPath later does not move the log
            // folder.
            InstallLogsFolder = InstallationPath;
        }

        public string InstallerFolder
        {
            get
            {
                return installerFolder;
            }
            set
            {
                // Only null or empty text is replaced; whitespace is kept as given.
                installerFolder = string.IsNullOrEmpty(value) ? Constants.InstallFolderLocation : value;
            }
        }

        public string InstallationPath
        {
            get
            {
                return installationPath;
            }
            set
            {
                installationPath = string.IsNullOrEmpty(value) ? Embed.VcacInstallationFolder : value;
            }
        }

        public string InstallLogsFolder { get; set; }

        public string VirtualApplianceManagementInterfaceHost { get; set; }

        public string VirtualApplianceManagementInterfaceThumbprint { get; set; }

        protected override void ExecuteValidation()
        {
            base.ExecuteValidation();

            ValidationResult validateInstallerFolder =
                ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.InstallerFolder), this.InstallerFolder);
            this.ValidationOutput.Add(validateInstallerFolder);

            ValidationResult validateInstallPathLen = CommonParameterValidations.VerifyPathLength(this.InstallerFolder, CommandConstants.PathMaxLength);
            this.ValidationOutput.Add(validateInstallPathLen);

            // Path.GetPathRoot("C:\\Install") gives "C:\\", and that root is what Directory.Exists
            // checks; a relative path yields an empty root, which does not exist, so the failure
            // is added.
            if (validateInstallPathLen.IsSuccessful)
            {
                // Validate the install drive
                string installerDrive = Path.GetPathRoot(this.InstallerFolder);

                if (validateInstallerFolder.IsSuccessful && !Directory.Exists(installerDrive))
                {
                    ValidationResult validateInstallerDriveExistenceResult =
                        new ValidationResult(ValidationStatusCode.PathDoesNotExist,
                            CommonStrings.InstallerFolderDriveDoesNotExistMessage.FormatString(this.InstallerFolder));
                    this.ValidationOutput.Add(validateInstallerDriveExistenceResult);
                }
            }

            ValidationResult validateInstallDestination =
                ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.InstallationPath), this.InstallationPath);
            this.ValidationOutput.Add(validateInstallDestination);

            ValidationResult validateInstallDestinationPath = CommonParameterValidations.VerifyPathLength(this.InstallationPath, CommandConstants.PathMaxLength);
            this.ValidationOutput.Add(validateInstallDestinationPath);

            if (validateInstallDestinationPath.IsSuccessful)
            {
                // Validate the install drive
                string driveName = Path.GetPathRoot(this.InstallationPath);

                // The else branch runs when the drive exists but also when the required check
                // failed, so the disk-space check can be added for a destination already reported
                // as missing.
                if (validateInstallDestination.IsSuccessful && !Directory.Exists(driveName))
                {
                    ValidationResult validateInstallDestinationResult =
                        new ValidationResult(ValidationStatusCode.PathDoesNotExist, CommonStrings.InstallDestinationDriveDoesNotExistMessage.FormatString(driveName));
                    this.ValidationOutput.Add(validateInstallDestinationResult);
                }

                else
                {
                    ValidationResult minDiskSpaceValidation = CommonParameterValidations.VerifyMinimumDiskSpaceRequirement(this.InstallationPath);
                    this.ValidationOutput.Add(minDiskSpaceValidation);
                }
            }

            ValidationResult hostValidation = ParameterValidationHelper.VerifyRequiredParameter(
                this.GetMemberName(x => x.VirtualApplianceManagementInterfaceHost), this.VirtualApplianceManagementInterfaceHost);
            this.ValidationOutput.Add(hostValidation);

            ValidationResult thumbprintValidation = ParameterValidationHelper.VerifyRequiredParameter(
                this.GetMemberName(x => x.VirtualApplianceManagementInterfaceThumbprint), this.VirtualApplianceManagementInterfaceThumbprint);
            this.ValidationOutput.Add(thumbprintValidation);

            // The connection trust check needs both values, so it is skipped when either the host
            // or the thumbprint failed its required check.
            if (hostValidation.IsSuccessful && thumbprintValidation.IsSuccessful)
            {
                this.ValidationOutput.Add(ConnectivityValidationHelper.VerifyConnectionIsTrusted(this.VirtualApplianceManagementInterfaceHost,
                    this.VirtualApplianceManagementInterfaceThumbprint));
            }
        }
    }
}
