/*
 * Copies the path and four directory attributes of one search result into read-only properties.
 * Each attribute takes its first value, or null when the attribute is missing or empty.
 */
using System.DirectoryServices;

namespace WellaNor.Common.ActiveDirectory.AdObjects
{
  /// <summary>
  /// A user found in the global catalog (see Users.GetUsersByName / GetUsersByEmail).
  /// </summary>
  public class AdUser
  {
    public AdUser(SearchResult result)
    {
      Path = result.Path;
      UserName = GetProperty(result, "samAccountName");
      DisplayName = GetProperty(result, "displayName");
      Email = GetProperty(result, "mail");
      DistinguishedName = GetProperty(result, "distinguishedName");
    }

    public string Path { get; private set; }
    public string UserName { get; private set; }
    public string DisplayName { get; private set; }
    public string Email { get; private set; }
    public string DistinguishedName { get; private set; }

    private static string GetProperty(SearchResult result, string name)
    {
      ResultPropertyValueCollection values = result.Properties[name];
      // Only the first value of a multi-valued attribute is kept, and a value that is not a string
      // becomes null because of the "as" cast.
      return values != null && values.Count > 0 ? values[0] as string : null;
    }
  }
}
