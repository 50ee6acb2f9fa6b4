// Stand-in for Enterprise Library Logging (Microsoft.Practices.EnterpriseLibrary.Logging.Configuration):
// the "loggingConfiguration" section, read from a config file or built in code, and the LogWriter it makes.
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Logging.Formatters;
using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;

namespace Microsoft.Practices.EnterpriseLibrary.Logging.Configuration
{
    /// <summary>The logging block's configuration section.</summary>
    public class LoggingSettings : ConfigurationSection, ITypeRegistrationsProvider
    {
        public const string SectionName = "loggingConfiguration";

        [ConfigurationProperty("name", DefaultValue = "")]
        public string Name
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }

        [ConfigurationProperty("tracingEnabled", DefaultValue = true)]
        public bool TracingEnabled
        {
            get { return (bool)this["tracingEnabled"]; }
            set { this["tracingEnabled"] = value; }
        }

        [ConfigurationProperty("defaultCategory", DefaultValue = "")]
        public string DefaultCategory
        {
            get { return (string)this["defaultCategory"]; }
            set { this["defaultCategory"] = value; }
        }

        [ConfigurationProperty("logWarningsWhenNoCategoriesMatch", DefaultValue = true)]
        public bool LogWarningWhenNoCategoriesMatch
        {
            get { return (bool)this["logWarningsWhenNoCategoriesMatch"]; }
            set { this["logWarningsWhenNoCategoriesMatch"] = value; }
        }

        [ConfigurationProperty("listeners")]
        public TraceListenerDataCollection TraceListeners
        {
            get { return (TraceListenerDataCollection)this["listeners"]; }
        }

        [ConfigurationProperty("formatters")]
        public FormatterDataCollection Formatters
        {
            get { return (FormatterDataCollection)this["formatters"]; }
        }

        [ConfigurationProperty("categorySources")]
        public NamedElementCollection<TraceSourceData> TraceSources
        {
            get { return (NamedElementCollection<TraceSourceData>)this["categorySources"]; }
        }

        /// <summary>
        /// The library's section also reads a logFilters element for category, priority and enabled
        /// filters. This stub declares no such property, so a file that has that element fails to
        /// load, because ConfigurationSection rejects unrecognized elements. BuildLogWriter also
        /// builds no filters.
        /// </summary>
        [ConfigurationProperty("specialSources")]
        public SpecialTraceSourcesData SpecialTraceSources
        {
            get { return (SpecialTraceSourcesData)this["specialSources"]; }
        }

        public static LoggingSettings GetLoggingSettings(IConfigurationSource configurationSource)
        {
            return (LoggingSettings)configurationSource.GetSection(SectionName);
        }

        public object CreateInstance(Type serviceType, IConfigurationSource configurationSource)
        {
            // The library's LoggingSettings gives the container type registrations, from which it
            // builds the writer, sources, listeners and formatters. This stub instead builds a
            // LogWriter at once and gives null for every other service type.
            return serviceType == typeof(LogWriter) ? BuildLogWriter() : null;
        }

        /// <summary>Builds the formatter named <paramref name="name"/>, or null when there is none.</summary>
        public ILogFormatter BuildFormatter(string name)
        {
            var data = string.IsNullOrEmpty(name) ? null : Formatters.Get(name);
            return data == null ? null : data.BuildFormatter();
        }

