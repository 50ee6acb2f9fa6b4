using System;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using WellaNor.Common.Tracking;
using WellaNor.Common.BaseModel;

namespace WellaNor.Common.ActiveDirectory
{
  public class Helpers
  {
    /// <summary>
    /// Turns a bare OU name into a relative DN part: null or empty gives the default computers
    /// container, text that already contains "=" is kept as given, and anything else is prefixed,
    /// so "Servers" becomes "ou=Servers".
    /// </summary>
    internal static string ComposeMachineObjectOU(string machineObjectOU)
    {
      if (string.IsNullOrEmpty(machineObjectOU))
      {
        return "cn=computers";
      }
      else if (machineObjectOU.Contains("="))
      {
        return machineObjectOU;
      }
      else
      {
        return "ou=" + machineObjectOU;
      }
    }

    /// <summary>
    /// The "dc=" check ignores case, so a path that already names a domain in any casing is
    /// returned unchanged; otherwise the current domain is appended, e.g. "ou=Servers" in domain
    /// a.b becomes "ou=Servers,dc=a,dc=b".
    /// </summary>
    internal static string AppendCurrentDomainIfNoDomainPresent(string machineObjectOU)
    {
      string ouLowerCase = machineObjectOU.ToLower();
      if (!ouLowerCase.Contains("dc="))
      {
        machineObjectOU = string.Format("{0},{1}", machineObjectOU, GetCurrentDomainAdCompatibleString());
      }
      return machineObjectOU;
    }
    
    /// <summary>
    /// Splits the current domain's dotted name into dc components by replacing each dot, so a.b.c
    /// becomes "dc=a,dc=b,dc=c".
    /// </summary>
    private static string GetCurrentDomainAdCompatibleString()
    {
      string currentDomain = Domain.GetCurrentDomain().Name;
      return "dc=" + currentDomain.Replace(".", ",dc=");
    }

    /// <summary>
    /// Replaces each character that has meaning inside an LDAP filter with a backslash and its two
    /// hex digits, so a name cannot change the filter's structure: "a*b" becomes "a\2ab". Null is
    /// passed through, and string.Format then renders it as an empty value.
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

    /// <summary>
    /// Short method to convert GC Path to ADsPath
    /// </summary>
    /// <param name="fullGcPath">Path starting with GC://</param>
    /// <returns>Path with ADsPath</returns>
    public static string ConvertGC2LdapPrefix(string fullGcPath)
    {
      if (!fullGcPath.ToLower().StartsWith("gc://"))
      {
        return fullGcPath;
      }
      return fullGcPath.Replace("GC://", "LDAP://");
    }

    /// <summary>
    /// Moves the object to a new organizational unit.
    /// </summary>
    /// <param name="adObject">The ad object.</param>
    /// <param name="newOu">The new ou.</param>
    public static void MoveLdapObject(Credentials credentials, DirectoryEntry adObject, string newOu)
    {
      // A null object is ignored silently rather than treated as an error.
      if (adObject == null)
      {
        return;
      }
      // For OrganizationalUnit, GetLdapObject binds directly to newOu as a path and throws an
      // ApplicationException if that entry cannot be read; the credentials are used only for this
      // target entry, not for adObject.
      DirectoryEntry newOuLocation = GetLdapObject(credentials, ActiveDirectoryTypes.OrganizationalUnit, newOu, null);
      if (newOuLocation == null)
      {
        throw(new ApplicationException("MoveLdapObject : New OU Does not exist!"));
      }
      try
      {
        // Any failure during the move surfaces as an ApplicationException whose message names the
        // object and the target OU; the caught exception is not attached to it.
        adObject.MoveTo(newOuLocation);
      }
      catch (Exception ex)
      {
        string message = string.Format("Invalid Credentials to move object {0} to {1}", adObject.Name, newOu);
        throw (new ApplicationException(message));
      }
      // The move is committed only after MoveTo succeeds.
      adObject.CommitChanges();
    }

    /// <summary>
    /// Renames the child object (name only)
    /// </summary>
    /// <param name="adObject">Ad object to rename</param>
    /// <param name="newName">New name for the name</param>
    public static void RenameLdapObject(Credentials credentials, DirectoryEntry adObject, string newName)
    {
      if (adObject == null)
      {
        return;
      }

      // Credentials are applied to the entry itself before renaming; with null credentials the
      // entry keeps whatever binding it already had.
      if(credentials != null)
      {
        adObject.Username = credentials.UserName;
        adObject.Password = credentials.Password;

      }

      try
      {
        // Rename expects a relative name with its attribute, so "pc01" becomes "CN=pc01".
        string newNameCN = string.Format("{0}{1}", "CN=", newName);

        adObject.Rename(newNameCN);
      }
      catch (Exception ex)
      {
        string message = string.Format("Invalid Credentials to move object {0} to {1}", adObject.Name, newName);
        throw (new ApplicationException(message));
      }
      adObject.CommitChanges();
    }

    [Obsolete("Use DoesOjectExist method with specified domain name.")]
    public static bool DoesOjectExist(Credentials credentials,
      ActiveDirectoryTypes adType,
      string name,
      out SearchResult result)
    {
      // The credentials are ignored and no domain is passed, so the search runs against the
      // current forest.
      return DoesOjectExist(adType, name, null, out result);
    }

