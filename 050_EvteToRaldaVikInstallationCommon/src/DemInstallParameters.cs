/*
 * Validates the settings for installing one DEM instance and adds each result to ValidationOutput.
 * The constructor fills InstanceNameValues with a fixed table of instance names and then picks a
 * default instance name using the DEM registry path. ExecuteValidation runs the base checks first,
 * then checks the DEM name and role, the web credentials and the VRA address. Outside validation
 * mode it also makes live connections: one to the web service using those credentials, and one to
 * the VRA endpoint against a certificate thumbprint. It rewords failed connection results so the
 * message shows which endpoint failed.
 */
using EvteTo.RaldaVik.Utilities;

namespace EvteTo.RaldaVik.Installation.Common
{
    public class DemInstallParameters : DemAgentCommonInstallParameters
    {
        public DemInstallParameters()
        {
            // DemDescription is never checked during validation and starts as an empty string
            // rather than null.
            DemDescription = string.Empty;
            // The table is filled before SetInstanceName is called in the next step.
            this.PopulateInstanceIdProdCodeTable();

            // set the default instance name to the first one that is available
            this.InstanceName = this.SetInstanceName(CommandConstants.DemRegistryPath);
        }

        public string DemRole { get; set; }

        public string DemName { get; set; }

        public string DemDescription { get; set; }

        public string WebUserName { get; set; }

        public string WebUserPassword { get; set; }

        public string VraAddress { get; set; }

        public string VraWebCertificateThumbprint { get; set; }

#pragma warning disable 618

        protected override void ExecuteValidation()
        {
            base.ExecuteValidation();

            ValidationResult VerifyDemName = ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.DemName), this.DemName);
            this.ValidationOutput.Add(VerifyDemName);
            if (VerifyDemName.IsSuccessful)
            {
                // The service name combines the role and the name, so the length of the whole
                // string, not just of the name, decides whether it fits the Windows service name
                // limit.
                string serviceName = CommandConstants.DemServiceNameTemplate.FormatString(this.DemRole, this.DemName);
                // The name may use whatever the limit leaves after the template's fixed text and
                // the role. Example: with a limit of 80, and a 30-character service name built
                // from a 10-character DemName, the rest takes 20 characters, so DemName may be up
                // to 80 - 30 + 10 = 60 characters.
                int maxCharacters = CommandConstants.WindowsServiceNameMaxLength - serviceName.Length + this.DemName.Length;
                this.ValidationOutput.Add(CommonParameterValidations.VerifyDemAgentName(this.DemName, maxCharacters));
                this.ValidationOutput.Add(CommonParameterValidations.VerifyWindowsServiceDoesNotExist(serviceName));
            }

            ValidationResult VerifyDemRole = ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.DemRole), this.DemRole);
            this.ValidationOutput.Add(VerifyDemRole);
            if (VerifyDemRole.IsSuccessful)
            {
                this.ValidationOutput.Add(CommonParameterValidations.VerifyDemRole(this.DemRole));
            }

            ValidationResult VerifyWebUserName = ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.WebUserName), this.WebUserName);
            this.ValidationOutput.Add(VerifyWebUserName);

            ValidationResult VerifyWebUserPassword = ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.WebUserPassword), this.WebUserPassword);
            this.ValidationOutput.Add(VerifyWebUserPassword);

            // The live connection check needs both credentials and a web address, and it is
            // skipped in validation mode. RaldaVikWebAddress is only tested for being non-empty here,
            // not whether it is a well-formed address.
            if (!string.IsNullOrEmpty(this.RaldaVikWebAddress) && VerifyWebUserName.IsSuccessful && VerifyWebUserPassword.IsSuccessful && !this.ValidationMode)
            {
                // Builds the web service URL from the web address and HttpsPort, and connects with
                // the given user's credentials instead of a certificate thumbprint, which is
                // passed as null.
                string epMsUrl = CommandConstants.ModelManagerWebServiceUrlTemplate.FormatString(this.RaldaVikWebAddress, this.HttpsPort);
                var credentialCache = CommonParameterValidations.BuildCredentials(epMsUrl, this.WebUserName, this.WebUserPassword);

                var result = ConnectivityValidationHelper.VerifyConnectionIsTrusted(epMsUrl, null, credentialCache);
                // A failure keeps its status code and technical details, but its message is
                // wrapped in the repository connectivity text; a success is added unchanged.
                var updatedValidationresult = result.IsSuccessful ? result : new ValidationResult(result.StatusCode, CommonStrings.RepositoryConnectivityValidationFailedMessage.FormatString(result.Message), result.TechnicalInformation);
                this.ValidationOutput.Add(updatedValidationresult);
            }

            ValidationResult VerifyVraAddress = ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.VraAddress), this.VraAddress);
            this.ValidationOutput.Add(VerifyVraAddress);

            if (VerifyVraAddress.IsSuccessful)
            {
                // Starts as Success so that one VRA result is always added at the end; when the
                // thumbprint is missing, this Success sits beside the missing-thumbprint failure.
                ValidationResult verifyVaCertificateThumbprintResult = ValidationResult.Success;

                // Validation mode only needs the VRA host name to resolve; no connection is made
                // and no thumbprint is required.
                if (this.ValidationMode)
                {
                    verifyVaCertificateThumbprintResult = ConnectivityValidationHelper.VerifyHostNameCanBeResolved(this.VraAddress);
                }
                else
                {
                    ValidationResult verifyVraWebCertificateThumbprint = ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.VraWebCertificateThumbprint), this.VraWebCertificateThumbprint);
                    this.ValidationOutput.Add(verifyVraWebCertificateThumbprint);

                    if (verifyVraWebCertificateThumbprint.IsSuccessful)
                    {
                        string endpointUrl = CommandConstants.HttpsApacheHostWithPort.FormatString(this.VraAddress);

                        // The connection to the VRA endpoint is checked against the given
                        // thumbprint, and a failure is reworded with the virtual appliance text in
                        // the same way as the repository check above.
                        var result = ConnectivityValidationHelper.VerifyConnectionIsTrusted(endpointUrl, this.VraWebCertificateThumbprint);
                        verifyVaCertificateThumbprintResult = result.IsSuccessful ? result : new ValidationResult(result.StatusCode, CommonStrings.VirtualApplianceConnectivityValidationFailedMessage.FormatString(result.Message), result.TechnicalInformation);
                    }
                }

                this.ValidationOutput.Add(verifyVaCertificateThumbprintResult);
            }
        }

