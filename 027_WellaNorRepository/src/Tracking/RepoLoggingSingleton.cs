using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Principal;
using WellaNor.Repository.TrackingModel;

namespace WellaNor.Repository.Tracking
{
    /// <summary>
    /// RepoLoggingSingleton provides objects and methods 
    /// for writing messages to the log and the repository tracking log.
    /// </summary>
    /// <remarks>
    /// Initialize must be called at startup before any message is written.
    /// </remarks>
    internal class RepoLoggingSingleton 
    {
        #region private class variables

        /// <summary>
        /// These ids are written as TrackingCategoryId on repository rows and returned by
        /// GetCategoryId for built-in names. Changing one moves every existing caller's entries to
        /// another category.
        /// </summary>
        private const int CategoryErrorId = 1;
        private const int CategoryWarningId = 2;
        private const int CategoryInfoId = 3;
        private const int CategoryTraceId = 4;
        private const int CategoryDebugId = 5;
        private const int CategoryPingId = 6;
        /// <summary>
        /// volatile so that a thread skipping the lock in Instance never sees a reference to a
        /// partly constructed object.
        /// </summary>
        private static volatile RepoLoggingSingleton instance;
        private bool hasBeenInitialized;
        private short sourceId;
        private string instanceName = string.Empty;
        private List<TraceEventType> severityLevelsForRepository = new List<TraceEventType>();
        private List<string> categoriesForRepository = new List<string>();
        private bool defaultWriteToRepository;
		/// <summary>
		/// Maps a custom category name to its tracking-store id, so WriteCustom looks up or creates
		/// each name at most once per process. Keys compare by exact case, unlike the built-in
		/// names.
		/// </summary>
		private Dictionary<string, int> cachedCategoryLookup = new Dictionary<string, int>();
        #endregion

        #region constructor

        // private constructor to prevent external classes
        // from attempting instantiation  
        private RepoLoggingSingleton()
        {
        }

        #endregion


