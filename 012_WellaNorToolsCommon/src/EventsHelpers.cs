/*
 * Installs and removes workflow event definitions held by a repository data service. An XML event
 * configuration file is first checked against an XSD embedded in this assembly, then deserialized
 * into an eventConfig, and each entity event in it becomes an EntityEventDefinition with its
 * filters. Each definition is linked to the highest-revision workflow with the given name and to a
 * repository entity found by entity and model name, and everything is sent as one batch.
 * Uninstalling finds every event definition whose workflow has the given name, deletes its filters
 * and then the definition, and saves. Each public method builds its own data context from the
 * "MetaModel" data URI, so nothing is shared between calls.
 */
namespace WellaNor.Tools.Common
{
    using System;
    using System.Collections.Generic;
    using System.Data.Services.Client;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    using WellaNor.Repository;
    using WellaNor.Repository.RepositoryModel;

    /// <summary>
    /// Helper methods for adding/removing events
    /// </summary>
    public static class EventsHelpers
    {
        /// <summary>
        /// Uploads an event configuration file to the Repository service
        /// </summary>
        /// <param name="fileName">the name of the file to upload</param>
        [SuppressMessage("Microsoft.Security", "CA2103:ReviewImperativeSecurity", Justification = "Only adding objects to repository service requires security")]
        public static void InstallEventConfig(string fileName)
        {
            // Passes a null repository address; how null is resolved is up to
            // ModelContextFactory.GetModelDataUri.
            InstallEventConfig(fileName, null);
        }

        /// <summary>
        /// Uploads an event configuration file to the repository service
        /// </summary>
        /// <param name="fileName">the name of the file to upload</param>
        /// <param name="httpRootRepository">The address of the repository service</param>
        [SuppressMessage("Microsoft.Security", "CA2103:ReviewImperativeSecurity", Justification = "Only adding objects to repository service requires security")]
        public static void InstallEventConfig(string fileName, string httpRootRepository)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }

