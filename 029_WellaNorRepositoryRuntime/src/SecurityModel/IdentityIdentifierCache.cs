/*
 * Translates between Windows account names and SIDs through the operating system, and keeps each
 * result for 15 minutes in one process-wide Hashtable so that repeated lookups skip the OS call.
 * The three lookup methods share that table and its lock. Each one reads without locking, and only
 * when an entry is missing or stale does it take the lock, read again, and then add or refresh the
 * entry. Account names and SID strings are keys in the same table. TryResolveAccountName adds a
 * fallback text on top of the string lookup. ImpersonateWindowsAccount builds a UserIdentity from
 * an account name, either marking it as a system account or attaching a local user principal or a
 * WindowsIdentity.
 */
namespace WellaNor.Repository.Runtime.SecurityModel
{
    using System;
    using System.Data.Common;
    using System.Data.Metadata.Edm;
    using System.Data.Objects;
    using System.Linq;
    using System.Security.Principal;
    using System.Configuration.Provider;

    /// <summary>
    /// Caches lookups of user names and SIDs to speed up repeated SID.Translate calls 
    /// </summary>
    internal class IdentityIdentifierCache
    {
        /// <summary>
        /// Age in minutes after which a cached value is fetched again on its next lookup. Entries
        /// are replaced in place and never removed from the table.
        /// </summary>
        private const int cacheValueLifeSpanMinutes = 15;
        /// <summary>
        /// Holds one cached translation and the local time it was stored. Setting Value restamps
        /// that time.
        /// </summary>
        private class IdentityCacheObject
        {
            private DateTime timeSet;
            private object cacheValue;
            public object Value
            {
                get
                {
                    return cacheValue;
                }
                set
                {
                    cacheValue = value;
                    // Restamping here is what gives a refreshed stale entry a new 15-minute
                    // window.
                    timeSet = DateTime.Now;
                }
            }

