namespace WellaNor.Common.ActiveDirectory
{
  /// <summary>
  /// LDAP filter formats for the global catalog searches in Helpers; {0} is the escaped name.
  /// </summary>
  internal static class Filters
  {
    public const string ComputerAccount = "(&(objectcategory=computer)(objectclass=computer)(cn={0}))";
    public const string User = "(&(samAccountType=805306368)(samAccountName={0}))";
    public const string Group = "(&(objectCategory=group)(samAccountName={0}))";
    public const string UserOrGroup = "(|(&(samAccountType=805306368)(samAccountName={0}))(&(objectCategory=group)(samAccountName={0})))";
    public const string UserByEmail = "(&(samAccountType=805306368)(mail={0}))";
  }
}
