// Stand-in for Enterprise Library Logging (Microsoft.Practices.EnterpriseLibrary.Logging.Configuration):
// the configuration of a rolling flat-file listener (a flat file plus its roll settings).
using System.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;

namespace Microsoft.Practices.EnterpriseLibrary.Logging.Configuration
{
    /// <summary>Configuration of a rolling flat-file listener.</summary>
    public class RollingFlatFileTraceListenerData : FlatFileTraceListenerData
    {
        /// <summary>
        /// Unlike the library class, which also has a constructor that takes the file, formatter
        /// and roll settings and sets the listener type itself, this stub has only the
        /// parameterless constructor, so the listener type comes from the configured type
        /// attribute.
        /// </summary>
        [ConfigurationProperty("rollFileExistsBehavior", DefaultValue = RollFileExistsBehavior.Overwrite)]
        public RollFileExistsBehavior RollFileExistsBehavior
        {
            get { return (RollFileExistsBehavior)this["rollFileExistsBehavior"]; }
            set { this["rollFileExistsBehavior"] = value; }
        }

        [ConfigurationProperty("rollInterval", DefaultValue = RollInterval.None)]
        public RollInterval RollInterval
        {
            get { return (RollInterval)this["rollInterval"]; }
            set { this["rollInterval"] = value; }
        }

        [ConfigurationProperty("rollSizeKB", DefaultValue = 0)]
        public int RollSizeKB
        {
            get { return (int)this["rollSizeKB"]; }
            set { this["rollSizeKB"] = value; }
        }

        [ConfigurationProperty("timeStampPattern", DefaultValue = "yyyy-MM-dd")]
        public string TimeStampPattern
        {
            get { return (string)this["timeStampPattern"]; }
            set { this["timeStampPattern"] = value; }
        }

        [ConfigurationProperty("maxArchivedFiles", DefaultValue = 0)]
        public int MaxArchivedFiles
        {
            get { return (int)this["maxArchivedFiles"]; }
            set { this["maxArchivedFiles"] = value; }
        }
    }
}