            public bool IsStale
            {
                get
                {
                    // Example: a value stored 14 minutes ago is fresh, and one stored 16 minutes
                    // ago is stale. The check uses local DateTime.Now, so a change to the machine
                    // clock moves the window.
                    return timeSet.AddMinutes(cacheValueLifeSpanMinutes) < DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Static, so every caller in the process shares it. Keys are user names or SID strings,
        /// and values are IdentityCacheObject instances.
        /// </summary>
        private static System.Collections.Hashtable sidNameLookup = new System.Collections.Hashtable();
        /// <summary>
        /// Lets only one thread at a time write to the shared table, across all three lookup
        /// methods.
        /// </summary>
        private static object hashLock = new object();

        /// <summary>
        /// Looks up the SID for a given user name
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        public static SecurityIdentifier LookupSid(string userName)
        {
            // This first check takes no lock. Hashtable supports many readers alongside one
            // writer, and hashLock keeps writers to one at a time.
            IdentityCacheObject cacheObject = sidNameLookup[userName] as IdentityCacheObject;
            if (cacheObject == null || cacheObject.IsStale)
            {
                lock (hashLock)
                {
                    // Reads again under the lock so that a thread which waited does not repeat a
                    // translation another thread already stored. Without this re-read, Add would
                    // throw on the duplicate key.
                    cacheObject = sidNameLookup[userName] as IdentityCacheObject;
                    if (cacheObject == null)
                    {
                        cacheObject = new IdentityCacheObject();
                        // For an unknown name, Translate throws IdentityNotMappedException. That
                        // exception leaves the method before Add runs, so nothing is cached.
                        cacheObject.Value = new NTAccount(userName).Translate(typeof(SecurityIdentifier)) as SecurityIdentifier;
                        sidNameLookup.Add(userName, cacheObject);
                    }
                    else if (cacheObject.IsStale)
                    {
                        cacheObject.Value = new NTAccount(userName).Translate(typeof(SecurityIdentifier)) as SecurityIdentifier;
                        sidNameLookup[userName] = cacheObject;
                    }
                }
            }

            return cacheObject.Value as SecurityIdentifier;
        }

        /// <summary>
        /// Looks up the user name for a given SID
        /// </summary>
        /// <param name="sid"></param>
        /// <returns></returns>
        public static string LookupName(SecurityIdentifier sid)
        {
            // Keys on the SID's string form, so it shares entries with LookupName(string) for the
            // same SID.
            IdentityCacheObject cacheObject = sidNameLookup[sid.Value] as IdentityCacheObject;
            if (cacheObject == null || cacheObject.IsStale)
            {
                lock (hashLock)
                {
                    cacheObject = sidNameLookup[sid.Value] as IdentityCacheObject;
                    if (cacheObject == null)
                    {
                        cacheObject = new IdentityCacheObject();
                        // Stores the account name string from NTAccount.Value, not the NTAccount
                        // object.
                        cacheObject.Value = sid.Translate(typeof(NTAccount)).Value;
                        sidNameLookup.Add(sid.Value, cacheObject);
                    }
                    else if (cacheObject.IsStale)
                    {
                        cacheObject.Value = sid.Translate(typeof(NTAccount)).Value;
                        sidNameLookup[sid.Value] = cacheObject;
                    }
                }
            }

            return cacheObject.Value.ToString();
        }

        /// <summary>
        /// Gets the account Name using calls into the OS
        /// </summary>
        /// <param name="sid"></param>
        /// <returns></returns>
        public static string LookupName(string sid)
        {
            IdentityCacheObject cacheObject = sidNameLookup[sid] as IdentityCacheObject;
            if (cacheObject == null || cacheObject.IsStale)
            {
                lock (hashLock)
                {
                    cacheObject = sidNameLookup[sid] as IdentityCacheObject;
                    if (cacheObject == null)
                    {
                        cacheObject = new IdentityCacheObject();
                        cacheObject.Value = new SecurityIdentifier(sid).Translate(typeof(NTAccount)).Value;
                        sidNameLookup.Add(sid, cacheObject);
                    }
                    else if (cacheObject.IsStale)
                    {
                        cacheObject.Value = new SecurityIdentifier(sid).Translate(typeof(NTAccount)).Value;
                        sidNameLookup[sid] = cacheObject;
                    }
                }
            }

            return cacheObject.Value.ToString();
        }

        /// <summary>
        /// Attempts to resolve an SID to an account name using calls into the OS
        /// </summary>
        /// <param name="sid"></param>
        /// <returns></returns>
        public static string TryResolveAccountName(string sid)
        {
            try
            {
                // A value containing @ is taken to be an account name already, in user@domain
                // form, and is returned without calling the OS.
                if (sid.Contains("@"))
                {
                    // If it is already an AccountName, return that
                    return sid;
                }
                
                return LookupName(sid);
            }
            catch (IdentityNotMappedException)
            {
                // An unmapped SID comes back as the formatted unknown-account text with the SID
                // inserted, instead of as an exception.
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, RuntimeStrings.AccountSidUnknown, sid);
            }
        }

        /// <summary>
        /// Impersonates a windows account
        /// </summary>
        /// <param name="userName"></param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        public static UserIdentity ImpersonateWindowsAccount(string userName)
        {
            // Name is always set; the other fields depend on which branch below runs.
            UserIdentity user = new UserIdentity();
            user.Name = userName;

            try
            {
                NTAccount ntAccount = new NTAccount(userName);
                SecurityIdentifier sid = (SecurityIdentifier)ntAccount.Translate(typeof(SecurityIdentifier));

                // This is necessary to detect the system accounts - impersonating them directly 
                // fails as they are not supported by any call to WindowsIdentity in the framework
                if (sid.IsWellKnown(WellKnownSidType.LocalSystemSid) ||
                    sid.IsWellKnown(WellKnownSidType.NetworkServiceSid))
                {
                    // System accounts get neither a principal nor a WindowsIdentity, so callers
                    // must check IsSystemAccount.
                    user.IsSystemAccount = true;
                }
                else
                {
                    // Find the domain of the user
                    using (System.DirectoryServices.AccountManagement.PrincipalContext context = new System.DirectoryServices.AccountManagement.PrincipalContext(System.DirectoryServices.AccountManagement.ContextType.Machine, System.Environment.MachineName))
                    {
                        // Searches only this machine's account store. An account that is not found
                        // there gives null and goes to the else branch.
                        System.DirectoryServices.AccountManagement.Principal p = System.DirectoryServices.AccountManagement.Principal.FindByIdentity(context, userName);
                        if (p != null)
                        {
                            if (!(p is System.DirectoryServices.AccountManagement.UserPrincipal))
                            {
                                // Groups and other non-user principals are rejected with a plain
                                // Exception, which the IdentityNotMappedException handler does not
                                // catch.
                                throw new Exception("Impersonation of groups is unsupported.");
                            }

                            user.UserPrincipal = (System.DirectoryServices.AccountManagement.UserPrincipal)p;
                        }
                        else
                        {
                            // Example: DOMAIN\name becomes name@DOMAIN, the user principal name
                            // form that the WindowsIdentity constructor takes. A name without a
                            // backslash is passed unchanged.
                            string[] dd = userName.Split('\\');
                            string impersonationToken = dd.Length > 1 ? dd[1] + "@" + dd[0] : userName;
                            user.WindowsIdentity = new WindowsIdentity(impersonationToken);
                        }
                    }
                }
            }
            catch (IdentityNotMappedException)
            {
                // Leave Null WindowsIdentity - This allows us to do local impersonation in the Models
            }

            return user;
        }
    }
}
