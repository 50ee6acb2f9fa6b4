using System.Collections.Generic;

namespace WellaNor.Vrm.Agent.Core.Configuration
{
    /// <summary>   Agent configuration. </summary>

    public class AgentConfiguration
    {
        /// <summary>   The properties that are set. </summary>

        private Dictionary<string, object> _props = new Dictionary<string, object>();

        /// <summary>   Gets or sets the properties. </summary>
        /// <value> The properties. </value>

        public Dictionary<string, object> Properties
        {
            get { return _props; }
            set { _props = value; }
        }

        /// <summary>   Gets a Value from the current Agent configuration. </summary>
        /// <param name="key">  Case-insensitive identifier of a Agent configuration setting. </param>
        /// <returns>   object containing the value of the setting. </returns>

        public object GetValue(string key)
        {
            // This is a linear scan that lowercases both sides. Keys that differ only in case all
            // match, and the first one enumerated wins.
            foreach (KeyValuePair<string, object> p in Properties)
            {
                // The key must not be null, because it is lowercased before any comparison.
                if (key.ToLower() == p.Key.ToLower())
                {
                    return p.Value;
                }
            }
            // When no key matches, this throws instead of returning null. Callers must catch the
            // exception or check Properties first.
            throw new System.ArgumentNullException(key);
        }
    }
}
