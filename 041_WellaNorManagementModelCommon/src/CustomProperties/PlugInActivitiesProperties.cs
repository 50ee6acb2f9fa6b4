namespace WellaNor.ManagementModel.Common.CustomProperties
{
    /// <summary>
    /// Property names that are used in conjunction with the
    /// PlugIn Activities
    /// </summary>
    public class PlugInActivitiesProperties
    {
        /// <summary>
        /// Holds the reservation manager
        /// </summary>
        public const string UserManager = "UserManager";

        /// <summary>
        /// Holds the location of the reservation 
        /// </summary>
        public const string UserLocation = "UserLocation";

        /// <summary>
        /// Holds the reservation email
        /// </summary>
        public const string UserName = "UserName";

        /// <summary>
        /// Holds the reservation RM email  
        /// </summary>
        public const string GroupAdministratorEmail = "GroupAdministratorEmail";

        /// <summary>
        /// Holds the virtual machine that an operation was done on
        /// </summary>
        public const string VirtualMachine = "VirtualMachine";

        /// <summary>
        /// Holds the virtual machine name that an operation was done on
        /// </summary>
        public const string VirtualMachineName = "VirtualMachineName";

        /// <summary>
        /// Holds the data context
        /// </summary>
        public const string DataContext = "DataContext";

        /// <summary>
        /// Holds the template prefix for the created machine
        /// </summary>
        public const string TemplatePrefix = "TemplatePrefix";

        /// <summary>
        /// Holds custom arguments
        /// </summary>
        public const string Arguments = "Arguments";
    }
}
