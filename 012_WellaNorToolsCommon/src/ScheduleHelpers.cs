namespace WellaNor.Tools.Common
{
    using System;
    using System.Collections.Generic;
    using System.Data.SqlTypes;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    using WellaNor.Repository;
    using WellaNor.Repository.RepositoryModel;

    /// <summary>
    /// Provides common methods to support consistent host environment schedule installation
    /// </summary>
    public static class ScheduleHelpers
    {
        private const string Once = "once";
        private const string Recurring = "recurring";
        private const string Daily = "daily";
        private const string Weekly = "weekly";
        private const string Monthly = "monthly";

        /// <summary>
        /// Installs a schedule config file
        /// </summary>
        /// <param name="fileName">The name of the file to install</param>
        public static void InstallScheduleConfig(string fileName)
        {
            InstallScheduleConfig(fileName, null);
        }

        /// <summary>
        /// Installs a schedule config file at the specified repository 
        /// </summary>
        /// <param name="fileName">The name of the file to install</param>
        /// <param name="httpRootRepository">The repository location</param>
        public static void InstallScheduleConfig(string fileName, string httpRootRepository)
        {
            // A null repository location is passed through to GetModelDataUri unchanged; the
            // overloads without a location rely on this.
            RepositoryModelEntities repoContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository));
            // Validation and loading finish before anything is added to the context, so a file
            // that fails either step leaves the repository unchanged.
            scheduleConfig config = LoadAndValidateScheduleConfig(fileName);
            SaveScheduleConfig(config, repoContext);
        }

        /// <summary>
        /// Installs a single schedule
        /// </summary>
        /// <param name="schedule">The schedule to installed</param>
        /// <param name="httpRootRepository">The repository location</param>
        public static void InstallOneSchedule(scheduleConfigScheduleWorkflow schedule, string httpRootRepository)
        {
            RepositoryModelEntities repoContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository));

            // The single schedule is wrapped in a config so it goes through the same save path as
            // a file, but it skips schema validation.
            scheduleConfig config = new scheduleConfig()
            {
                version = "1.0.0.0",
                scheduleWorkflow = new scheduleConfigScheduleWorkflow[] { schedule }
            };

            SaveScheduleConfig(config, repoContext);
        }

        /// <summary>
        /// Gets a list of all the schedules
        /// </summary>        
        /// <returns>The list of all schedules</returns>
        public static IEnumerable<WorkflowSchedule> GetWorkflowSchedulers()
        {
            return GetWorkflowSchedulers(null);
        }

        /// <summary>
        /// Gets a list of schedules from the repository specified
        /// </summary>
        /// <param name="httpRootRepository">The repository location</param>
        /// <returns>The list of schedules from the specified repository location</returns>
        public static IEnumerable<WorkflowSchedule> GetWorkflowSchedulers(string httpRootRepository)
        {
            RepositoryModelEntities repoContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository));
            // The query is returned unexecuted; it runs against the repository each time the
            // result is enumerated, with each schedule's workflow definition loaded alongside it.
            return repoContext.WorkflowSchedules.Expand(sc => sc.WorkflowDefinition);
        }

        /// <summary>
        /// Uninstalls a schedule based on the name specified
        /// </summary>
        /// <param name="workflowName">The name of the schedule to uninstall</param>
        public static void UninstallScheduleByName(string workflowName)
        {
            UninstallScheduleByName(workflowName, null);
        }

        /// <summary>
        /// Uninstalls a schedule based on the name specified at a repository location
        /// </summary>
        /// <param name="workflowName">The name of the schedule to uninstall</param>
        /// <param name="httpRootRepository">The repository location</param>
        public static void UninstallScheduleByName(string workflowName, string httpRootRepository)
        {
            RepositoryModelEntities repoContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository));

            // The name must match at least one workflow definition; a name that matches but has no
            // schedules removes nothing and does not throw.
            if (repoContext.WorkflowDefinitions.Where(w => w.Name == workflowName && true).Count() == 0)
            {
                throw Diagnostics.InvalidOperationException(ToolStrings.WorkflowNotFound, workflowName);
            }

            // ToList runs the query once before the loop, so the deletions below do not change the
            // set being enumerated.
            var scheduleIds = repoContext.WorkflowSchedules
                .Where(s => s.WorkflowDefinition.Name == workflowName)
                .ToList()
                .Select(s => s.Id);
            
            foreach (var id in scheduleIds)
            {
                // Each deletion opens its own context and saves on its own, so a failure part way
                // leaves earlier schedules removed.
                UninstallSchedule(id, httpRootRepository);
            }
        }

        /// <summary>
        /// Uninstalls a schedule based on the Id specified
        /// </summary>
        /// <param name="scheduleId">The Id of the schedule to uninstall</param>
        public static void UninstallSchedule(int scheduleId)
        {
            UninstallSchedule(scheduleId, null);
        }

        /// <summary>
        /// Uninstalls a schedule based on the Id specified at a repository location
        /// </summary>
        /// <param name="scheduleId">The Id of the schedule to uninstall</param>
        /// <param name="httpRootRepository">The repository location</param>
        public static void UninstallSchedule(int scheduleId, string httpRootRepository)
        {
            RepositoryModelEntities repoContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository));
            var scheduleToDelete = repoContext.WorkflowSchedules.Where(sc => sc.Id == scheduleId && true).FirstOrDefault();

            // FirstOrDefault yields null when no schedule has the id, which is reported as an
            // error rather than ignored.
            if (scheduleToDelete == default(WorkflowSchedule))
            {
                throw Diagnostics.InvalidOperationException(ToolStrings.ScheduleIdNotFound, scheduleId);
            }

            repoContext.DeleteObject(scheduleToDelete);
            repoContext.SaveChanges();
        }

        /// <summary>
        /// Loads a schedule config file
        /// </summary>
        /// <param name="scheduleFilename">The name of the schedule config file to load</param>
        /// <returns>The populated scheduleConfig</returns>
        internal static scheduleConfig LoadAndValidateScheduleConfig(string scheduleFilename)
        {
            // Ensure the config is valid before using it
            ValidateScheduleConfig(scheduleFilename);

            scheduleConfig scheduleConfig;
            XmlSerializer configLoaderSerializer = new XmlSerializer(typeof(scheduleConfig));

            // The file is opened a second time for deserialization because the validating reader
            // has already been read to the end.
            using (XmlReader configReader = XmlReader.Create(scheduleFilename))
            {
                scheduleConfig = configLoaderSerializer.Deserialize(configReader) as scheduleConfig;
            }

            // The null check guards against a document that deserializes to something other than
            // scheduleConfig through the as cast.
            if (scheduleConfig == null)
            {
                throw Diagnostics.InvalidOperationException(ToolStrings.ScheduleConfigFileNotLoaded, scheduleFilename);
            }

            return scheduleConfig;
        }

        /// <summary>
        /// Save the schedules to the repository
        /// </summary>
        /// <param name="config">Schedule Config which contains workflow schedule information</param>
        /// <param name="repoContext">The Repository DataServiceContext object to connect the repository with</param>
        private static void SaveScheduleConfig(scheduleConfig config, RepositoryModelEntities repoContext)
        {
            // Every entry in the file becomes a new schedule; installing the same file again adds
            // duplicate schedules.
            foreach (scheduleConfigScheduleWorkflow scheduleWorkflow in config.scheduleWorkflow)
            {
                WorkflowSchedule workflowSchedule = new WorkflowSchedule();
                // The schedule is tracked by the context before the definition lookup, so if that
                // lookup throws, it stays tracked and unsaved, and schedules saved earlier in the
                // loop stay saved.
                repoContext.AddToWorkflowSchedules(workflowSchedule);

                var workflows = repoContext.WorkflowDefinitions.Where(w => w.Name == scheduleWorkflow.workflow && true);

                // With several revisions under the same name, the schedule links to the one with
                // the highest revision.
                WorkflowDefinition scheduleWorkflowDefinition = workflows.OrderByDescending(wf => wf.Revision).FirstOrDefault();

                if (scheduleWorkflowDefinition == null)
                {
                    throw Diagnostics.ArgumentException(ToolStrings.WorkflowNotFound, scheduleWorkflow.workflow);
                }

                workflowSchedule.WorkflowDefinition = scheduleWorkflowDefinition;
                workflowSchedule.Name = scheduleWorkflowDefinition.Name;

                if (!string.IsNullOrEmpty(scheduleWorkflow.name))
                {
                    workflowSchedule.Name = scheduleWorkflow.name;
                }

                workflowSchedule.Description = scheduleWorkflowDefinition.Description;
                if (!string.IsNullOrEmpty(scheduleWorkflow.description))
                {
                    workflowSchedule.Description = scheduleWorkflow.description;
                }

                workflowSchedule.IsActive = true;
                // SetLink records the relationship in the context so that SaveChanges sends it to
                // the service; assigning the navigation property alone does not.
                repoContext.SetLink(workflowSchedule, ws => ws.WorkflowDefinition, scheduleWorkflowDefinition);

                AddScheduleSettings(workflowSchedule, scheduleWorkflow);
                // Each schedule is saved as it is built, so a failure on a later entry leaves
                // earlier entries installed.
                repoContext.SaveChanges();
            }

            repoContext.SaveChanges();
        }

        /// <summary>
        /// Adds the respective schedule items to the workflow schedule
        /// </summary>
        /// <param name="workflowSchedule">Schedule to be populated with schedule settings</param>
        /// <param name="scheduleConfig">Workflow schedule information</param>
        private static void AddScheduleSettings(WorkflowSchedule workflowSchedule, scheduleConfigScheduleWorkflow scheduleConfig)
        {
            if (scheduleConfig.Item is scheduleConfigScheduleWorkflowOnceSchedule)
            {
                // Dates earlier than the smallest SQL datetime cannot be stored, so they are
                // rejected here instead of failing when the repository saves them.
                if (((scheduleConfigScheduleWorkflowOnceSchedule)scheduleConfig.Item).dateTime >= (SqlDateTime.MinValue).Value)
                {
                    // Start times are stored in UTC; a value of unspecified kind is treated as
                    // local time by ToUniversalTime.
                    workflowSchedule.StartDatetime = ((scheduleConfigScheduleWorkflowOnceSchedule)scheduleConfig.Item).dateTime.ToUniversalTime();
                }
                else
                {
                    throw Diagnostics.InvalidOperationException(ToolStrings.SqlDateTimeMinValueError);
                }
            }
            
            if (scheduleConfig.Item is scheduleConfigScheduleWorkflowRecurringSchedule)
            {
                scheduleConfigScheduleWorkflowRecurringSchedule scheduleSettings = scheduleConfig.Item as scheduleConfigScheduleWorkflowRecurringSchedule;
                // Only the hour and minute parts of the interval count; seconds are dropped. For
                // example 01:30:45 gives 30 + 1 * 60 = 90 minutes.
                workflowSchedule.IntervalMinutes = (scheduleSettings.interval.Minute + (scheduleSettings.interval.Hour * 60));
                if (scheduleSettings.startDatetimeSpecified)
                {
                    workflowSchedule.StartDatetime = scheduleSettings.startDatetime.ToUniversalTime();
                }                
            }

            if (scheduleConfig.Item is scheduleConfigScheduleWorkflowDailySchedule)
            {
                scheduleConfigScheduleWorkflowDailySchedule scheduleSettings = scheduleConfig.Item as scheduleConfigScheduleWorkflowDailySchedule;
                DateTime dateTime = scheduleSettings.timeOfDay;
                // Seconds since midnight: 02:15:30 gives 30 + (15 + 2 * 60) * 60 = 8130. The
                // weekly and monthly branches compute the same value with a different grouping.
                workflowSchedule.TimeOfDay = (dateTime.Second + ((dateTime.Minute + (dateTime.Hour * 60)) * 60));
                if (scheduleSettings.startDatetimeSpecified)
                {
                    workflowSchedule.StartDatetime = scheduleSettings.startDatetime.ToUniversalTime();
                }
            }

            if (scheduleConfig.Item is scheduleConfigScheduleWorkflowWeeklySchedule)
            {
                scheduleConfigScheduleWorkflowWeeklySchedule scheduleSettings = scheduleConfig.Item as scheduleConfigScheduleWorkflowWeeklySchedule;
             
                DateTime dateTime = scheduleSettings.timeOfDay;
                workflowSchedule.TimeOfDay = dateTime.Second + (dateTime.Minute * 60) + (dateTime.Hour * 3600);
                // The day of week is stored as a 16-bit integer; the conversion throws if the
                // configured value cannot be converted or is out of that range.
                workflowSchedule.DayOfWeek = Convert.ToInt16(scheduleSettings.dayOfWeek, CultureInfo.InvariantCulture);
                if (scheduleSettings.startDatetimeSpecified)
                {
                    workflowSchedule.StartDatetime = scheduleSettings.startDatetime.ToUniversalTime();    
                }
            }

            if (scheduleConfig.Item is scheduleConfigScheduleWorkflowMonthlySchedule)
            {
                scheduleConfigScheduleWorkflowMonthlySchedule scheduleSettings = scheduleConfig.Item as scheduleConfigScheduleWorkflowMonthlySchedule;
                
                DateTime dateTime = scheduleSettings.timeOfDay;
                workflowSchedule.TimeOfDay = dateTime.Second + (dateTime.Minute * 60) + (dateTime.Hour * 3600);
                workflowSchedule.DayOfWeek = Convert.ToInt16(scheduleSettings.dayOfWeek, CultureInfo.InvariantCulture);
                workflowSchedule.OccurrenceOfMonth = Convert.ToInt16(scheduleSettings.occurrenceOfMonth, CultureInfo.InvariantCulture);
                if (scheduleSettings.startDatetimeSpecified)
                {
                    workflowSchedule.StartDatetime = scheduleSettings.startDatetime.ToUniversalTime();
                }
            }

            // This replaces the description already set by the caller, including the one taken
            // from the workflow definition, with the configured text or an empty string.
            workflowSchedule.Description = scheduleConfig.description == null ? string.Empty : scheduleConfig.description;
        }

        /// <summary>
        /// Validates the schduleConfig file
        /// </summary>
        /// <param name="scheduleFilename">Path to the scheduleConfig file</param>
        /// <exception cref="ArgumentException">XSD Validation error</exception>
        /// <exception cref="InvalidOperationException">Schedule config validating error</exception>
        private static void ValidateScheduleConfig(string scheduleFilename)
        {
            // Setup a validation specific configuration for schedule config xml serializer
            XmlReaderSettings configValidatorSettings = new XmlReaderSettings();

            // Setup a collection to hold the validation reasons
            List<string> reasons = new List<string>();

            // Setup the schema for the configSchema to aid the validation
            Assembly assembly = Assembly.GetAssembly(typeof(scheduleConfig));
            // The schema is an embedded resource of the assembly that defines scheduleConfig, so
            // the name must match the resource name built into that assembly.
            Stream configXsdStream = assembly.GetManifestResourceStream("WellaNor.Tools.Common.Schemas.ScheduleConfig.xsd");
            XmlSchema configSchema = XmlSchema.Read(
                configXsdStream,
                delegate(object o, ValidationEventArgs e)
                {
                    // Any schema read error or warning aborts loading the schema rather than
                    // validating against a partial schema.
                    throw Diagnostics.InvalidOperationException(ToolStrings.FailedToLoadScheduleConfigSchema);
                });
            configValidatorSettings.Schemas.Add(configSchema);

            // Setup the XML reader seetings
            configValidatorSettings.ValidationType = ValidationType.Schema;
            // Validation problems are collected instead of thrown, so the whole file is read and
            // every reason is gathered before the decision is made.
            configValidatorSettings.ValidationEventHandler += delegate(object o, ValidationEventArgs args)
            {
                reasons.Add(args.Message);
            };

            // Open the file and see if they are valid
            XmlReader configValidatorReader = XmlReader.Create(scheduleFilename, configValidatorSettings);
            using (configValidatorReader)
            {
                // Run through the file once to check for validation events
                while (configValidatorReader.Read())
                {
                }

                // Now check the reasons and throw an exception if they are invalid
                if (reasons.Count > 0)
                {
                    // Only the first collected reason goes into the exception, even when the file
                    // has several problems.
                    throw Diagnostics.ArgumentException(ToolStrings.InvalidScheduleConfig, reasons.First());
                }
            }
        }
    }
}