    /// <summary>
    /// Check Computer Account exists on the current domain by searching the GC.  This does not require the user to have multiple credentials to other domains.
    /// </summary>
    /// <param name="adType"></param>
    /// <param name="name">Name of the object to ensure exists.  If adType is OrganizationalUnit this is the distinguished name of the OU to ensure it exists.</param>
    /// <param name="result"></param>
    /// <returns>true if the object exisits</returns>
    public static bool DoesOjectExist(
      ActiveDirectoryTypes adType,
      string name,
      string domain,
      out SearchResult result)
    {
      // The filter text comes from Filters; for OrganizationalUnit the name is used unescaped as
      // the whole filter, and a type with no case here (UserEmail) leaves the filter null.
      string ldapFilter = null;

      switch (adType)
      {
        case ActiveDirectoryTypes.ComputerAccount:
          ldapFilter = string.Format(Filters.ComputerAccount,EscapeLdapFilterValue(name));
          break;
        case ActiveDirectoryTypes.User:
          ldapFilter = string.Format(Filters.User, EscapeLdapFilterValue(name));
          break;
        case ActiveDirectoryTypes.Group:
          ldapFilter = string.Format(Filters.Group, EscapeLdapFilterValue(name));
          break;
        case ActiveDirectoryTypes.UserOrGroup:
          ldapFilter = string.Format(Filters.UserOrGroup, EscapeLdapFilterValue(name));
          break;
        case ActiveDirectoryTypes.OrganizationalUnit:
          ldapFilter = name;
          break;
      }
      result = null;
      // True only when some global catalog returns a first result that carries at least one
      // property; result then holds that hit, otherwise null.
      return DoesLdapFilterProduceResult(ldapFilter, domain, out result);
    }

    [Obsolete("Use GetLdapObject method with specified domain name.")]
    /// <summary>
    /// Gets the AD object if it exits
    /// </summary>
    /// <param name="credentials"></param>
    /// <param name="adType"></param>
    /// <param name="name"></param>
    /// <returns>The Directory Entry for the object that was found, null if no object was found.</returns>
    public static DirectoryEntry GetLdapObject(
      Credentials credentials,
      ActiveDirectoryTypes adType,
      string name)
    {
      // Searches the current forest by passing no domain.
      return GetLdapObject(credentials, adType, name, null);
    }

    /// <summary>
    /// Gets the AD object if it exits
    /// </summary>
    /// <param name="credentials"></param>
    /// <param name="adType"></param>
    /// <param name="name"></param>
    /// <returns>The Directory Entry for the object that was found, null if no object was found.</returns>
    public static DirectoryEntry GetLdapObject(
      Credentials credentials,
      ActiveDirectoryTypes adType,
      string name,
      string domain)
    {
      SearchResult searchResult;

      // An OU is bound directly from the given path without searching; every other type is first
      // found through the global catalog and then bound through its LDAP path.
      switch (adType)
      {
        case ActiveDirectoryTypes.OrganizationalUnit:
          return CreateDirectoryEntry(credentials, name);
        default:
          if (DoesOjectExist(adType, name, domain, out searchResult))
          {
            string fullyQualifiedNameLDAP = ConvertGC2LdapPrefix(searchResult.Path);
            return CreateDirectoryEntry(credentials, fullyQualifiedNameLDAP);
          }
          break;
      }
      // Only reached when the search found nothing; a found entry that cannot be bound throws
      // instead of returning null.
      return null;
    }

    /// <summary>
    /// Performs a search of the global catalogs in the forest, attempting to match the filter.
    /// </summary>
    /// <param name="name">The name of the object</param>
    /// <param name="adType">The Active Directory Type</param>
    /// <param name="domain">The Domain</param>
    /// <returns>List of SearchResults</returns>
    public static SearchResultCollection FindResults(ActiveDirectoryTypes adType, string name, string domain)
    {
      // Uses the same type-to-filter mapping as DoesOjectExist, but adds UserEmail.
      string ldapFilter = null;
      switch (adType)
      {
        case ActiveDirectoryTypes.ComputerAccount:
          ldapFilter = string.Format(Filters.ComputerAccount, EscapeLdapFilterValue(name));
          break;
        case ActiveDirectoryTypes.User:
          ldapFilter = string.Format(Filters.User, EscapeLdapFilterValue(name));
          break;
        case ActiveDirectoryTypes.Group:
          ldapFilter = string.Format(Filters.Group, EscapeLdapFilterValue(name));
          break;
        case ActiveDirectoryTypes.UserOrGroup:
          ldapFilter = string.Format(Filters.UserOrGroup, EscapeLdapFilterValue(name));
          break;
        case ActiveDirectoryTypes.UserEmail:
          ldapFilter = string.Format(Filters.UserByEmail, EscapeLdapFilterValue(name));
          break;
        case ActiveDirectoryTypes.OrganizationalUnit:
          ldapFilter = name;
          break;
      }
      return FindResults(ldapFilter, domain);
    }

