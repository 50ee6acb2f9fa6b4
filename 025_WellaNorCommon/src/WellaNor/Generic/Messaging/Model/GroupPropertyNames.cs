/*
 * Lists the attribute names for group properties as compile-time constants.
 */
namespace WellaNor.Generic.Messaging.Model
{
    public class GroupPropertyNames
    {
        /// <summary>
        /// Same text as the GroupName constants in the host, reservation and blueprint name
        /// classes, so all of them refer to one attribute name.
        /// </summary>
        public const string Name = "ProvisioningGroup";
        public const string Description = "Description";
        public const string ManagerEmail = "ManagerEmail";
        public const string MachinePrefix = "MachinePrefix";
        public const string AciveDirContainer = "ActiveDirContainer";
        public const string ManagerRoleUsers = "ManagerRoleUsers";
        public const string SupportRoleUsers = "SupportRoleUsers";
        public const string UserRoleUsers = "UserRoleUsers";
    }
}