        #region properties
        /// <summary>
        /// Instance property is responsible for enforcing a singleton
        /// object model.  If Missing the instance will be created. This
        /// method uses a thread safe double-check lock to prevent more
        /// than one instance being created.
        /// </summary>
        public static RepoLoggingSingleton Instance
        {
            get
            {                
                // The unlocked check keeps the common path lock-free once the instance exists. The
                // second check inside the lock stops a thread that waited on the lock from
                // creating another instance.
                if (instance == null)
                {
                    lock (syncLockObj)
                    {
                        if (instance == null)
                        {
                            instance = new RepoLoggingSingleton();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Gets or sets the write to repository controller.
        /// </summary>
        /// <value>The write to repository controller.</value>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public WriteToRepositoryController WriteToRepositoryController { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether write to repository.
        /// </summary>
        /// <value>
        ///     <c>true</c> if the entity should be written to repository; otherwise, <c>false</c>.
        /// </value>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public bool WriteToRepository
        {
            // Only consulted when WriteToRepositoryController is null. It defaults to false, so
            // nothing reaches the tracking store until one of the two is set.
            get { return defaultWriteToRepository; }
            set { defaultWriteToRepository = value; }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Reads InstanceName (required), the tracking source id, and the RepositoryLogSeverity and
        /// RepositoryLogCategory lists. The lists are appended to and never cleared, so a second
        /// call only adds duplicates, which the Contains checks ignore.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Initialize(short trackingSourceId)
        {
            hasBeenInitialized = true;
            var instanceName = System.Configuration.ConfigurationManager.AppSettings.Get("InstanceName");
            if (!string.IsNullOrEmpty(instanceName))
            {
                this.instanceName = instanceName;
            }
            else
            {
                throw new System.Configuration.ConfigurationErrorsException("AppSettings missing required setting: InstanceName");
            }

            // Tracking Source ID
            short sourceIdTmp;

            // A positive argument wins; zero or negative falls back to the TrackingSourceId
            // setting.
            if (trackingSourceId > 0)
            {
                this.sourceId = trackingSourceId;
            }
            else
            {
                string sourceIdStr = System.Configuration.ConfigurationManager.AppSettings["TrackingSourceId"];
                // A non-numeric value, or one outside the short range such as 40000, leaves
                // sourceId unchanged (0 on a first call), so the check below throws.
                if (!string.IsNullOrEmpty(sourceIdStr) && short.TryParse(sourceIdStr, out sourceIdTmp))
                {
                    this.sourceId = sourceIdTmp;
                }
            }

            if (this.sourceId <= 0)
            {
                throw new System.Configuration.ConfigurationErrorsException("Invalid parameter or AppSettings missing required setting: TrackingSourceId");
            }

            // Custom Logging Severity Levels

            var severityLevelsSetting = System.Configuration.ConfigurationManager.AppSettings.Get("RepositoryLogSeverity");
            if (!string.IsNullOrEmpty(severityLevelsSetting))
            {
                var severityLevels = severityLevelsSetting.Split(',');

                foreach (var severityLevel in severityLevels)
                {
                    try
                    {
                        // Names are matched case-sensitively against TraceEventType: "Warning,
                        // Information" works but "warning" does not. A failed entry is reported
                        // and skipped, and the remaining entries are still parsed.
                        var level = (TraceEventType)Enum.Parse(typeof(TraceEventType), severityLevel.Trim());

                        this.severityLevelsForRepository.Add(level);
                    }
                    catch
                    {
                        Common.Tracking.Logs.WriteException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "RepositoryLogSeverity Level '{0}' in configuration is not supported.", severityLevel));
                    }
                }
            }

            // Custom Log Categories
            var categorySetting = System.Configuration.ConfigurationManager.AppSettings.Get("RepositoryLogCategory");
            if (!string.IsNullOrEmpty(categorySetting))
            {
                var categories = categorySetting.Split(',');
                // Unlike severity levels, these entries are not trimmed and are later compared by
                // exact case. So "Info,Ping" matches the Info and Ping categories, while "Info,
                // Ping" stores " Ping", which matches nothing.
                this.categoriesForRepository.AddRange(categories);
            }

            // Always log errors to the repository.
            if (!this.severityLevelsForRepository.Contains(TraceEventType.Error))
            {
                // With Error in both lists, WriteError and WriteErrorFormatted reach the tracking
                // store whenever repository writing is on, whatever the settings say.
                this.severityLevelsForRepository.Add(TraceEventType.Error);
            }
            if (!this.categoriesForRepository.Contains("Error"))
            {
                this.categoriesForRepository.Add("Error");
            }
        }

        /// <summary>
        /// Writes the error.
        /// </summary>
        /// <param name="ex">Exception to write</param>
        public int WriteException(Exception ex)
        {
            // Returns the new tracking row id, or -1 when repository writing is off or the save
            // failed.
            return WriteExceptionToLogs(string.Empty, ex, false);
        }

        /// <summary>
        /// Writes the error.
        /// </summary>
        /// <param name="message">Short Message to use as a prefix</param>
        /// <param name="ex">Exception to write</param>
        public int WriteException(string message, Exception ex)
        {
            return WriteExceptionToLogs(message, ex, false);
        }

        /// <summary>
        /// Writes the warning exception.
        /// </summary>
        /// <param name="message">Short Message to use as a prefix</param>
        /// <param name="ex">Exception to write</param>
        public int WriteExceptionAsWarning(string message, Exception ex)
        {
            // Logged with Warning severity and category. Like all exception writes, it skips the
            // severity and category filters.
            return WriteExceptionToLogs(message, ex, true);
        }

        /// <summary>
        /// Writes an argument array to the log, errors have same priority as exceptions
        /// </summary>
        /// <param name="objects">Array of objects arguments that represent a log message.
        /// objects can be strings or HttpExceptions</param>
        public void WriteError(params object[] objects)
        {
            WriteObjectsToLogs(TraceEventType.Error, CategoryErrorId, "Error", objects);
        }

        /// <summary>
        /// Write a Debug statement
        /// </summary>
        /// <param name="objects">Array of objects arguments that represent a log message.
        /// objects can be strings or HttpExceptions</param>
        public void WriteDebug(params object[] objects)
        {
            // Debug, Trace and Ping all use Verbose severity, so listing Verbose in
            // RepositoryLogSeverity sends all three to the store. List a category name instead to
            // send only one.
            WriteObjectsToLogs(TraceEventType.Verbose, CategoryDebugId, "Debug", objects);
        }

        /// <summary>
        /// WriteTrace is for providing more granular debugging information that allows you to follow service
        /// and control flow throughout the application.
        /// </summary>
        /// <param name="objects">Array of objects arguments that represent a log message.
        /// objects can be strings or HttpExceptions</param>
        public void WriteTrace(params object[] objects)
        {
            WriteObjectsToLogs(TraceEventType.Verbose, CategoryTraceId, "Trace", objects);
        }

        /// <summary>
        /// Writes a message to the info log.
        /// </summary>
        /// <param name="objects">Array of objects arguments that represent a log message.
        /// objects can be strings, HttpExceptions or EntryHeader objects.</param>
        public void WriteInfo(params object[] objects)
        {
            WriteObjectsToLogs(TraceEventType.Information, CategoryInfoId, "Info", objects);
        }

        /// <summary>
        /// Writes a message to the warning log.
        /// </summary>
        /// <param name="objects">Array of objects arguments that represent a log message.
        /// objects can be strings, HttpExceptions</param>
        public void WriteWarning(params object[] objects)
        {
            WriteObjectsToLogs(TraceEventType.Warning, CategoryWarningId, "Warning", objects);
        }

        /// <summary>
        /// Writes a message to the Ping log.
        /// </summary>
        /// <param name="objects">Array of objects arguments that represent a log message.
        /// objects can be strings, HttpExceptions</param>
        /// <remarks>WritePing is for tracking each request/response that an external system makes to this feature</remarks>
        public void WritePing(params object[] objects)
        {
            WriteObjectsToLogs(TraceEventType.Verbose, CategoryPingId, "Ping", objects);
        }

        /// <summary>
        /// Writes to custom logs.
        /// </summary>
        /// <param name="severity">The severity.</param>
        /// <param name="categoryName">Name of the category.</param>
        /// <param name="args">The args.</param>
        public void WriteCustom(TraceEventType severity, string categoryName, params object[] args)
        {
	        // Built-in names resolve case-insensitively; a null categoryName throws from ToUpper.
	        var categoryId = GetCategoryId(categoryName);
			// Anything else, including "Ping", is treated as custom and resolved through the
			// cache, then the tracking store.
			if(categoryId <= 0)
			{
				lock (cachedCategoryLookup)
				{
				// category doesn't exist - need to add it to the tracking model
				if(cachedCategoryLookup.ContainsKey(categoryName))
				{
					// category already created, lets use that
					categoryId = cachedCategoryLookup[categoryName];
				}
				else
				{
					// If the lookup or insert fails, the error goes to the local log and
					// categoryId stays -1. The message below is still written.
					try
					{
						var trackingModelContext = ModelContextFactory.CreateModelContext<TrackingModelEntities>();
						// Lets a query with no match yield an empty result instead of throwing, so
						// FirstOrDefault returns null and the category is created.
						trackingModelContext.IgnoreResourceNotFoundException = true;
						// Reuses a category that already exists in the store instead of inserting
						// a duplicate.
						var trackingCategory = trackingModelContext.TrackingCategories.Where(c => c.Name == categoryName).FirstOrDefault();
						if(trackingCategory == null)
						{
							trackingCategory = new TrackingCategory { Name = categoryName, IsCustom = true };
							trackingModelContext.AddToTrackingCategories(trackingCategory);
							trackingModelContext.SaveChanges();
						}
						// For a new category this relies on SaveChanges filling Id from the insert
						// response.
						categoryId = trackingCategory.Id;	
						cachedCategoryLookup.Add(trackingCategory.Name, trackingCategory.Id);
					}
					catch(Exception ex)
					{
						Common.Tracking.Logs.WriteException("Error occurred writing to the respository tracking log", ex);
					}	
				}
				}
			}
			
			// Custom categories pass the same filter as built-in ones. They reach the store only
			// if the severity is configured or the name is listed in RepositoryLogCategory.
			WriteObjectsToLogs(severity, categoryId, categoryName, args);
        }

        /// <summary>
        /// Writes a string.Format style message to the debug log.
        /// </summary>
        /// <param name="format">A composite format string.</param>
        /// <param name="args">An object array that contains zero or more objects to format.</param>
        public void WriteDebugFormatted(string format, params object[] args)
        {
            WriteToLogsFormatted(TraceEventType.Verbose, CategoryDebugId, "Debug", format, args);
        }

        /// <summary>
        /// Writes a string.Format style message to the trace log.
        /// </summary>
        /// <param name="format">A composite format string.</param>
        /// <param name="args">An object array that contains zero or more objects to format.</param>
        public void WriteTraceFormatted(string format, params object[] args)
        {
            WriteToLogsFormatted(TraceEventType.Verbose, CategoryTraceId, "Trace", format, args);
        }

        /// <summary>
        /// Writes a string.Format style message to the info log.
        /// </summary>
        /// <param name="format">A composite format string.</param>
        /// <param name="args">An object array that contains zero or more objects to format.</param>
        public void WriteInfoFormatted(string format, params object[] args)
        {
            WriteToLogsFormatted(TraceEventType.Information, CategoryInfoId, "Info", format, args);
        }

        /// <summary>
        /// Writes a string.Format style message to the warning log.
        /// </summary>
        /// <param name="format">A composite format string.</param>
        /// <param name="args">An object array that contains zero or more objects to format.</param>
        public void WriteWarningFormatted(string format, params object[] args)
        {
            WriteToLogsFormatted(TraceEventType.Warning, CategoryWarningId, "Warning", format, args);
        }

        /// <summary>
        /// Writes a string.Format style message to the error log.
        /// </summary>
        /// <param name="format">A composite format string.</param>
        /// <param name="args">An object array that contains zero or more objects to format.</param>
        public void WriteErrorFormatted(string format, params object[] args)
        {
            WriteToLogsFormatted(TraceEventType.Error, CategoryErrorId, "Error", format, args);
        }

        /// <summary>
        /// Writes a string.Format style message to the debug log.
        /// </summary>
        /// <param name="format">A composite format string.</param>
        /// <param name="args">An object array that contains zero or more objects to format.</param>
        /// <remarks>WritePingFormatted is for tracking each request/response that an external system makes to this feature</remarks>
        public void WritePingFormatted(string format, params object[] args)
        {
            WriteToLogsFormatted(TraceEventType.Verbose, CategoryPingId, "Ping", format, args);
        }

        /// <summary>
        /// Writes a string.Format style message to custom logs.
        /// </summary>
        /// <param name="severity">The log severity.</param>
        /// <param name="categoryName">Name of the category to determine where to write the entry.
        /// Built-in categories are matched case-insensitively; an unrecognized category is created as a custom category.</param>
        /// <param name="format">The message format.</param>
        /// <param name="args">Message format arguments.</param>
        public void WriteCustomFormatted(TraceEventType severity, string categoryName, string format, params object[] args)
        {
            // Formatted once here with invariant culture, so 1.5 stays "1.5" on any server locale.
            // A format string with more placeholders than args throws FormatException to the
            // caller.
            this.WriteCustom(severity, categoryName, string.Format(System.Globalization.CultureInfo.InvariantCulture, format, args));
        }
        #endregion

        #region private helper methods
        /// <summary>
        /// Writes to logs.
        /// </summary>
        /// <param name="severity">The severity.</param>
        /// <param name="categoryId">The category id.</param>
        /// <param name="categoryName">Name of the category.</param>
        /// <param name="message">The message.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void WriteToLogs(TraceEventType severity, int categoryId, string categoryName, string message)
        {
            // Throws before anything is written, including the local log, if Initialize has not
            // run.
            CheckInitialised();
            // The local log is always written; everything below only decides the tracking-store
            // copy.
            Common.Tracking.Logs.WriteToLog(severity, categoryName, message);
            // The controller is invoked on every write, so repository output can be switched at
            // runtime. Without a controller, the WriteToRepository property decides.
            var writeToRepo = (this.WriteToRepositoryController == null) ? defaultWriteToRepository : this.WriteToRepositoryController();
            if (writeToRepo)
            {
                // Either match is enough. With RepositoryLogSeverity "Warning" and
                // RepositoryLogCategory "Ping", WriteWarning and WritePing go to the store but
                // WriteDebug does not.
                if (this.severityLevelsForRepository.Contains(severity) || this.categoriesForRepository.Contains(categoryName))
                {
                    try
                    {
                        var trackingModelContext = ModelContextFactory.CreateModelContext<TrackingModelEntities>();
                        TrackingLogItem newTrackingLogEntry = new TrackingLogItem()
                        {
                            MachineName = Environment.MachineName,
                            Severity = (short)severity,
                            UserName = WindowsIdentity.GetCurrent().Name,
                            LogDatetimeLocal = DateTime.Now,
                            LogDatetimeUTC = DateTime.UtcNow,
                            Message = message,
                            TrackingSourceId = this.sourceId,
                            TrackingCategoryId = categoryId,
                        };

                        if ( !string.IsNullOrWhiteSpace(this.instanceName) )
                        {
                            newTrackingLogEntry.InstanceName = this.instanceName;
                        }

                        trackingModelContext.AddToTrackingLogItems(newTrackingLogEntry);
                        trackingModelContext.SaveChanges();
                    }
                    catch (Exception ex)
                    {
                        // Store failures are logged locally and not rethrown, so the caller does
                        // not fail because the tracking-store write failed.
                        Common.Tracking.Logs.WriteException("Error occurred writing to the repository tracking log", ex);
                    }
                }
            }   
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private int WriteExceptionToLogs(string message, Exception exceptionObject, bool writeAsWarning)
        {
            CheckInitialised();

            TraceEventType severity = writeAsWarning ? TraceEventType.Warning : TraceEventType.Error;
            int categoryId = writeAsWarning ? CategoryWarningId : CategoryErrorId;
            string categoryName = writeAsWarning ? "Warning" : "Error";

            Common.Tracking.Logs.WriteToLog(severity, categoryName, WellaNor.Common.Tracking.LoggingFormatter.FormatMessage(false, message, exceptionObject));

            // have to do the string manipulation here rather than in 
            // FormatMessage because FormatMessage does not return the exception

            string messageWithException = string.Empty;
            string stackTrace = string.Empty;
            if (exceptionObject != null)
            {
                // The tracking row gets the prefix, the outer message and one level of inner
                // exception; deeper inner exceptions are left out. For example: "Save failed",
                // then "Timeout", then the InnerException label with "Socket closed", one per
                // line.
                messageWithException = message + Environment.NewLine + exceptionObject.Message;
                stackTrace             = exceptionObject.StackTrace;

                if (exceptionObject.InnerException != null)
                {
                    messageWithException = messageWithException + Environment.NewLine + AssemblyStrings.InnerException + exceptionObject.InnerException.Message;
                    stackTrace = stackTrace + Environment.NewLine + AssemblyStrings.InnerException + exceptionObject.InnerException.StackTrace;
                }
            }
            else
            {
                // With no exception, the row carries just the message and an empty stack trace.
                messageWithException = message;
            }

            // No severity or category filter here. With repository writing on, every exception is
            // stored, including those written as warnings.
            var writeToRepo = (this.WriteToRepositoryController == null) ? defaultWriteToRepository : this.WriteToRepositoryController();
            if (writeToRepo)
            {
                try
                {
                    var trackingModelContext = ModelContextFactory.CreateModelContext<TrackingModelEntities>();
                    TrackingLogItem newTrackingLogEntry = new TrackingLogItem()
                    {
                        MachineName = Environment.MachineName,
                        Severity = (short)severity,
                        UserName = WindowsIdentity.GetCurrent().Name,
                        LogDatetimeLocal = DateTime.Now,
                        LogDatetimeUTC = DateTime.UtcNow,
                        TrackingSourceId = this.sourceId,
                        TrackingCategoryId = categoryId,                        
                        Message = messageWithException,
                        StackTrace = stackTrace
                    };

                    if (!string.IsNullOrWhiteSpace(this.instanceName))
                    {
                        newTrackingLogEntry.InstanceName = this.instanceName;
                    }

                    trackingModelContext.AddToTrackingLogItems(newTrackingLogEntry);
                    trackingModelContext.SaveChanges();
                    // Id is set by SaveChanges from the insert response; callers can use it to
                    // refer to the stored row.
                    return newTrackingLogEntry.Id;
                }
                catch (Exception ex)
                {
                    Common.Tracking.Logs.WriteException("Error occurred writing to the repository tracking log", ex);
                }
            }
            return -1;
        }
        #endregion

        #region worker methods
        /// <summary>
        /// Writes to logs formatted.
        /// </summary>
        /// <param name="severity">The severity.</param>
        /// <param name="categoryId">The category id.</param>
        /// <param name="categoryName">Name of the category.</param>
        /// <param name="format">The format.</param>
        /// <param name="args">The args.</param>
        private void WriteToLogsFormatted(TraceEventType severity, int categoryId, string categoryName, string format, params object[] args)
        {
            // NOTE: FormatMessage is not used here because it skips over single string args passed in and is just passing the format through
            this.WriteToLogs(severity, categoryId, categoryName, string.Format(System.Globalization.CultureInfo.InvariantCulture, format, args));
        }

        /// <summary>
        /// Writes to logs objects.
        /// </summary>
        /// <param name="severity">The severity.</param>
        /// <param name="categoryId">The category id.</param>
        /// <param name="categoryName">Name of the category.</param>
        /// <param name="objects">The objects.</param>
        private void WriteObjectsToLogs(TraceEventType severity, int categoryId, string categoryName, params object[] objects)
        {
            this.WriteToLogs(severity, categoryId, categoryName, WellaNor.Common.Tracking.LoggingFormatter.FormatMessage(objects));
        }

        /// <summary>
        /// Checks the initialised.
        /// </summary>
        private void CheckInitialised()
        {
            if (!hasBeenInitialized)
            {
                throw new Common.Tracking.NotInitializedException("Repository logging not initialized.  Call the Initialize at startup.");
            }
        }

        /// <summary>
        /// Gets the category id.
        /// </summary>
        /// <param name="categoryName">Name of the category.</param>
        /// <returns>The category id.</returns>
        private int GetCategoryId(string categoryName)
        {
            // Upper-casing with invariant culture makes the match culture-independent, so "info",
            // "Info" and "INFORMATION" all give CategoryInfoId.
            switch (categoryName.ToUpper(System.Globalization.CultureInfo.InvariantCulture))
            {
                // Critical shares the Error category id; the severity passed by the caller is
                // kept.
                case "CRITICAL":
                    return CategoryErrorId;
                case "ERROR":
                    return CategoryErrorId;
                case "WARNING":
                    return CategoryWarningId;
                case "INFO":
                case "INFORMATION":
                    return CategoryInfoId;
                case "TRACE":
                    return CategoryTraceId;
                case "DEBUG":
                    return CategoryDebugId;
                default:
                    return -1;
            }
        }
        #endregion

        // lock the whole static class from multiple threads from messing with it
        private static object syncLockObj = new object();

    }
}
