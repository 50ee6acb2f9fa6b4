/*
 * Lists, adds and removes members of local groups on this machine through the WinNT directory
 * provider. Adding and removing run in two steps. First, a public overload stores a new machine
 * root entry, with or without credentials, in the static RootDirectory. Then a helper finds the
 * group, invokes Add or Remove with a WinNT user path, and disposes the root entry.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Runtime.InteropServices;
using System.Security;


namespace WellaNor.Vrm.Agent.Common.Utils
{
    public static class Groups
    {
        static DirectoryEntry RootDirectory;

        /// <summary>
        /// Fills UserDictionary with the group's members keyed by name and returns true in every
        /// case. A COM error, such as a missing group, is written to the console, and the
        /// dictionary keeps whatever was read before it.
        /// </summary>
        public static bool ListUsers(string GroupName, out Dictionary<string, DirectoryEntry> UserDictionary)
        {
            UserDictionary = new Dictionary<string, DirectoryEntry>();
            using (DirectoryEntry LocalDirectory = new DirectoryEntry(String.Format("WinNT://{0},computer", Environment.MachineName))) {
                try {
                    DirectoryEntry group = LocalDirectory.Children.Find(GroupName, "group");
                    object members = group.Invoke("Members", null);
                    foreach (object groupMember in (System.Collections.IEnumerable)members)
                    {
                        DirectoryEntry member = new DirectoryEntry(groupMember);
                        UserDictionary.Add(member.Name, member);
                    }
                }
                catch (System.Runtime.InteropServices.COMException ex) {                    
                    Console.WriteLine(String.Format("Group [{0}] Error => {1}", GroupName, ex.Message));
                }
            }
            return true;
        }

        public static bool AddObjectToLocalGroup(string ObjectName, string Domain, string GroupName, string AuthenticatedUser, string Password)
        {
            RootDirectory = new DirectoryEntry(String.Format("WinNT://{0},computer", Environment.MachineName), AuthenticatedUser, Password);
            return _AddObjectToLocalGroup(ObjectName, Domain, GroupName);

        }

        public static bool AddObjectToLocalGroup(string ObjectName, string Domain, string GroupName)
        {
            RootDirectory = new DirectoryEntry(String.Format("WinNT://{0},computer", Environment.MachineName));
            return _AddObjectToLocalGroup(ObjectName, Domain, GroupName );
        }

        private static bool _AddObjectToLocalGroup(string ObjectName, string Domain, string GroupName)
        {
            // The using block disposes the shared root entry, so each call needs a fresh one from
            // a public overload first.
            using (DirectoryEntry LocalDirectory = RootDirectory)
            {
                try {
                    DirectoryEntry group;
                    group = RootDirectory.Children.Find(GroupName, "group");

                    string newMember = string.Format("winnt://{0}/{1},user", Domain, ObjectName);
                    group.Invoke("Add", new object[] { newMember });
                }
                catch {
                    return false;
                }
            }
            // Returns false when Find or Add fails.
            return true;
        }

        public static bool RemoveObjectToLocalGroup(string ObjectName, string Domain, string GroupName, string AuthenticatedUser, string Password)
        {
            RootDirectory = new DirectoryEntry(String.Format("WinNT://{0},computer", Environment.MachineName), AuthenticatedUser, Password);
            return _RemoveObjectToLocalGroup(ObjectName, Domain, GroupName);

        }

        public static bool RemoveObjectToLocalGroup(string ObjectName, string Domain, string GroupName)
        {
            RootDirectory = new DirectoryEntry(String.Format("WinNT://{0},computer", Environment.MachineName));
            return _RemoveObjectToLocalGroup(ObjectName, Domain, GroupName);
        }

        public static bool _RemoveObjectToLocalGroup(string ObjectName, string Domain, string GroupName)
        {
            // Uses the root entry created by the public overload, so any credentials given to
            // the overload are applied here.
            using (DirectoryEntry LocalDirectory = RootDirectory)
            {
                try {
                    DirectoryEntry group = LocalDirectory.Children.Find(GroupName, "group");
                    string collectionSAMName = string.Format("winnt://{0}/{1},user", Domain, ObjectName);
                    group.Invoke("Remove", new object[] { collectionSAMName });
                }
                catch
                {
                    return false;
                }
            }
            // Returns false when Find or Remove fails.
            return true;
        }
    }
}
