/*
 * Holds the properties gathered for one host and its datastores. The host name is fixed at
 * construction, the host's own values sit in a settable name-to-value dictionary, and each
 * datastore's values go in their own dictionary under a string key.
 */
using System.Collections.Generic;

namespace WellaNor.Vrm.Agent.vSphere
{
    class HostSystemAndDataStoreProperties
    {
        private readonly string _hostName;
        public string HostName
        {
            get { return _hostName; }
        }

        public Dictionary<string, object> HostPropertyItem { get; set; }

        public Dictionary<string, Dictionary<string, object>> DataStorePropertyCollection
        {
            get { return _dataStorePropertyCollection; }
        }

        /// <summary>
        /// Created with the object and never reassigned, so callers fill this same dictionary; the
        /// property has no setter.
        /// </summary>
        readonly Dictionary<string, Dictionary<string, object>> _dataStorePropertyCollection =
            new Dictionary<string, Dictionary<string, object>>();

        public HostSystemAndDataStoreProperties(string hostName)
        {
            _hostName = hostName;
        }
    }
}
