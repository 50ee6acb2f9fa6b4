namespace WellaNor.Common.Tracking
{
    using System.Configuration;
    using System.Diagnostics;
    using Microsoft.Practices.EnterpriseLibrary.Logging.Configuration;
    using Microsoft.Practices.EnterpriseLibrary.Logging.Formatters;
    using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;

    /// <summary>
    /// Configuration element for CompressedRollingFlatFileTraceListener. Each property reads and
    /// writes the attribute named by the matching constant below.
    /// </summary>
    public class CompressedRollingFlatFileTraceListenerData : TraceListenerData
    {

        #region Private Member Fields

        /// <summary>
        /// These strings are the attribute names in the configuration file, so renaming one changes
        /// what configuration must contain.
        /// </summary>
        private const string FileNamePropertyName = "fileName";
        private const string HeaderProperty = "header";
        private const string FooterProperty = "footer";
        private const string RollSizeKBPropertyName = "rollSizeKB";
        private const string TimestampPatternProperty = "timeStampPattern";
        private const string RollFileExistsBehaviorProperty = "rollFileExistsBehavior";
        private const string RollIntervalPropertyName = "rollInterval";
        private const string FormatterNameProperty = "formatter";
        private const string RollsToKeepProperty = "rollsToKeep";
        private const string MaxArchivedFilesProperty = "maxArchivedFiles";


        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="CompressedRollingFlatFileTraceListenerData"/> class.
        /// </summary>
        public CompressedRollingFlatFileTraceListenerData()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompressedRollingFlatFileTraceListenerData"/> class.
        /// </summary>
        /// <param name="name">The name of the listener.</param>
        /// <param name="fileName">The fileName.</param>
        /// <param name="header">The file header.</param>
        /// <param name="footer">The file footer.</param>
        /// <param name="rollSizeKB">The roll size kB.</param>
        /// <param name="timestampPattern">The timestamp pattern.
        /// This is the timestamp pattern that dictates how the archived files are stamped.
        /// </param>
        /// <param name="rollFileExistsBehavior">The roll file exists behavior.</param>
        /// <param name="rollInterval">The roll interval.</param>
        /// <param name="traceOutputOptions">The trace output options.</param>
        /// <param name="formatter">The formatter.</param>
        public CompressedRollingFlatFileTraceListenerData(string name, string fileName, string header, string footer,
                                                          int rollSizeKB, string timestampPattern,
                                                          RollFileExistsBehavior rollFileExistsBehavior,
                                                          RollInterval rollInterval, TraceOptions traceOutputOptions,
                                                          string formatter)
            : base(name, typeof(CompressedRollingFlatFileTraceListener), traceOutputOptions)
        {
            // This constructor does not take RollsToKeep or MaxArchivedFiles; those come only from
            // configuration or their setters.
            FileName = fileName;
            Header = header;
            Footer = footer;
            RollSizeKB = rollSizeKB;
            TimestampPattern = timestampPattern;
            RollFileExistsBehavior = rollFileExistsBehavior;
            RollInterval = rollInterval;
            Formatter = formatter;
        }

        /// <summary>
        /// The log file name.
        /// <value>The string containing the log file name.</value>
        /// </summary>
        [ConfigurationProperty(FileNamePropertyName)]
        public string FileName
        {
            // Reads through the ConfigurationElement indexer, so the value reflects the loaded
            // configuration.
            get { return (string)this[FileNamePropertyName]; }
            set { this[FileNamePropertyName] = value; }
        }

        /// <summary>
        /// The header to use for the archived/rolled over file
        /// <value>The string containing the file header to be written at the beginning of the archived file.</value>
        /// </summary>
        [ConfigurationProperty(HeaderProperty, IsRequired = false)]
        public string Header
        {
            get { return (string)this[HeaderProperty]; }
            set { this[HeaderProperty] = value; }
        }

        /// <summary>
        /// The footer to use for the archived/rolled over file.
        /// <value>The string containing the file footer to be written at the end of the archived file.</value>
        /// </summary>
        [ConfigurationProperty(FooterProperty, IsRequired = false)]
        public string Footer
        {
            get { return (string)this[FooterProperty]; }
            set { this[FooterProperty] = value; }
        }

        /// <summary>
        /// The roll file size in KB.
        /// </summary>
        [ConfigurationProperty(RollSizeKBPropertyName)]
        public int RollSizeKB
        {
            get { return (int)this[RollSizeKBPropertyName]; }
            set { this[RollSizeKBPropertyName] = value; }
        }

        /// <summary>
        /// The timestamp pattern.
        /// <value>The string containing the timestamp pattern to be used for the archived/rolled over file.</value>
        /// </summary>
        [ConfigurationProperty(TimestampPatternProperty, DefaultValue = "yyyy-MM-dd")]
        [DefaultSettingValue("yyyy-MM-dd")]
        public string TimestampPattern
        {
            // A .NET date/time format string that stamps the names of archived files.
            get { return (string)this[TimestampPatternProperty]; }
            set { this[TimestampPatternProperty] = value; }
        }

        /// <summary>
        /// The roll file exists behavior.
        /// </summary>
        [ConfigurationProperty(RollFileExistsBehaviorProperty)]
        public RollFileExistsBehavior RollFileExistsBehavior
        {
            // The attribute text in configuration must name a RollFileExistsBehavior member, or
            // loading fails.
            get { return (RollFileExistsBehavior)this[RollFileExistsBehaviorProperty]; }
            set { this[RollFileExistsBehaviorProperty] = value; }
        }

        /// <summary>
        /// The roll interval.
        /// </summary>
        [ConfigurationProperty(RollIntervalPropertyName)]
        public RollInterval RollInterval
        {
            // The attribute text must name a RollInterval member.
            get { return (RollInterval)this[RollIntervalPropertyName]; }
            set { this[RollIntervalPropertyName] = value; }
        }

        /// <summary>
        /// The formatter used for the log messages
        /// </summary>
        [ConfigurationProperty(FormatterNameProperty, IsRequired = false)]
        public string Formatter
        {
            get { return (string)this[FormatterNameProperty]; }
            set { this[FormatterNameProperty] = value; }
        }

        /// <summary>
        /// The number of archived logs to keep. This includes the current log file.
        /// </summary>
        [ConfigurationProperty(RollsToKeepProperty)]
        public int RollsToKeep
        {
            // By its summary, this count includes the current log file.
            get { return (int)this[RollsToKeepProperty]; }
            set { this[RollsToKeepProperty] = value; }
        }

        /// <summary>
        /// The number of archived logs to keep on disk uncompressed. This includes the current log file.
        /// </summary>
        [ConfigurationProperty(MaxArchivedFilesProperty)]
        public int MaxArchivedFiles
        {
            // By its summary, this count of uncompressed archives also includes the current log
            // file.
            get { return (int)this[MaxArchivedFilesProperty]; }
            set { this[MaxArchivedFilesProperty] = value; }
        }
    }
}