#pragma warning restore 618 

        /// <summary>
        /// Adds 25 fixed entries, each pairing one of the names DemInstanceId01 to DemInstanceId25
        /// with a GUID string; it runs once, from the constructor.
        /// </summary>
        private void PopulateInstanceIdProdCodeTable()
        {            
            InstanceNameValues.Add("DemInstanceId01", "BFEF7961-D090-401E-B123-10D426AAD99E");
            InstanceNameValues.Add("DemInstanceId02", "60048DB8-8063-45B1-BC98-1BA736631A32");
            InstanceNameValues.Add("DemInstanceId03", "859CF89F-D3A4-4045-A17B-33033B3BABEF");
            InstanceNameValues.Add("DemInstanceId04", "EA592D6B-8A89-4051-9B48-7B26A9E9C1ED");
            InstanceNameValues.Add("DemInstanceId05", "B693137D-BB98-407B-A46D-94D833DBA5CF");
            InstanceNameValues.Add("DemInstanceId06", "394C23C0-F30C-4A70-A8AC-A29234BC2696");
            InstanceNameValues.Add("DemInstanceId07", "4AD3F77A-03DF-4C9B-8813-DDD965378236");
            InstanceNameValues.Add("DemInstanceId08", "E2339E5E-E46C-40F5-A08B-7969D3E1DCC3");
            InstanceNameValues.Add("DemInstanceId09", "4B0C6F00-22D9-43DA-AD2F-13195E03048C");
            InstanceNameValues.Add("DemInstanceId10", "E6D5405E-3C33-42B9-866D-EB5BDCEA9CF1");
            InstanceNameValues.Add("DemInstanceId11", "4F429B12-8817-4364-A952-E9228C4533CD");
            InstanceNameValues.Add("DemInstanceId12", "91D55C48-B671-4228-8F97-D0D3CD996A6C");
            InstanceNameValues.Add("DemInstanceId13", "BB8DE170-3045-4D13-BA20-F9B55491C673");
            InstanceNameValues.Add("DemInstanceId14", "F7B79E29-569E-40D4-8733-5FC131738039");
            InstanceNameValues.Add("DemInstanceId15", "FEE40FC8-8A05-4B85-A54A-6AC9E32EE490");
            InstanceNameValues.Add("DemInstanceId16", "8E56EBA6-C348-4DAE-82A9-7DAD24F42827");
            InstanceNameValues.Add("DemInstanceId17", "6C21A1ED-1392-488C-9472-6BA710EC675F");
            InstanceNameValues.Add("DemInstanceId18", "3B4C248F-A68E-4347-9DB3-FBE9C6597AA2");
            InstanceNameValues.Add("DemInstanceId19", "9F07E786-5B10-436D-A59D-D468FA822CAA");
            InstanceNameValues.Add("DemInstanceId20", "372140A0-400D-46A1-8E79-8EF2D939004C");
            InstanceNameValues.Add("DemInstanceId21", "54901B23-5A46-4460-93FB-AABEF1E7F80D");
            InstanceNameValues.Add("DemInstanceId22", "4198BEBB-D70F-4D58-AD8D-2F8499524C3D");
            InstanceNameValues.Add("DemInstanceId23", "E2E6CFC1-85D6-4DC9-ACF9-21C95AB58500");
            InstanceNameValues.Add("DemInstanceId24", "F32846B5-AE97-4292-8E00-2827BABAF8E0");
            InstanceNameValues.Add("DemInstanceId25", "04B52137-1739-45F2-8031-2B39C8ECF0A7");
        }
    }
}