        /// <summary>Builds every listener once and the sources that share them.</summary>
        public LogWriter BuildLogWriter()
        {
            var listeners = TraceListeners.ToDictionary(l => l.Name, l => l.BuildTraceListener(this), StringComparer.OrdinalIgnoreCase);
            Func<TraceSourceData, LogSource> source = data => data == null ? null
                : new LogSource(data.Name, data.TraceListeners.Select(r =>
                {
                    TraceListener listener;
                    if (!listeners.TryGetValue(r.Name, out listener))
                    {
                        throw new ConfigurationErrorsException("Trace source '" + data.Name + "' names unknown listener '" + r.Name + "'");
                    }

                    return listener;
                }).ToList(), data.DefaultLevel, data.AutoFlush);

            return new LogWriter(
                TraceSources.Select(source).ToList(),
                source(SpecialTraceSources.AllEventsTraceSource),
                source(SpecialTraceSources.NotProcessedTraceSource),
                source(SpecialTraceSources.ErrorsTraceSource),
                DefaultCategory,
                TracingEnabled,
                LogWarningWhenNoCategoriesMatch);
        }
    }

    /// <summary>The listeners; each "add" element is read as its listenerDataType (or its listener type's data class).</summary>
    public class TraceListenerDataCollection : PolymorphicConfigurationElementCollection<TraceListenerData>
    {
        protected override string ElementTypeAttributeName { get { return TraceListenerData.ListenerDataTypeProperty; } }
    }

    public class FormatterDataCollection : PolymorphicConfigurationElementCollection<FormatterData>
    {
    }

    /// <summary>Configuration of one trace listener.</summary>
    public class TraceListenerData : NameTypeConfigurationElement
    {
        public const string ListenerDataTypeProperty = "listenerDataType";
        private const string TraceOutputOptionsProperty = "traceOutputOptions";
        private const string FilterProperty = "filter";

        public TraceListenerData() { }

        protected TraceListenerData(string name, Type traceListenerType, TraceOptions traceOutputOptions)
            : this(name, traceListenerType, traceOutputOptions, SourceLevels.All)
        {
        }

        protected TraceListenerData(string name, Type traceListenerType, TraceOptions traceOutputOptions, SourceLevels filter)
            : base(name, traceListenerType)
        {
            ListenerDataTypeName = GetType().AssemblyQualifiedName;
            TraceOutputOptions = traceOutputOptions;
            Filter = filter;
        }

        [ConfigurationProperty(ListenerDataTypeProperty, DefaultValue = "")]
        public string ListenerDataTypeName
        {
            get { return (string)this[ListenerDataTypeProperty]; }
            set { this[ListenerDataTypeProperty] = value; }
        }

        [ConfigurationProperty(TraceOutputOptionsProperty, DefaultValue = TraceOptions.None)]
        public TraceOptions TraceOutputOptions
        {
            get { return (TraceOptions)this[TraceOutputOptionsProperty]; }
            set { this[TraceOutputOptionsProperty] = value; }
        }

        [ConfigurationProperty(FilterProperty, DefaultValue = SourceLevels.All)]
        public SourceLevels Filter
        {
            get { return (SourceLevels)this[FilterProperty]; }
            set { this[FilterProperty] = value; }
        }

        /// <summary>Builds the listener and gives it this element's name, output options and filter.</summary>
        public TraceListener BuildTraceListener(LoggingSettings settings)
        {
            var listener = CoreBuildTraceListener(settings);
            listener.Name = Name;
            listener.TraceOutputOptions = TraceOutputOptions;
            if (Filter != SourceLevels.All)
            {
                listener.Filter = new EventTypeFilter(Filter);
            }

            return listener;
        }

        /// <summary>
        /// Calls the listener type's widest constructor whose parameters all match this element's
        /// configuration properties by name; an ILogFormatter parameter gets the formatter named by the
        /// "formatter" property.
        /// </summary>
        protected virtual TraceListener CoreBuildTraceListener(LoggingSettings settings)
        {
            // The library's listener data classes each name the listener constructor to call. This
            // stub picks one by matching parameter names to configuration properties, so a
            // listener whose constructor parameters are not named like its attributes throws
            // ConfigurationErrorsException here.
            foreach (var constructor in Type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                var parameters = constructor.GetParameters();
                var args = new object[parameters.Length];
                var matched = true;
                for (var i = 0; i < parameters.Length && matched; i++)
                {
                    if (parameters[i].ParameterType == typeof(ILogFormatter))
                    {
                        args[i] = settings.BuildFormatter(PropertyValue("formatter") as string);
                        continue;
                    }

                    var property = Properties.Cast<ConfigurationProperty>()
                        .FirstOrDefault(p => string.Equals(p.Name, parameters[i].Name, StringComparison.OrdinalIgnoreCase));
                    matched = property != null && parameters[i].ParameterType.IsAssignableFrom(property.Type);
                    if (matched)
                    {
                        args[i] = this[property];
                    }
                }

                if (matched)
                {
                    return (TraceListener)constructor.Invoke(args);
                }
            }

            throw new ConfigurationErrorsException("No constructor of " + Type + " matches the configuration of listener " + Name);
        }

        private object PropertyValue(string name)
        {
            var property = Properties.Cast<ConfigurationProperty>().FirstOrDefault(p => p.Name == name);
            return property == null ? null : this[property];
        }
    }

    /// <summary>A listener of any type derived from CustomTraceListener; unknown attributes go to the listener's Attributes.</summary>
    public class CustomTraceListenerData : TraceListenerData
    {
        private readonly NameValueCollection attributes = new NameValueCollection();

        public CustomTraceListenerData() { }

        public CustomTraceListenerData(string name, Type type, string initData)
            : base(name, type, TraceOptions.None)
        {
            InitData = initData;
        }

        [ConfigurationProperty("initializeData", DefaultValue = "")]
        public string InitData
        {
            get { return (string)this["initializeData"]; }
            set { this["initializeData"] = value; }
        }

        [ConfigurationProperty("formatter", DefaultValue = "")]
        public string Formatter
        {
            get { return (string)this["formatter"]; }
            set { this["formatter"] = value; }
        }

        public NameValueCollection Attributes
        {
            get { return attributes; }
        }

        protected override bool OnDeserializeUnrecognizedAttribute(string name, string value)
        {
            attributes[name] = value;
            return true;
        }

        protected override TraceListener CoreBuildTraceListener(LoggingSettings settings)
        {
            var listener = (TraceListener)(string.IsNullOrEmpty(InitData)
                ? Activator.CreateInstance(Type)
                : Activator.CreateInstance(Type, InitData));
            foreach (string key in attributes)
            {
                listener.Attributes[key] = attributes[key];
            }

            var custom = listener as CustomTraceListener;
            if (custom != null)
            {
                custom.Formatter = settings.BuildFormatter(Formatter);
            }

            return listener;
        }
    }

    /// <summary>Configuration of a FlatFileTraceListener.</summary>
    public class FlatFileTraceListenerData : TraceListenerData
    {
        public FlatFileTraceListenerData() { }

        public FlatFileTraceListenerData(string name, string fileName, string header, string footer, string formatterName)
            : base(name, typeof(FlatFileTraceListener), TraceOptions.None)
        {
            FileName = fileName;
            Header = header;
            Footer = footer;
            Formatter = formatterName;
        }

        [ConfigurationProperty("fileName", DefaultValue = "trace.log")]
        public string FileName
        {
            get { return (string)this["fileName"]; }
            set { this["fileName"] = value; }
        }

        [ConfigurationProperty("header", DefaultValue = "----------------------------------------")]
        public string Header
        {
            get { return (string)this["header"]; }
            set { this["header"] = value; }
        }

        [ConfigurationProperty("footer", DefaultValue = "----------------------------------------")]
        public string Footer
        {
            get { return (string)this["footer"]; }
            set { this["footer"] = value; }
        }

        [ConfigurationProperty("formatter", DefaultValue = "")]
        public string Formatter
        {
            get { return (string)this["formatter"]; }
            set { this["formatter"] = value; }
        }
    }

    /// <summary>Configuration of a formatter; a formatter type without its own data class is made with its default constructor.</summary>
    public class FormatterData : NameTypeConfigurationElement
    {
        public FormatterData() { }

        public FormatterData(string name, Type formatterType) : base(name, formatterType) { }

        public virtual ILogFormatter BuildFormatter()
        {
            return (ILogFormatter)Activator.CreateInstance(Type);
        }
    }

    public class TextFormatterData : FormatterData
    {
        public TextFormatterData() { }

        public TextFormatterData(string name, string template) : base(name, typeof(TextFormatter))
        {
            Template = template;
        }

        [ConfigurationProperty("template", DefaultValue = "")]
        public string Template
        {
            get { return (string)this["template"]; }
            set { this["template"] = value; }
        }

        public override ILogFormatter BuildFormatter()
        {
            return new TextFormatter(Template);
        }
    }

    /// <summary>A category (or special) source: its level and the names of its listeners.</summary>
    public class TraceSourceData : NamedConfigurationElement
    {
        public TraceSourceData() { }

        public TraceSourceData(string name, SourceLevels defaultLevel) : this(name, defaultLevel, true) { }

        public TraceSourceData(string name, SourceLevels defaultLevel, bool autoFlush) : base(name)
        {
            DefaultLevel = defaultLevel;
            AutoFlush = autoFlush;
        }

        [ConfigurationProperty("switchValue", DefaultValue = SourceLevels.All)]
        public SourceLevels DefaultLevel
        {
            get { return (SourceLevels)this["switchValue"]; }
            set { this["switchValue"] = value; }
        }

        [ConfigurationProperty("autoFlush", DefaultValue = true)]
        public bool AutoFlush
        {
            get { return (bool)this["autoFlush"]; }
            set { this["autoFlush"] = value; }
        }

        [ConfigurationProperty("listeners")]
        public NamedElementCollection<TraceListenerReferenceData> TraceListeners
        {
            get { return (NamedElementCollection<TraceListenerReferenceData>)this["listeners"]; }
        }
    }

    public class TraceListenerReferenceData : NamedConfigurationElement
    {
        public TraceListenerReferenceData() { }

        public TraceListenerReferenceData(string name) : base(name) { }
    }

    /// <summary>The sources for all events, for entries of no configured category, and for logging errors.</summary>
    public class SpecialTraceSourcesData : ConfigurationElement
    {
        [ConfigurationProperty("allEvents")]
        public TraceSourceData AllEventsTraceSource
        {
            get { return Configured((TraceSourceData)this["allEvents"]); }
            set { this["allEvents"] = value; }
        }

        [ConfigurationProperty("notProcessed")]
        public TraceSourceData NotProcessedTraceSource
        {
            get { return Configured((TraceSourceData)this["notProcessed"]); }
            set { this["notProcessed"] = value; }
        }

        [ConfigurationProperty("errors")]
        public TraceSourceData ErrorsTraceSource
        {
            get { return Configured((TraceSourceData)this["errors"]); }
            set { this["errors"] = value; }
        }

        // An element absent from the file reads as an empty default: a source without listeners is none.
        private static TraceSourceData Configured(TraceSourceData data)
        {
            return data == null || data.TraceListeners.Count == 0 ? null : data;
        }
    }
}
