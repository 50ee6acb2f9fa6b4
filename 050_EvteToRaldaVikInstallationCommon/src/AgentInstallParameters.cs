/*
 * Collects the settings for installing an agent and validates them before installation. The
 * constructor fills the inherited InstanceNameValues table with 25 fixed key/value pairs and then
 * derives InstanceName from the agent registry path. ExecuteValidation runs the base checks first
 * and then the agent name checks. It then checks that the web endpoint connection is trusted, and
 * finally checks the fields that the chosen AgentType requires. Each check adds a ValidationResult
 * to ValidationOutput instead of throwing, so one failed check does not stop the others. A check
 * that depends on an earlier one is skipped when that earlier result failed.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    using System;

    using EvteTo.RaldaVik.Utilities;

    /// <summary>
    /// The agent installation parameters.
    /// </summary>
    public class AgentInstallParameters : DemAgentCommonInstallParameters
    {
        /// <summary>
        /// Initializes a new instance of the AgentInstallParameters class
        /// </summary>
        public AgentInstallParameters()
        {
            // Runs before SetInstanceName, so the table is already filled when the instance name
            // is derived from the registry path.
            PopulateInstanceIdProdCodeTable();
            this.InstanceName = this.SetInstanceName(CommandConstants.AgentRegistryPath);
        }

        /// <summary>
        /// Gets or sets the agent name.
        /// </summary>
        public string AgentName { get; set; }

        /// <summary>
        /// Gets or sets the agent type.
        /// </summary>
        public string AgentType { get; set; }

        /// <summary>
        /// Gets or sets the vSphere endpoint name.
        /// </summary>
        public string VSphereEndpointName { get; set; }

        /// <summary>
        /// Gets or sets the external platform type.
        /// </summary>
        public string EPIServerType { get; set; }

        /// <summary>
        /// Gets or sets the external workflow host name.
        /// </summary>
        public string EPIServerName { get; set; }

        /// <summary>
        /// Gets or sets the Hyper-V User Name.
        /// </summary>
        public string HyperVUserName { get; set; }

        /// <summary>
        /// Gets or sets the Hyper-V password.
        /// </summary>
        public string HyperVPassword { get; set; }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        public string VDIType { get; set; }

        /// <summary>
        /// Gets or sets the VDI server name.
        /// </summary>
        public string VDIServerName { get; set; }

        /// <summary>
        /// Gets or sets the VDI XenDesktop version.
        /// </summary>
        public string VDIXenDesktopVersion { get; set; }

        /// <summary>
        /// Gets or sets the XenServer User Name.
        /// </summary>
        public string XenUserName { get; set; }

        /// <summary>
        /// Gets or sets the XenServer password.
        /// </summary>
        public string XenPassword { get; set; }

        /// <summary>
        /// Validates the parameters.
        /// </summary>
        protected override void ExecuteValidation()
        {
            // Base checks go first, so their results come before the agent-specific ones in
            // ValidationOutput.
            base.ExecuteValidation();

            // The result is recorded whether or not it passes, so a missing name shows up in the
            // output.
            ValidationResult agentNameValidation = ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.AgentName), this.AgentName);
            this.ValidationOutput.Add(agentNameValidation);

            // Everything inside reads AgentName.Length and formats AgentName, so it runs only
            // after the required-parameter check has passed.
            if (agentNameValidation.IsSuccessful)
            {
                // This formatted name is both the length budget used below and the service name
                // whose existence is checked.
                string serviceDisplayName = CommandConstants.AgentServiceNameTemplate.FormatString(AgentName);

                // the service name must not exceed the Windows service name length limit
                int maxAgentNameLength = CommandConstants.WindowsServiceNameMaxLength - serviceDisplayName.Length + this.AgentName.Length;
                // The limit subtracts only the template's fixed text from the service name limit.
                // For example, with a limit of 256 and a template that adds 10 characters, the
                // name "Agent1" gives 256 - 16 + 6 = 250 characters allowed for the name.
                this.ValidationOutput.Add(CommonParameterValidations.VerifyDemAgentName(this.AgentName, maxAgentNameLength));
                // Rejects installation when a Windows service with the formatted name is already
                // present.
                this.ValidationOutput.Add(CommonParameterValidations.VerifyWindowsServiceDoesNotExist(serviceDisplayName));
            }

            // The trust check is skipped when no web address was given or when ValidationMode is
            // set.
            if (!string.IsNullOrEmpty(this.RaldaVikWebAddress) && !this.ValidationMode)
            {
                // Validate that the connection to the web endpoint is trusted
                string webEndpoint = CommandConstants.ModelManagerWebServiceUrlTemplate.FormatString(this.RaldaVikWebAddress, this.HttpsPort);
                // The endpoint is built from the web address and HttpsPort, so the port setting
                // affects which endpoint is checked.
                ValidationResult connectivityValidation = ConnectivityValidationHelper.VerifyConnectionIsTrusted(webEndpoint);
                // A success is passed through unchanged. A failure keeps its status code and
                // technical information, but its message is wrapped in the repository connectivity
                // message.
                ValidationResult connectivityValidationSourceCode = connectivityValidation.IsSuccessful ?
                    connectivityValidation :
                    new ValidationResult(connectivityValidation.StatusCode, CommonStrings.RepositoryConnectivityValidationFailedMessage.FormatString(connectivityValidation.Message), connectivityValidation.TechnicalInformation);

                this.ValidationOutput.Add(connectivityValidationSourceCode);
            }

            // Type-specific checks run last and are not skipped when earlier checks fail.
            this.ValidateTypeSpecificParameters();
        }

        /// <summary>
        /// Validates type specific parameters
        /// </summary>
        private void ValidateTypeSpecificParameters()
        {
            // AgentType is checked for presence first; parsing is attempted only after both this
            // check and the enum check pass.
            ValidationResult agentTypeValidation = ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.AgentType), this.AgentType);
            this.ValidationOutput.Add(agentTypeValidation);

            if (agentTypeValidation.IsSuccessful)
            {
                // Confirms the text names a member of the AgentType enum before Enum.Parse is
                // called, so the parse below does not throw on an unknown name.
                ValidationResult agentTypeEnumValueValidation = ParameterValidationHelper.VerifyEnumValue(typeof(AgentType), this.AgentType, this.GetMemberName(x => x.AgentType));
                this.ValidationOutput.Add(agentTypeEnumValueValidation);

                if (agentTypeEnumValueValidation.IsSuccessful)
                {
                    // The parse ignores case, so for example "vsphere" and "VSphere" select the
                    // same branch.
                    AgentType agentType = (AgentType)Enum.Parse(typeof(AgentType), this.AgentType, true);
                    // Each branch adds one required-parameter result for every field its type
                    // needs. A value with no case here adds no further results.
                    switch (agentType)
                    {
                        case EvteTo.RaldaVik.Installation.Common.AgentType.VSphere:
                            // A vSphere agent needs only an endpoint name.
                            this.ValidationOutput.Add(ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.VSphereEndpointName), this.VSphereEndpointName));

                            return;
                        case EvteTo.RaldaVik.Installation.Common.AgentType.EPIPowerShell:
                            // An EPIPowerShell agent needs both the external platform type and the
                            // host name.
                            this.ValidationOutput.Add(ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.EPIServerType), this.EPIServerType));
                            this.ValidationOutput.Add(ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.EPIServerName), this.EPIServerName));

                            return;
                        case EvteTo.RaldaVik.Installation.Common.AgentType.VDIPowerShell:
                            // A VDIPowerShell agent needs three values: the type, the server name
                            // and the XenDesktop version.
                            this.ValidationOutput.Add(ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.VDIType), this.VDIType));
                            this.ValidationOutput.Add(ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.VDIServerName), this.VDIServerName));
                            this.ValidationOutput.Add(ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.VDIXenDesktopVersion), this.VDIXenDesktopVersion));

                            return;
                        case EvteTo.RaldaVik.Installation.Common.AgentType.Xen:
                            // A Xen agent needs both credentials; each missing one is reported as
                            // its own result.
                            this.ValidationOutput.Add(ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.XenUserName), this.XenUserName));
                            this.ValidationOutput.Add(ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.XenPassword), this.XenPassword));

                            return;
                        case EvteTo.RaldaVik.Installation.Common.AgentType.HyperV:
                            // A Hyper-V agent needs both credentials. The break here has the same
                            // effect as return in the other branches, since nothing follows the
                            // switch.
                            this.ValidationOutput.Add(ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.HyperVUserName), this.HyperVUserName));
                            this.ValidationOutput.Add(ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.HyperVPassword), this.HyperVPassword));

                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Adds fixed instance keys numbered 01 to 25, each mapped to its own GUID string.
        /// </summary>
        private void PopulateInstanceIdProdCodeTable()
        {
            this.InstanceNameValues.Add("VrmAgentInstanceId01", "EB6F4399-88D9-4CCE-A873-6DFC3FD9441D");
            this.InstanceNameValues.Add("VrmAgentInstanceId02", "72824E4C-33A2-4490-A39D-F541B63D3CA6");
            this.InstanceNameValues.Add("VrmAgentInstanceId03", "BD9FF217-E214-4C87-A0EC-A8736AF415F3");
            this.InstanceNameValues.Add("VrmAgentInstanceId04", "6DD613F7-C94A-4FA4-858E-8D50CF288A98");
            this.InstanceNameValues.Add("VrmAgentInstanceId05", "29B64C2F-DBEF-4A77-94AD-5524320CB140");
            this.InstanceNameValues.Add("VrmAgentInstanceId06", "997CA7C1-8AF6-412A-B6DE-39281235C645");
            this.InstanceNameValues.Add("VrmAgentInstanceId07", "72BC651E-5BFD-43C5-A91B-DFE805A3E16D");
            this.InstanceNameValues.Add("VrmAgentInstanceId08", "F85E0014-345D-4310-AFFE-2144F8507D58");
            this.InstanceNameValues.Add("VrmAgentInstanceId09", "6BAEEE7A-460B-4E6A-A30B-F25A4CC69102");
            this.InstanceNameValues.Add("VrmAgentInstanceId10", "06F673BB-F2F1-4B2B-8656-A2C389DA4725");
            this.InstanceNameValues.Add("VrmAgentInstanceId11", "97266818-B728-439C-9446-5DE08A146187");
            this.InstanceNameValues.Add("VrmAgentInstanceId12", "B170D6A2-32FF-4965-A58F-BC9C85DA0C8F");
            this.InstanceNameValues.Add("VrmAgentInstanceId13", "894D4ABC-8681-40F4-8B44-53E3CFFF949C");
            this.InstanceNameValues.Add("VrmAgentInstanceId14", "81927DDA-2201-444D-84CB-DEFAD215805B");
            this.InstanceNameValues.Add("VrmAgentInstanceId15", "2687D551-2FF7-4AB2-A252-09BAB21FB0CF");
            this.InstanceNameValues.Add("VrmAgentInstanceId16", "C459DA6F-9F15-4162-9CAE-C979A5F8C26F");
            this.InstanceNameValues.Add("VrmAgentInstanceId17", "C901F072-09D2-466E-848A-435B1EFFEBF8");
            this.InstanceNameValues.Add("VrmAgentInstanceId18", "BF080DE9-1F96-4570-9309-09DF0CF3E147");
            this.InstanceNameValues.Add("VrmAgentInstanceId19", "1099B7F1-6D4F-49FE-B170-0AFB2FBEE2F4");
            this.InstanceNameValues.Add("VrmAgentInstanceId20", "1AEE7F1A-852C-42A6-A819-5C0C9704FB6C");
            this.InstanceNameValues.Add("VrmAgentInstanceId21", "25B9A5CD-1C02-4529-B65B-96BD84FFC27B");
            this.InstanceNameValues.Add("VrmAgentInstanceId22", "CC17CC21-452E-4EF7-9CDA-19C11A0DC5EE");
            this.InstanceNameValues.Add("VrmAgentInstanceId23", "DFB287E5-D7F0-4E82-BAB6-F49EAA070F87");
            this.InstanceNameValues.Add("VrmAgentInstanceId24", "5368931F-0B3A-4249-BD82-39599D0E4DE4");
            this.InstanceNameValues.Add("VrmAgentInstanceId25", "64945B12-84BB-40BB-9864-20C45A4F73D0");
        }
    }
}
