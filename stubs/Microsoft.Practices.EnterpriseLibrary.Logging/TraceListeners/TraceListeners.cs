// Stand-in for Enterprise Library Logging (Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners):
// the base for custom listeners and the flat-file listener, which really writes to its file.
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Logging.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Logging.Formatters;

namespace Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners
{
    /// <summary>What a rolling listener does when the archive file name is taken.</summary>
    public enum RollFileExistsBehavior
    {
        Overwrite,
        Increment
    }

    /// <summary>How often a rolling listener starts a new file.</summary>
    public enum RollInterval
    {
        None,
        Minute,
        Hour,
        Day,
        Week,
        Month,
        Year,
        Midnight
    }

    /// <summary>Base for listeners configured with CustomTraceListenerData; gets the configured formatter and attributes.</summary>
    public abstract class CustomTraceListener : TraceListener
    {
        public ILogFormatter Formatter { get; set; }
    }

    /// <summary>Writes each entry, between the header and footer lines, to a text file (appending).</summary>
    [ConfigurationElementType(typeof(FlatFileTraceListenerData))]
    public class FlatFileTraceListener : TextWriterTraceListener
    {
        private readonly string header;
        private readonly string footer;

        public FlatFileTraceListener(string fileName) : this(fileName, string.Empty, string.Empty, null) { }

        public FlatFileTraceListener(string fileName, string header, string footer, ILogFormatter formatter)
        {
            FilePath = RootFileName(fileName);
            Writer = OpenWriter(FilePath);
            this.header = header ?? string.Empty;
            this.footer = footer ?? string.Empty;
            Formatter = formatter;
        }

        public ILogFormatter Formatter { get; set; }

        /// <summary>The full path of the file written to.</summary>
        protected string FilePath { get; private set; }

        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
        {
            if (header.Length > 0)
            {
                WriteLine(header);
            }

            var entry = data as LogEntry;
            if (entry != null && Formatter != null)
            {
                WriteLine(Formatter.Format(entry));
            }
            else
            {
                WriteLine(data == null ? string.Empty : data.ToString());
            }

            if (footer.Length > 0)
            {
                WriteLine(footer);
            }
        }

        /// <summary>A relative name is taken from the application's base folder; the folder is created when missing.</summary>
        protected static string RootFileName(string fileName)
        {
            var path = Environment.ExpandEnvironmentVariables(fileName);
            if (!Path.IsPathRooted(path))
            {
                path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
            }

            var folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }

            return path;
        }

        /// <summary>Opens the file for appending, shared so that it can be read (and moved) while open.</summary>
        protected static TextWriter OpenWriter(string path)
        {
            var stream = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete);
            return new StreamWriter(stream) { AutoFlush = true };
        }
    }
}
