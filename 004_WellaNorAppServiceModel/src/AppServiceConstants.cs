namespace WellaNor.AppServiceModel
{
    /// <summary>
    /// Constants specific to App Services.
    /// </summary>
    public static class AppServiceConstants
    {
        #region Constants
        /// <summary>
        /// Operation name for provisioning a new machine for the app service.
        /// </summary>
        public const string ProvisionNewComponentMachineOperationName = "ProvisionNewComponentMachine";

        /// <summary>
        /// Operation name for dispose a machine for the app service.
        /// </summary>
        public const string RemoveComponentMachineOperationName = "RemoveComponentMachines";

        
        /// <summary>
        /// Property on app service that specifies how many seconds until a provision/configuration operation during 
        /// an AddComponent or ProvisionComponents is considered to have failed.
        /// </summary>
        public const string AppServiceProvisionTimeoutPropertyName = "MultiMachine.Provision.TimeoutInSeconds";

        /// <summary>
        /// Property on app service that is set to $true when a new component machine is added.
        /// 
        /// Used internally to proceed for new ASMs.
        /// </summary>
        public const string AppServiceComponentWasAddedPropertyName = "MultiMachine.Component.Added";

        /// <summary>
        /// Indicate that the app service is susceptible to email notification on component machine events
        /// </summary>
        /// <remarks>
        /// Associated with a component machine.
        /// </remarks>
        public const string AppServiceComponentsEmailEnable = "MultiMachine.ComponentsEmail.Enabled";

        /// <summary>
        /// Used internally to detect if an ASM is waiting for dependent machines to proceed.
        /// </summary>
        public const string AppServiceWaiting = "__MultiMachine.Waiting";
        
        /// <summary>
        /// The default timeout for an App Service is 1800 seconds (30 minutes).
        /// </summary>
        public const int DefaultAppServiceTimeoutInSeconds = 1800;

        /// <summary>
        /// Custom properties associated with master machine for script execution may not contain forward slashes,
        /// alphanumeric, hypen (-) and dot (.) are the only allowed characters.
        /// 
        /// Some scripts need to pass information about the master machine to the component machines they provision.  Custom
        /// property names may not contain slashes, so the form ASCT-MachineId.PropertyName is used instead.
        ///
        /// Note that ASCT properties are only passed to one level down, so if a machine is NOT part of the ASM Component machine group, it will
        /// not be available in its custom property arrays.
        /// </summary>
        public const string AppServiceComponentCustomPropertyNamePrefix = "ASCT-";
        
        /// <summary>
        /// Properties associated with the master machine are passed to component machines, format is: ASCT-MachineId.PropertyName.
        /// </summary>
        public const string AppServiceComponentCustomPropertyNameFormatString = "ASCT-{0}.{1}";

        /// <summary>Powershell Prefix.</summary>
        public const string AppServiceScriptPowerShellPrefix = "S:";

        /// <summary>DEM Workflow Prefix.</summary>
        public const string AppServiceScriptDEMWorkflowPrefix = "W:";

        /// <summary> Workflow File Id.</summary>
        public const int AppServiceScriptWorkflowFileId = -1;

        /// <summary>App Service machine workflow argument name.</summary>
        public const string AppServiceMasterMachineWorkflowArgumentName = "MasterMachine";

        /// <summary> Default timeout on waiting for component machines to appear in the output.</summary>
        public const int AppServiceWaitComponentsTimeoutMinutes = 10;
        #endregion
    }
}
