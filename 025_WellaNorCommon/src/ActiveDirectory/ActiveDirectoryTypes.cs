/*
 * Lists the kinds of directory object that the lookup helpers can search for.
 */
namespace WellaNor.Common.ActiveDirectory
{
    public enum ActiveDirectoryTypes
    {
        ComputerAccount,
        User,
        Group,
        UserOrGroup,
        OrganizationalUnit,
        UserEmail
    }
}
