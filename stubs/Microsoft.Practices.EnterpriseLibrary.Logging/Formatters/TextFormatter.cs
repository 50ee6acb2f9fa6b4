// Stand-in for Enterprise Library Logging (Microsoft.Practices.EnterpriseLibrary.Logging.Formatters).
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Logging.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.Logging.Formatters
{
    public interface ILogFormatter
    {
        string Format(LogEntry log);
    }

    /// <summary>Formats an entry by filling the {token} placeholders of a template.</summary>
    [ConfigurationElementType(typeof(TextFormatterData))]
    public class TextFormatter : ILogFormatter
    {
        public const string DefaultTemplate =
            "Timestamp: {timestamp}{newline}Message: {message}{newline}Category: {category}{newline}Priority: {priority}{newline}" +
            "EventId: {eventid}{newline}Severity: {severity}{newline}Title:{title}{newline}Machine: {localMachine}{newline}" +
            "App Domain: {localAppDomain}{newline}ProcessId: {localProcessId}{newline}Process Name: {localProcessName}{newline}" +
            "Thread Name: {threadName}{newline}Win32 ThreadId:{win32ThreadId}{newline}";

        private static readonly Regex Token = new Regex(@"\{(\w+)(?:\(([^)]*)\))?\}", RegexOptions.Compiled);

        public TextFormatter() : this(null) { }

        public TextFormatter(string template)
        {
            Template = string.IsNullOrEmpty(template) ? DefaultTemplate : template;
        }

        public string Template { get; set; }

        public string Format(LogEntry log)
        {
            return Token.Replace(Template, m => Value(log, m.Groups[1].Value, m.Groups[2].Success ? m.Groups[2].Value : null) ?? m.Value);
        }

        private static string Value(LogEntry log, string token, string argument)
        {
            switch (token.ToLowerInvariant())
            {
                case "newline": return Environment.NewLine;
                case "tab": return "\t";
                case "message": return log.Message;
                case "title": return log.Title;
                case "category": return string.Join(", ", log.Categories);
                case "priority": return log.Priority.ToString(CultureInfo.InvariantCulture);
                case "eventid": return log.EventId.ToString(CultureInfo.InvariantCulture);
                case "severity": return log.Severity.ToString();
                case "machine": case "localmachine": return log.MachineName;
                case "appdomain": case "localappdomain": return log.AppDomainName;
                case "processid": case "localprocessid": return log.ProcessId;
                case "processname": case "localprocessname": return log.ProcessName;
                case "threadname": return log.ManagedThreadName;
                case "win32threadid": return log.Win32ThreadId;
                case "activity": return log.ActivityId.ToString("D", CultureInfo.InvariantCulture);
                case "timestamp":
                    if (string.IsNullOrEmpty(argument))
                    {
                        return log.TimeStampString;
                    }

                    return argument.StartsWith("local:", StringComparison.Ordinal)
                        ? log.TimeStamp.ToLocalTime().ToString(argument.Substring(6), CultureInfo.CurrentCulture)
                        : log.TimeStamp.ToString(argument, CultureInfo.CurrentCulture);
                // Unknown tokens leave the placeholder as written. That includes keyvalue and
                // dictionary, which the library's TextFormatter fills from ExtendedProperties.
                default: return null;
            }
        }
    }
}