            // The context only stages changes until SaveEventConfig saves them, so a file that
            // fails validation or deserialization throws before anything is added to the
            // repository.
            RepositoryModelEntities dataContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository));

            eventConfig config = LoadEventConfig(fileName);
            SaveEventConfig(dataContext, config);
        }

        /// <summary>
        /// Returns all event definitions
        /// </summary>
        /// <returns>List of event definitions</returns>
        public static IEnumerable<EntityEventDefinition> GetEventDefinitions()
        {
            // Same as the other overload, with a null repository address.
            return GetEventDefinitions(null);
        }

        /// <summary>
        /// Returns all event definitions
        /// </summary>
        /// <param name="httpRootRepository">The address of the repository service</param>
        /// <returns>List of event definitions</returns>
        public static IEnumerable<EntityEventDefinition> GetEventDefinitions(string httpRootRepository)
        {
            RepositoryModelEntities dataContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository));

            // Expand asks the service to return each definition's Entity and WorkflowDefinition in
            // the same response. The query is lazy: nothing is fetched until the caller enumerates
            // it, and each enumeration sends a new request.
            return dataContext.EntityEventDefinitions.Expand(ee => ee.Entity).Expand(ee => ee.WorkflowDefinition);
        }

        /// <summary>
        /// Removes all events for a workflow, named workflowDefinitionName
        /// </summary>
        /// <param name="workflowDefinitionName">the name suffix of the workflow</param>
        [SuppressMessage("Microsoft.Security", "CA2103:ReviewImperativeSecurity", Justification = "Only adding objects to repository service requires security")]
        public static void UninstallEvents(string workflowDefinitionName)
        {
            UninstallEvents(workflowDefinitionName, null);
        }

        /// <summary>
        /// Removes all events for a workflow, named workflowDefinitionName
        /// </summary>
        /// <param name="workflowDefinitionName">the name suffix of the workflow</param>
        /// <param name="httpRootRepository">The address of the repository service</param>
        [SuppressMessage("Microsoft.Security", "CA2103:ReviewImperativeSecurity", Justification = "Only adding objects to repository service requires security")]
        public static void UninstallEvents(string workflowDefinitionName, string httpRootRepository)
        {
            // A null name is rejected here. An empty or unknown name reaches the existence check
            // below instead.
            if (workflowDefinitionName == null)
            {
                throw new ArgumentNullException("workflowDefinitionName");
            }

            RepositoryModelEntities dataContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository));

            // *** Specify query options we use on expanded objects I're going to delete, so they're
            // *** really here when we're deleting them.
            if (dataContext.WorkflowDefinitions.Where(wd => wd.Name == workflowDefinitionName).Count() == 0)
            {
                // The match is exact equality on Name, not a suffix match. A name with no workflow
                // fails here before anything is queued for deletion.
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, ToolStrings.WorkflowNonexistent, workflowDefinitionName));
            }

            // The filters are expanded so the inner loop has them to delete. ToList materializes
            // the results so the loop does not enumerate the live query while objects are being
            // deleted. Definitions of every revision sharing the name are matched.
            IEnumerable<EntityEventDefinition> eventDefinitions = dataContext.EntityEventDefinitions
                .Expand(e => e.EntityEventFilters)
                .Where(e => e.WorkflowDefinition.Name == workflowDefinitionName)
                .ToList();

            foreach (EntityEventDefinition eventDefinition in eventDefinitions)
            {
                // Each definition's filters are queued for deletion before the definition they
                // point to, so the requests go out child first.
                foreach (EntityEventFilter filter in eventDefinition.EntityEventFilters)
                {
                    dataContext.DeleteObject(filter);
                }

                dataContext.DeleteObject(eventDefinition);
            }

            // Default save options send each delete as its own request, unlike the single batch
            // used when installing.
            dataContext.SaveChanges();
        }

        /// <summary>
        /// Validates the file against the embedded schema, then deserializes it. The file is opened
        /// twice, once for each step. Schema errors surface as ArgumentException, and a result that
        /// is not an eventConfig surfaces as InvalidOperationException naming the file.
        /// </summary>
        [SuppressMessage("Microsoft.Security.Xml", "CA3053:UseXmlSecureResolver", Justification = "Prefer not to resolve local schemas anyway; parsing only trusted input.")]
        [SuppressMessage("Microsoft.Security.Xml", "CA3054:DoNotUseInsecureDtdProcessing", Justification = "Prefer not to resolve local schemas anyway; parsing only trusted input.")]
        [SuppressMessage("Microsoft.Security.Xml", "CA3055:DoNotUseXmlTransform", Justification = "Prefer not to resolve local schemas anyway; parsing only trusted input.")]
        [SuppressMessage("Microsoft.Security.Xml", "CA3059:DoNotUseUnvalidatedXsltTransform", Justification = "Prefer not to resolve local schemas anyway; parsing only trusted input.")]
        public static eventConfig LoadEventConfig(string configFileName)
        {
            eventConfig config = null;

            // Validation must come first, so a malformed or invalid document is reported with the
            // schema message rather than as a serializer error.
            ValidateEventConfig(configFileName);

            XmlSerializer serializer = new XmlSerializer(typeof(eventConfig));
            using (XmlReader reader = XmlReader.Create(configFileName))
            {
                // The as cast yields null instead of a cast exception, and the check below turns
                // that into the file-named error.
                config = serializer.Deserialize(reader) as eventConfig;
            }

            if (config == null)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, ToolStrings.EventConfigFileNotLoaded, configFileName));
            }

            return config;
        }

        /// <summary>
        /// Every object is only added to the context and linked in memory. A missing workflow or
        /// entity throws before the final SaveChanges, so nothing from this config is sent.
        /// </summary>
        private static void SaveEventConfig(RepositoryModelEntities dataContext, eventConfig config)
        {
            // ***
            // *** Sort by revision, choosing latest revision for duplicate workflow names (which we are
            // *** pretty wildly assuming will be installed from different XML documents)
            // ***

            IEnumerable<IGrouping<string, WorkflowDefinition>> workflowNamespaces = dataContext.WorkflowDefinitions.ToList().GroupBy(wf => wf.Name);
            // The definitions are fetched in full and grouped in memory, keeping the highest
            // revision per name. For example, revisions 1, 3 and 2 of workflow "A" map "A" to
            // revision 3. Grouping guarantees unique keys, so ToDictionary cannot hit a duplicate.
            Dictionary<string, WorkflowDefinition> workflows = workflowNamespaces.ToDictionary(
                                                                                    wfg => wfg.Key,
                                                                                    wfg => wfg.OrderByDescending(wf => wf.Revision).First()
                                                                                    );

            foreach (eventConfigEntityEvent entityEvent in config.entityEvent)
            {
                // *** We can't set all the links here while it's merely in memory; we will just toss
                // *** a number of related objects at the RepositoryService while SaveChanges() is running.
                EntityEventDefinition eventDefinition = new EntityEventDefinition { Create = entityEvent.create, Delete = entityEvent.delete, Update = entityEvent.update };
                // The definition is tracked as added before any links to it are recorded.
                dataContext.AddToEntityEventDefinitions(eventDefinition);

                // Filters are optional: an entity event with no entityFilter elements gets a
                // definition with no filters.
                if (entityEvent.entityFilter != null)
                {
                    foreach (eventConfigEntityEventEntityFilter filter in entityEvent.entityFilter)
                    {
                        EntityEventFilter filterObject = new EntityEventFilter { Expression = filter.expression, PropertyName = filter.property, Value = filter.value, EntityEventDefinition = eventDefinition };
                        dataContext.AddToEntityEventFilters(filterObject);
                        // Assigning the navigation property alone is not tracked by the client
                        // context. SetLink records the relationship so it is sent on save.
                        dataContext.SetLink(filterObject, e => e.EntityEventDefinition, eventDefinition);
                    }
                }

                WorkflowDefinition workflowDefinition;
                // The lookup is exact and case-sensitive, using the dictionary's default comparer.
                // TryGetValue leaves workflowDefinition null when the name is absent.
                workflows.TryGetValue(entityEvent.workflow, out workflowDefinition);
                if (workflowDefinition == null)
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, ToolStrings.WorkflowNotFound, entityEvent.workflow));
                }

                dataContext.SetLink(eventDefinition, ed => ed.WorkflowDefinition, workflowDefinition);

                // Each entity event sends its own query to the service. If several entities match
                // both names, the first returned is used.
                RepositoryEntity targetEntity = dataContext.RepositoryEntities.Where(e => e.Name == entityEvent.entity && e.Model.Name == entityEvent.model).FirstOrDefault();

                if (targetEntity == null)
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, ToolStrings.EntityCannotBeFound, entityEvent.entity, entityEvent.model));
                }

                dataContext.SetLink(eventDefinition, ed => ed.Entity, targetEntity);
            }

            // Batch sends all the queued adds and links in a single request.
            dataContext.SaveChanges(SaveChangesOptions.Batch);
        }

        /// <summary>
        /// Reads the whole file through a validating reader and throws ArgumentException carrying
        /// the first validation message. XML that is not well formed throws from Read itself
        /// instead.
        /// </summary>
        [SuppressMessage("Microsoft.Security.Xml", "CA3053:UseXmlSecureResolver", Justification = "Prefer not to resolve local schemas anyway; parsing only trusted input.")]
        [SuppressMessage("Microsoft.Security.Xml", "CA3054:DoNotUseInsecureDtdProcessing", Justification = "Prefer not to resolve local schemas anyway; parsing only trusted input.")]
        [SuppressMessage("Microsoft.Security.Xml", "CA3055:DoNotUseXmlTransform", Justification = "Prefer not to resolve local schemas anyway; parsing only trusted input.")]
        [SuppressMessage("Microsoft.Security.Xml", "CA3059:DoNotUseUnvalidatedXsltTransform", Justification = "Prefer not to resolve local schemas anyway; parsing only trusted input.")]
        private static void ValidateEventConfig(string configFilename)
        {
            XmlReaderSettings settings = new XmlReaderSettings();

            // setup validation
            List<string> reasons = new List<string>();
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            // The resource name must match the embedded XSD's manifest name exactly.
            Stream schemaResource = executingAssembly.GetManifestResourceStream("WellaNor.Tools.Common.Schemas.WorkflowConfig.xsd");

            // The callback throws if the embedded schema itself cannot be read, so a broken schema
            // is reported apart from an invalid config file.
            XmlSchema schema = XmlSchema.Read(schemaResource, (o, e) => { throw Diagnostics.InvalidOperationException(ToolStrings.FailedToLoadEventConfigSchema); });

            settings.Schemas.Add(schema);
            settings.ValidationType = ValidationType.Schema;

            // Messages are collected rather than thrown, so validation runs over the whole
            // document before any decision is made.
            settings.ValidationEventHandler += (o, args) => reasons.Add(args.Message);

            using (XmlReader reader = XmlReader.Create(configFilename, settings))
            {
                // The empty loop reads to the end so that every node passes through the schema
                // validator.
                while (reader.Read())
                {
                }

                if (reasons.Count > 0)
                {
                    // Only the first collected message is reported, formatted with the current
                    // culture.
                    throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, ToolStrings.InvalidEventConfig, reasons.First()));
                }
            }
        }
    }
}
