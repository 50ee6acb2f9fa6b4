
/*
 * Holds the display names of five roles as plain strings. Any check against them depends on
 * spacing and capitalisation matching character for character.
 */
namespace WellaNor.AmazonWSModel {
    public static class AmazonWSModelSecurity {
        public const string FullAccessAdministratorRoleName = "Full Access Administrator";
        public const string EnterpriseAdministratorRoleName = "Enterprise Administrator";
        public const string GroupAdministratorRoleName = "Group Administrator";
        public const string SupportUserRoleName = "Support User";
        public const string BasicUserRoleName = "Basic User";
    }
}
