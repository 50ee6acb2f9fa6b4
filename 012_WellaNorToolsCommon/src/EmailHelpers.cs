namespace WellaNor.Tools.Common
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    using WellaNor.Repository;
    using WellaNor.Repository.CoreModel;
    using WellaNor.Repository.RepositoryModel;

    /// <summary>
    /// Static helper class with email template utilities.
    /// </summary>
    public static class EmailHelpers
    {
        /// <summary>
        /// Creates the template.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="displayName">Display name of the template.</param>
        /// <param name="description">The description.</param>
        /// <param name="subjectXslt">The subject template.</param>
        /// <param name="bodyXslt">The body template.</param>
        /// <param name="httpRootRepository">A <see cref="T:System.String" /> that returns the root URI of the repository being connected to.</param>
        public static void CreateTemplate(string name, string displayName, string description, string subjectXslt, string bodyXslt, string httpRootRepository = "")
        {
            // An empty root is passed as it is to GetModelDataUri, which differs from
            // InstallFromConfig, where an empty root selects the default context.
            CoreModelEntities dataContext = ModelContextFactory.CreateModelContext<CoreModelEntities>(ModelContextFactory.GetModelDataUri("CoreModel", httpRootRepository));
            EmailTemplate template = new EmailTemplate
            {
                Name = name,
                DisplayName = displayName,
                Description = description,
                SubjectTemplate = subjectXslt,
                BodyTemplate = bodyXslt
            };

            dataContext.AddToEmailTemplates(template);
            dataContext.SaveChanges();
        }

        /// <summary>
        /// Installs the templates from config.
        /// </summary>
        /// <param name="configFileName">Name of the config file.</param>
        /// <param name="httpRootRepository">A <see cref="T:System.String" /> that returns the root URI of the repository being connected to.</param>
        /// <param name="templatePath">A <see cref="T:System.String" /> that returns the path containing the email templates.</param>
        public static void InstallFromConfig(string configFileName, string templatePath, string httpRootRepository = "")
        {
            emailTemplateConfig triggerConfig = LoadConfig(configFileName);

            CoreModelEntities dataContext = null;
            // Null or empty selects the default CoreModel context; any other value builds the URI
            // from the given root.
            if (string.IsNullOrEmpty(httpRootRepository))
            {
                dataContext = ModelContextFactory.CreateModelContext<CoreModelEntities>();
            }
            else
            {
                dataContext = ModelContextFactory.CreateModelContext<CoreModelEntities>(ModelContextFactory.GetModelDataUri("CoreModel", httpRootRepository));
            }

            // Templates are only queued in this loop and sent in a single save at the end, so a
            // file read that fails partway adds no templates.
            foreach (emailTemplateConfigTemplate template in triggerConfig.template)
            {
                EmailTemplate triggerTemplate = new EmailTemplate
                {
                    Name = template.name,
                    DisplayName = template.displayName,
                    Description = template.description
                };

                // look for subject template
                using (StreamReader reader = new StreamReader(templatePath.TrimEnd('\\') + "\\" + template.subjectXslt))
                {
                    triggerTemplate.SubjectTemplate = reader.ReadToEnd();
                }

                // The body is optional; when it is left out, BodyTemplate stays unset.
                if (!string.IsNullOrEmpty(template.bodyXslt))
                {
                    using (StreamReader reader = new StreamReader(System.IO.Path.Combine(templatePath, template.bodyXslt)))
                    {
                        triggerTemplate.BodyTemplate = reader.ReadToEnd();
                    }
                }

                dataContext.AddToEmailTemplates(triggerTemplate);
            }

            // A single SaveChanges sends all the templates; a name that already exists is not
            // checked for here.
            dataContext.SaveChanges();
        }

        /// <summary>
        /// Loads the config.
        /// </summary>
        /// <param name="configFileName">Name of the config file.</param>
        /// <returns>The resulting email template configuration.</returns>
        /// <exception cref="System.InvalidOperationException">Event Config File could not be loaded.</exception>
        private static emailTemplateConfig LoadConfig(string configFileName)
        {
            emailTemplateConfig config = null;
            // The config is checked against the schema first, so deserialization only runs on
            // files that pass the schema.
            ValidateConfig(configFileName);
            XmlSerializer serializer = new XmlSerializer(typeof(emailTemplateConfig));
            using (XmlReader reader = XmlReader.Create(configFileName))
            {
                config = serializer.Deserialize(reader) as emailTemplateConfig;
            }

            // Deserialize can give back null or some other type, and the cast turns both into
            // null, which is reported as a load failure.
            if (config == null)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, ToolStrings.EventConfigFileNotLoaded, configFileName));
            }

            return config;
        }

        /// <summary>
        /// Validates the config.
        /// </summary>
        /// <param name="configFilename">The config filename.</param>
        /// <exception cref="System.ArgumentException">Invalid Event Config File.</exception>
        /// <exception cref="System.InvalidOperationException">Failed to load Config Schema.</exception>
        private static void ValidateConfig(string configFilename)
        {
            List<string> reasons = new List<string>();
            Assembly assembly = Assembly.GetExecutingAssembly();
            // The schema is an embedded resource, so its name must follow the project's default
            // namespace and folder path.
            Stream stream = assembly.GetManifestResourceStream("WellaNor.Tools.Common.Schemas.EmailTemplateConfig.xsd");
            XmlSchema schema = XmlSchema.Read(stream, delegate { throw Diagnostics.InvalidOperationException(ToolStrings.FailedToLoadEventConfigSchema); });
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.Schemas.Add(schema);
            settings.ValidationType = ValidationType.Schema;
            // Schema errors are collected instead of thrown, so the whole file is read before
            // anything is reported.
            settings.ValidationEventHandler += delegate(object o, ValidationEventArgs args)
            {
                reasons.Add(args.Message);
            };

            using (XmlReader reader = XmlReader.Create(configFilename, settings))
            {
                // Reading to the end is what runs the validation; the content itself is not used.
                while (reader.Read())
                { // no op.
                }

                if (reasons.Count > 0)
                {
                    // Only the first of the collected messages is shown, even if several were
                    // found.
                    throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, ToolStrings.InvalidEventConfig, reasons.First()));
                }
            }
        }
    }
}
