/*
 * Queries and changes Active Directory through System.DirectoryServices: finding an object by
 * account name, telling users from groups, checking that an organizational unit path binds, and
 * moving an object to another container. The public lookup and OU-check methods first store a new
 * DirectoryEntry in the static BaseDirectoryEntry, then call a private helper that searches or
 * binds under it and disposes it at the end. GetObjectType searches under that same field without
 * assigning it, so it depends on an earlier call having set it. MoveObject uses its own pair of
 * entries and never touches the shared field.
 */
using System;
using System.DirectoryServices;
using System.Text;
using WellaNor.Repository.Tracking;
using WellaNor.Vrm.Agent.Common.Model;

namespace WellaNor.Vrm.Agent.Common.Utils
{
    public static class ActiveDirectory
    {
        /// <summary>
        /// Shared by every method in the class; each public lookup or OU check replaces it before
        /// use.
        /// </summary>
        private static DirectoryEntry BaseDirectoryEntry;

        /// <summary>
        /// Checks if a object exists in the directory
        /// </summary>
        /// <param name="Domain"></param>
        /// <param name="ObjectName"></param>
        /// <param name="Result"></param>
        /// <param name="Message"></param>
        /// <returns></returns>
        public static bool ListDomainObject(string Domain, string ObjectName, string AuthenticatedUser, string AuthenticatedPass, out DirectoryEntry Result, out string Message)
        {
            // Binds with the given user name and password instead of the running process's
            // credentials, which the overload below uses.
            BaseDirectoryEntry = new DirectoryEntry(string.Format("LDAP://{0}", Domain), AuthenticatedUser, AuthenticatedPass);
            Logs.WriteInfo("List ListDomainObject " + ObjectName);
            return _ListDomainObject(ObjectName, out Result, out Message);
        }

        /// <summary>
        /// Checks if a object exists in the directory. This performs a agent-context authentication
        /// </summary>
        /// <param name="Domain"></param>
        /// <param name="ObjectName"></param>
        /// <param name="Result"></param>
        /// <param name="Message"></param>
        /// <returns></returns>
        public static bool ListDomainObject(string Domain, string ObjectName, out DirectoryEntry Result, out string Message)
        {
            BaseDirectoryEntry = new DirectoryEntry(string.Format("LDAP://{0}", Domain));
            Logs.WriteInfo("List ListDomainObject " + ObjectName);
            return _ListDomainObject(ObjectName, out Result, out Message);
        }

        private static bool _ListDomainObject(string ObjectName, out DirectoryEntry UserEntry, out string Message)
        {
            // Matches an entry whose object classes include both user and group, or whose
            // SamAccountName equals the escaped name; escaping keeps a name such as a*b from
            // acting as a wildcard.
            String Criteria = string.Format("(|(&(ObjectClass=user)(ObjectClass=Group))(SamAccountName={0}))", EscapeLdapFilterValue(ObjectName));
            UserEntry = null;
            // Disposing here ends the entry the public overload just created, so each lookup needs
            // a fresh call to one of those overloads.
            using (BaseDirectoryEntry)
            {
                DirectorySearcher Searcher = new DirectorySearcher(BaseDirectoryEntry);
                Searcher.SearchScope = SearchScope.Subtree;

                Searcher.Filter = Criteria;
                try
                {
                    // Only the first match is kept; no match leaves UserEntry null while the
                    // method still returns true with Message set to success.
                    SearchResult Result = Searcher.FindOne();
                    if (Result != null)
                    {
                        UserEntry = Result.GetDirectoryEntry();
                    }
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    // Only a COMException turns into false; the message holds no details, which go
                    // to the log together with the exception.
                    Message = string.Format("ListDomainUser Error => ");
                    Logs.WriteError(Message, ex);
                    return false;
                }
            }
            Message = "success";
            return true;
        }

        public static ActiveDirectoryObjectType GetObjectType(string ObjectName)
        {
            String Criteria = string.Format("(|(&(ObjectClass=user)(ObjectClass=Group))(SamAccountName={0}))", EscapeLdapFilterValue(ObjectName));

            // Stays unknown if nothing matches, or if only entries of other schema classes match.
            ActiveDirectoryObjectType Result = ActiveDirectoryObjectType.unknown;
            using (var AD = new DirectoryEntry(string.Format("WinNT://{0},computer", Environment.MachineName))) 
            {
                DirectorySearcher Searcher = new DirectorySearcher(BaseDirectoryEntry);
                Searcher.SearchScope = SearchScope.Subtree;
                Searcher.Filter = Criteria;
       
                try
                {
                    // Every match is visited and the last user or group among them decides the
                    // result; a later entry of any other class leaves the earlier value in place.
                    SearchResultCollection AllResults = Searcher.FindAll();
                    foreach (SearchResult o in AllResults)
                    {
                        switch (o.GetDirectoryEntry().SchemaClassName)
                        {
                            case "user":
                                Result = ActiveDirectoryObjectType.user;
                                break;
                            case "group":
                                Result = ActiveDirectoryObjectType.group;
                                break;
                        }
                    }
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    // A COMException returns whatever was found before the failure, which is
                    // unknown if it came before any match.
                    return Result;
                }
            }
            return Result;
        }

