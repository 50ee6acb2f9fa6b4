/*
 * Holds the name-value pairs that become PowerShell variables for a migration run.
 * CreateFromParameters reads the public instance properties of MigrationParameters and keeps those
 * carrying MigrationUserDataAttribute. It adds each one's current value under the attribute key,
 * and enumeration yields the pairs for the session to set.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Reflection;

    internal sealed class MigrationUserData : IEnumerable<KeyValuePair<string, object>>
    {
        private Dictionary<string, object> items = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public static MigrationUserData CreateFromParameters(MigrationParameters parameters)
        {
            MigrationUserData userData = new MigrationUserData();
            foreach (PropertyInfo property in typeof(MigrationParameters).GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetField))
            {
                MigrationUserDataAttribute attribute = property.GetCustomAttribute<MigrationUserDataAttribute>();
                if (attribute != null)
                {
                    userData.Add(attribute.Key, property.GetValue(parameters));
                }
            }

            return userData;
        }

        public void Add(string key, object value)
        {
            // Keys compare case-insensitively, so two properties tagged with keys that differ only
            // in case make Add throw ArgumentException.
            this.items.Add(key, value);
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return this.items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.items.GetEnumerator();
        }
    }
}
