/*
 * Checks whether a computer account exists by running a computer filter against each global
 * catalog of the current forest in turn, and stops at the first catalog that returns an entry with
 * properties. Errors from a single catalog are logged and skipped.
 */
using System;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Text;
using WellaNor.Common.Tracking;

namespace WellaNor.Common.ActiveDirectory
{
  public class Verify
  {
    /// <summary>
    /// Validates the Computer Account exists on any of the global catalogs
    /// </summary>
    /// <param name="machineName">Machine Name</param>
    /// <returns></returns>
    public static bool ComputerAccount(string machineName)
    {
      string ldapFilter = GetComputerFilter(machineName);
      return DoesLdapFilterProduceResult(ldapFilter);
    }

    public static string GetComputerFilter(string machineName)
    {
      // For example, "PC01" gives "(&(objectcategory=computer)(objectclass=computer)(cn=PC01))",
      // with filter characters in the name escaped first.
      return string.Format("(&(objectcategory=computer)(objectclass=computer)(cn={0}))",EscapeLdapFilterValue(machineName));
    }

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

    /// <summary>
    /// Unlike Helpers, this does not try the nearest catalog first. It walks every catalog,
    /// disposing each one, and returns false only after all of them have failed or found nothing.
    /// </summary>
    public static bool DoesLdapFilterProduceResult(string distinguishNameFilter)
    {
      GlobalCatalogCollection coll = Forest.GetCurrentForest().GlobalCatalogs;
      foreach (GlobalCatalog globalCatalog in coll)
      {
        using (globalCatalog)
        {
          DirectorySearcher ds;

          try
          {
            using (ds = globalCatalog.GetDirectorySearcher())
            {
              ds.Filter = distinguishNameFilter;
              SearchResult result = ds.FindOne();
              if (result != null)
              {
                if (result.Properties.Count > 0)
                {
                  return true;
                }
              }
            }
          }
          catch(Exception ex)
          {
            // The catalog name is logged so that a failing server can be identified, and the loop
            // continues.
            Logs.WriteInfo(string.Format("Error quering current AD GC [{0}] with computer account filter [{1}]: [{2}].", globalCatalog.Name, distinguishNameFilter, ex.ToString()));
          }

        }
      }
      return false;
    }
  }
}