        /// <summary>
        /// Escapes the characters that have a special meaning in an LDAP search filter
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeLdapFilterValue(string value)
        {
            // Null or empty input comes back unchanged, so the filter ends up with an empty
            // SamAccountName value.
            if (string.IsNullOrEmpty(value))
                return value;

            // Each special character becomes a backslash and its two-digit hex code; for example
            // x(1)* becomes x\281\29\2a, which matches those characters literally.
            StringBuilder Escaped = new StringBuilder();
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\':
                        Escaped.Append("\\5c");
                        break;
                    case '*':
                        Escaped.Append("\\2a");
                        break;
                    case '(':
                        Escaped.Append("\\28");
                        break;
                    case ')':
                        Escaped.Append("\\29");
                        break;
                    case '\0':
                        Escaped.Append("\\00");
                        break;
                    default:
                        Escaped.Append(c);
                        break;
                }
            }
            return Escaped.ToString();
        }

        /// <summary>
        /// Checks if a OU exists, not an specific object
        /// </summary>
        /// <param name="OU"></param>
        /// <returns></returns>        
        public static bool CheckOUExists(string OU)
        {
            // Binds with the running process's credentials; the overload below binds with the
            // given account instead.
            BaseDirectoryEntry = new DirectoryEntry(string.Format("LDAP://{0}", OU));
            return _CheckOUExists(OU);
        }

        /// <summary>
        /// Checks if a OU exists, not an specific object
        /// </summary>
        /// <param name="OU"></param>
        /// <param name="AuthenticatedUser"></param>
        /// <param name="AuthenticatedPassword"></param>
        /// <returns></returns>        
        public static bool CheckOUExists(string OU, string AuthenticatedUser, string AuthenticatedPassword)
        {
            BaseDirectoryEntry = new DirectoryEntry(string.Format("LDAP://{0}", OU), AuthenticatedUser, AuthenticatedPassword);
            return _CheckOUExists(OU);
        }

        /// <summary>
        /// Succeeds when the entry set by a public overload can be bound; the entry is disposed on
        /// return either way.
        /// </summary>
        private static bool _CheckOUExists(string OU)
        {
            using (BaseDirectoryEntry)
            {
                try
                {
                    // Reading Guid forces the real bind, which DirectoryEntry defers until a
                    // property is used; any exception, whether from a missing path, bad
                    // credentials or an unreachable server, yields false.
                    string Foo = BaseDirectoryEntry.Guid.ToString();
                    Logs.WriteInfo(string.Format("Ou [{0}] Exists", OU));
                    return true;
                }
                catch
                {
                    Logs.WriteError(string.Format("Ou [{0}] Does Not Exist", OU));
                    return false;
                }
            }
        }

        /// <summary>
        /// Move an object to an specific OU. There's no disctintion between the object type.
        /// </summary>
        /// <param name="FQObjectPathSource"></param>
        /// <param name="FQObjectPathDestination"></param>
        /// <param name="AuthenticatedUser"></param>
        /// <param name="AuthenticatedPassword"></param>
        /// <returns></returns>
        public static bool MoveObject(string FQObjectPathSource, string FQObjectPathDestination, string AuthenticatedUser, string AuthenticatedPassword)
        {
            // Both entries bind with the given account, but only once a property is read below.
            DirectoryEntry SourceEntry = new DirectoryEntry(string.Format("LDAP://{0}", FQObjectPathSource), AuthenticatedUser, AuthenticatedPassword);
            DirectoryEntry DestinationEntry = new DirectoryEntry(string.Format("LDAP://{0}", FQObjectPathDestination), AuthenticatedUser, AuthenticatedPassword);

            // Executes a finalization to pre-evaluate the source strucure
            // and avoid unkonwn results. (e.g. destination path doesn't exists)
            try
            {
                string Foo = SourceEntry.Guid.ToString();
            }
            catch 
            {
                Logs.WriteInfo("Source Location is Null");
                return false;
            }

            // Executes a finalization to pre-evaluate the target strucure
            // and avoid unkonwn results. (e.g. destination path doesn't exists)
            try
            {
                string Foo = DestinationEntry.Guid.ToString();
            }
            catch
            {
                Logs.WriteInfo("Destination Location is Null");
                return false;
            }

            // Name holds the relative name with its prefix, e.g. CN=Server01, so passing it to
            // MoveTo keeps the object's name unchanged in the new container.
            string ObjectName = SourceEntry.Name;
            
            try
            {
                // Any exception during the move or the commits returns false without being logged.
                SourceEntry.MoveTo(DestinationEntry, ObjectName);
                SourceEntry.CommitChanges();
                SourceEntry.Close();

                DestinationEntry.Close();
                DestinationEntry.CommitChanges();
            }
            catch
            {
                return false;
            }
            return true;
        }
    }
}
