using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Security.Principal;
using System.Text;
using ActiveDir = System.DirectoryServices.ActiveDirectory;
using WellaNor.Common.ActiveDirectory.AdObjects;
using WellaNor.Common.BaseModel;

namespace WellaNor.Common.ActiveDirectory
{
  public class Users
  {
    /// <summary>
    /// Same escaping as in Helpers: filter-special characters become a backslash plus two hex
    /// digits, and null stays null.
    /// </summary>
    private static string EscapeLdapFilterValue(string value)
    {
      if (value == null)
      {
        return null;
      }
      StringBuilder escaped = new StringBuilder(value.Length);
      foreach (char c in value)
      {
        switch (c)
        {
          case '\\': escaped.Append("\\5c"); break;
          case '*': escaped.Append("\\2a"); break;
          case '(': escaped.Append("\\28"); break;
          case ')': escaped.Append("\\29"); break;
          case '\0': escaped.Append("\\00"); break;
          default: escaped.Append(c); break;
        }
      }
      return escaped.ToString();
    }
    public static bool Verify(
      Credentials credentials,
      string name)
    {
      // Searches the current forest's global catalogs. A user that is found but cannot be bound
      // with these credentials causes an ApplicationException rather than a false result.
      DirectoryEntry entry = Helpers.GetLdapObject(credentials,
        ActiveDirectoryTypes.User,
        name,
        null);

      if (entry == null)
      {
        return false;
      }
      return true;
    }

    public static bool VerifyUserOrGroup(
      Credentials credentials,
      string name)
    {
      DirectoryEntry entry = Helpers.GetLdapObject(credentials,
        ActiveDirectoryTypes.UserOrGroup,
        name,
        null);

      if (entry == null)
      {
        return false;
      }
      return true;
    }

    public static DirectoryEntry GetDirectoryEntry(Credentials credentials, string userName)
    {
      return Helpers.GetLdapObject(credentials, ActiveDirectoryTypes.User, userName, null);
    }

    public static DirectoryEntry GetDirectoryEntryForUserOrGroup(Credentials credentials, string name)
    {
      return Helpers.GetLdapObject(credentials, ActiveDirectoryTypes.UserOrGroup, name, null);
    }

    public static List<AdUser> GetUsersByEmail(string email, string domain)
    {
      return GetUsers(ActiveDirectoryTypes.UserEmail, email, domain);
    }

    public static List<AdUser> GetUsersByName(string userName, string domain)
    {
      return GetUsers(ActiveDirectoryTypes.User, userName, domain);
    }

    /// <summary>
    /// Always returns a list, never null: no domain, no match or a failed search all give an empty
    /// list. Each hit is wrapped in an AdUser.
    /// </summary>
    private static List<AdUser> GetUsers(ActiveDirectoryTypes adType, string name, string domain)
    {
      List<AdUser> users = new List<AdUser>();
      using (SearchResultCollection results = Helpers.FindResults(adType, name, domain))
      {
        if (results == null || results.Count == 0)
        {
          return users;
        }
        foreach (SearchResult result in results)
        {
          users.Add(new AdUser(result));
        }

      }
      return users;
    }


    /// <summary>
    /// Search for AD users in each of the given domains. Each domain holding a matching user is added to the result once per match.
    /// </summary>
    /// <param name="username"></param>
    /// <param name="domains"></param>
    /// <param name="validateAccount">Whether the resulting accounts must resolve to a Windows account to be counted</param>
    /// <returns></returns>
    public static List<string> SearchForADUsersAndValidateAccount(string username, List<string> domains, bool validateAccount)
    {
      List<string> outputUsers = new List<string>();
      // A null or empty domain list gives an empty result without any directory access.
      if (domains != null && 0 < domains.Count)
      {
        foreach (string domain in domains)
        {
          try
          {
            using (DirectorySearcher search = new DirectorySearcher(new DirectoryEntry(string.Format("LDAP://{0}", domain))))
            {
              // Matches entries with the fixed samAccountType value and the escaped account name.
              search.Filter = string.Format("(&(samAccountType=805306368)(samAccountName={0}))", EscapeLdapFilterValue(username));

              //only 25 results are enough, we don't want an overload
              search.SizeLimit = 25;
              SearchResultCollection results = search.FindAll();
              foreach (SearchResult result in results)
              {
                using (DirectoryEntry entry = result.GetDirectoryEntry())
                {
                  if (validateAccount)
                  {
                    // With validation on, the account's SID bytes are translated to an NTAccount.
                    // A SID that cannot be mapped makes Translate throw, and the catch below then
                    // drops the rest of that domain's results.
                    SecurityIdentifier secId = new SecurityIdentifier((byte[])entry.Properties["objectSid"].Value, 0);

                    if (null != secId)
                    {
                      NTAccount acct = (NTAccount)secId.Translate(typeof(NTAccount));
                      if (null != acct)
                      {
                        // The domain is added once for each matching entry, so the same domain can
                        // appear more than once.
                        outputUsers.Add(domain);
                      }
                    }
                  }
                  else
                  {
                    outputUsers.Add(domain);
                  }
                }
              }
            }
          }
          catch (Exception ex)
          {
            Console.WriteLine(string.Format("Ex : " + ex.Message));
          }
        }
      }
      return outputUsers;
    }

    public static bool ValidateUserIsMemberOfOU(string group, string domainName, string samAccountName)
    {
      bool isMember = false;
      string lookFor = string.Format("LDAP://{0}", domainName);
      // Any error in these searches propagates to the caller, because nothing here catches it.
      using (DirectorySearcher search = new DirectorySearcher(new DirectoryEntry(lookFor)))
      {
        // Only the first entry named OU=group anywhere under the domain is used; if none is found,
        // the result stays false.
        search.Filter = "(OU=" + EscapeLdapFilterValue(group) + ")";
        SearchResult result = search.FindOne();
        if (result != null && result.GetDirectoryEntry() != null)
        {
          // The account search is rooted at that OU, so the account counts as a member only if it
          // is found inside that OU's part of the tree.
          using (DirectorySearcher ouSearch = new DirectorySearcher(result.GetDirectoryEntry()))
          {
            ouSearch.Filter = string.Format("(&(samAccountType=805306368)(samAccountName={0}))", EscapeLdapFilterValue(samAccountName));
            SearchResult user = ouSearch.FindOne();
            // The returned name is compared with the requested one without regard to case, so
            // "JDoe" matches "jdoe".
            if (user != null && user.GetDirectoryEntry() != null && string.Equals((string)user.GetDirectoryEntry().Properties["samAccountName"].Value, samAccountName, StringComparison.OrdinalIgnoreCase))
            {
              isMember = true;
            }
          }
        }
      }

      return isMember;
    }
  }
}
