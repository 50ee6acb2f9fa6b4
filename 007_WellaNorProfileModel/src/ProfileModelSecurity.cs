/*
 * Defines one constant holding the role name used for profile users.
 */
#pragma warning disable 1591

namespace WellaNor.ProfileModel
{    
    
    public static class ProfileModelSecurity
    {

        public const string ProfileUserRoleName = "Profile User";}
}
#pragma warning restore 1591
