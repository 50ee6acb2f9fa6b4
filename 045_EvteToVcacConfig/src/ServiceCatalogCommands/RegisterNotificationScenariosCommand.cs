/*
 * Reads a notification scenarios XML file, validates it against an XSD embedded in the assembly,
 * and registers the scenarios it lists. Execute takes the file path from -c/--Config or uses a
 * default relative path, and calls LoadConfig. LoadConfig first runs ValidateConfig and then
 * deserializes the file into notificationScenariosConfig. The scenarios are reshaped into a
 * dictionary keyed by id and passed to Registration.RegisterNotificationScenarios. Any exception,
 * including a validation failure, is printed and gives exit code 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using WellaNor.Common.Parsing;
using EvteTo.Cafe.Client;
using EvteTo.VcacConfig.ComponentRegistryCommands;

namespace EvteTo.VcacConfig.ServiceCatalogCommands
{
    internal static class RegisterNotificationScenariosCommand
    {
        /// <summary>
        /// Used only when -c/--Config is not given.
        /// </summary>
        private const string DefaultNotificationScenariosConfigFileName =
            @"NotificationScenarios/NotificationScenariosConfig.xml";

        public static CommandLineSubCommand CommandDefinition
        {
            get
            {
                return new CommandLineSubCommand
                {
                    IndexName = "RegisterNotificationScenarios",
                    HelpMessage = ConfigStrings.CmdRegisterNotificationScenariosHelpMessage,
                    ExecuteCommand = Execute,
                    CommandLineArguments =
                    {
                        new CommandLineArgument
                        {
                            CommandFlags = { "-c", "--Config" },
                            IndexName = ConfigStrings.ConfigFileArgumentName,
                            HelpMessage = ConfigStrings.HelpConfigFileArgument,
                            RequireArgument = false,
                            TakesValue = true
                        },
                        Arguments.Verbose()
                    }
                };
            }
        }

        [SuppressMessage(
            "Microsoft.Design", 
            "CA1031:DoNotCatchGeneralExceptionTypes", 
            Justification = "Handle, display unhandled exceptions")]
        public static int Execute(CommandLineParser parser)
        {
            try
            {
                // Looks the argument up by the IndexName given to the Config argument above. A
                // null result means the option was absent.
                string configFile = parser.GetArgument(ConfigStrings.ConfigFileArgumentName) ??
                                    DefaultNotificationScenariosConfigFileName;

                notificationScenariosConfig configFileContent = LoadConfig(configFile);

                if (configFileContent == null)
                {
                    throw new InvalidOperationException(
                        string.Format(
                            CultureInfo.InvariantCulture,
                            ConfigStrings.NotificationScenariosConfigNotLoaded,
                            configFile));
                }

                // Create dictionary using format specified by Registration.RegisterNotificationScenarios()'s spec
                var notificationScenarios = new Dictionary<string, ArrayList>();
                // Example: a scenario with id "s1" becomes "s1" mapped to an ArrayList holding its
                // name, description and enabled value in that order. A repeated id makes
                // Dictionary.Add throw an ArgumentException, which fails the command.
                foreach (notificationScenariosConfigNotificationScenario configNotificationScenario in configFileContent.notificationScenario)
                {
                    notificationScenarios.Add(
                        configNotificationScenario.id,
                        new ArrayList { configNotificationScenario.name, configNotificationScenario.description, configNotificationScenario.enabled });
                }

                Registration.RegisterNotificationScenarios(notificationScenarios);
            }
            catch (Exception e)
            {
                if (parser.IsArgumentSet(Arguments.VerboseIndex))
                {
                    Console.WriteLine(e);
                }
                else
                {
                    Console.WriteLine(e.Message);
                }

                return 1;
            }

            return 0;
        }

        private static notificationScenariosConfig LoadConfig(string configFileName)
        {
            notificationScenariosConfig config = null;

            // Validation runs first, so the file is read twice: once to check it against the
            // schema and once to deserialize it.
            ValidateConfig(configFileName);

            var serializer = new XmlSerializer(typeof(notificationScenariosConfig));
            using (XmlReader reader = XmlReader.Create(configFileName))
            {
                config = serializer.Deserialize(reader) as notificationScenariosConfig;
            }

            return config;
        }

        private static void ValidateConfig(string configFileName)
        {
            var reasons = new List<string>();

            Assembly thisAssembly = Assembly.GetExecutingAssembly();
            Stream schemaStream = thisAssembly.GetManifestResourceStream("EvteTo.VcacConfig.NotificationScenarios.NotificationScenariosConfig.xsd");

            // Problems in the embedded schema itself throw at once, while problems in the document
            // are collected below.
            XmlSchema schema = XmlSchema.Read(schemaStream, (ValidationEventHandler)((o, e) => { throw new InvalidOperationException(e.Message); }));

            var settings = new XmlReaderSettings();
            settings.Schemas.Add(schema);
            settings.ValidationType = ValidationType.Schema;
            // Collecting messages instead of throwing lets the reader go through the whole
            // document before the result is judged.
            settings.ValidationEventHandler += (o, args) => reasons.Add(args.Message);

            // Read the file; exceptions will be thrown for null and empty string file names.
            using (XmlReader reader = XmlReader.Create(configFileName, settings))
            {
                // limited read to run the validation and check how it went
                while (reader.Read()) ;
            }

            // All validation messages are gathered, but only the first is reported in the
            // exception.
            if (reasons.Count > 0)
            {
                throw new ArgumentException(reasons.First());
            }
        }
    }
}