    /// <summary>
    /// Performs a search of the global catalogs in the forest, attempting to match the filter.  The caller is responsible for disposing the
    /// resulting SearchResultCollection
    /// </summary>
    /// <param name="filter"></param>
    /// <returns></returns>
    public static SearchResultCollection FindResults (string filter, string domain)
    {
      Forest forest;

      // Null or empty domain means the caller's current forest; otherwise the forest that contains
      // the named domain is used.
      if (string.IsNullOrEmpty(domain))
      {
        forest = Forest.GetCurrentForest();
      }
      else
      {
        try
        {
          DirectoryContext domainContext = new DirectoryContext(DirectoryContextType.Domain, domain);
          forest = Domain.GetDomain(domainContext).Forest;
        }
        catch (Exception ex)
        {
          Logs.WriteDebug(string.Format("Failed to find domain: [{0}] while quering current AD GC with filter [{1}]: [{2}].", domain, filter, ex.ToString()));
          return null;
        }
      }
      return FindResults(filter, forest); 
    }

    /// <summary>
    /// Returns the first non-empty result collection, so a search that matches nothing anywhere
    /// yields null rather than an empty collection. Callers such as DoesLdapFilterProduceResult and
    /// GetUsers treat null and empty the same way.
    /// </summary>
    private static SearchResultCollection FindResults(string filter, Forest forest)
    {
      try
      {
        Exception lastException = null;

        // The nearest global catalog is tried first, so a hit is usually found without walking the
        // whole forest.
        using (GlobalCatalog globalCatalog = forest.FindGlobalCatalog())
        {
          try
          {
            DirectorySearcher directorySearcher = globalCatalog.GetDirectorySearcher();
            directorySearcher.Filter = filter;
            SearchResultCollection results = directorySearcher.FindAll();
            if (results.Count > 0)
            {
              return results;
            }
          }
          catch (Exception ex)
          {
            lastException = ex;
          }
        }
        // If the nearest catalog finds nothing or fails, every catalog in the forest is tried in
        // order, including the one already queried.
        GlobalCatalogCollection globalCatalogs = forest.GlobalCatalogs;
        foreach (GlobalCatalog globalCatalog in globalCatalogs)
        {
          // Each catalog is disposed as the loop leaves it, including when results are returned
          // from inside the loop.
          using (globalCatalog)
          {
            try
            {
              DirectorySearcher directorySearcher = globalCatalog.GetDirectorySearcher();
              directorySearcher.Filter = filter;
              SearchResultCollection results = directorySearcher.FindAll();
              if (results.Count > 0)
              {
                return results;
              }
            }
            catch (Exception ex)
            {
              // Per-catalog errors do not stop the search; only the last one is kept for the log
              // below.
              lastException = ex;
            }
          }
        }

        if (lastException != null)
        {
          Logs.WriteDebug(string.Format("Error quering current AD GC with filter [{0}]: [{1}].", filter, lastException.ToString()));
        }
      }
      catch (Exception ex)
      {
        Logs.WriteDebug(string.Format("Error enumerating global catalogs with filter [{0}]: [{1}].", filter, ex.ToString()));
      }
      return null;
    }

    private static DirectoryEntry CreateDirectoryEntry(
      Credentials credentials,
      string fullyQualifiedPath)
    {
      if (!fullyQualifiedPath.StartsWith("LDAP://"))
      {
        fullyQualifiedPath = "LDAP://" + fullyQualifiedPath;
      }

      DirectoryEntry directoryEntry = null;
      if (credentials == null)
      {
        directoryEntry = new DirectoryEntry(fullyQualifiedPath);
      }
      else
      {
        // Both a user name and a password are needed to bind with explicit credentials; otherwise
        // the entry binds as the calling process's identity.
        if (string.IsNullOrEmpty(credentials.UserName) ||
            string.IsNullOrEmpty(credentials.Password))
        {
          directoryEntry = new DirectoryEntry(fullyQualifiedPath);
        }
        else
        {
          directoryEntry = new DirectoryEntry(fullyQualifiedPath,
            credentials.UserName,
            credentials.Password);
        }
      }
      // This will ensure that the directory entry exists
      try
      {
        // Creating a DirectoryEntry does not contact the server, so reading Guid forces the bind.
        // Any failure, whether a missing object or refused credentials, is logged and thrown as
        // ApplicationException.
        Guid guid = directoryEntry.Guid;
      }
      catch
      {
        string message = string.Format("Active Directory Entry [{0}] does not exist", fullyQualifiedPath);
        Logs.WriteError(message);
        throw new ApplicationException(message);
      }

      return directoryEntry;
    }

    private static bool DoesLdapFilterProduceResult(
      string distinguishNameFilter,
      string domain,
      out SearchResult searchResult)
    {
      // The using block disposes the collection, and a null collection from FindResults is allowed
      // here.
      using (SearchResultCollection results = FindResults(distinguishNameFilter, domain))
      {
        if (results == null || results.Count == 0)
        {
          searchResult = null;
          return false;
        }
        searchResult = results[0];
        // Only the first hit is returned, even when several objects match.
        return searchResult.Properties.Count > 0;
      }
    }
  }
}
