using WellaNor.ManagementModel;
using WellaNor.Repository;
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
namespace WellaNor.Tools.Common
{
    public static class OperationHelpers
    {
        /// <summary>
        /// Installs a new operation to the database.
        /// </summary>
        /// <param name="fileName">
        /// A path to the xml configuration file that contains
        /// the custom operation definitions.
        /// </param>
        /// <remarks>
        /// Assumption: the OData service is on the local machine.
        /// </remarks>
        public static void InstallOperation(string fileName)
        {
            // A null root makes the model URI fall back to the default service location.
            InstallOperation(fileName, null);
        }

        /// <summary>
        /// Installs a new operation to the database.
        /// </summary>
        /// <param name="fileName">
        /// A path to the xml configuration file that contains
        /// the custom operation definitions.
        /// </param>
        /// <param name="httpRootRepository">
        /// The root URL (http:// or https://) of the OData service.
        /// </param>
        public static void InstallOperation(string fileName,
            string httpRootRepository)
        {
            //load the model context
            var dataContext = ModelContextFactory.CreateModelContext<ManagementModelEntities>(
                ModelContextFactory.GetModelDataUri(typeof(ManagementModelEntities).Name, httpRootRepository));
            // Validation finishes before saving, so a rejected file changes nothing.
            var operations = LoadAndValidateOperationConfiguration(fileName, dataContext);
            SaveLoadedOperation(operations, dataContext);
        }


        /// <summary>
        /// Returns the list of all machine operations installed for the current plugin.
        /// </summary>
        /// <returns>Returns the list of all machine operations.</returns>
        public static IEnumerable<MachineOperation> GetMachineOperations()
        {
            return GetMachineOperations(null);
        }

        /// <summary>
        /// Returns the list of all machine operations installed on a specified
        /// OData service.
        /// </summary>
        /// <param name="httpRootRepository">
        /// The root URL (http:// or https://) of the OData service.
        /// </param>
        /// <returns>Returns the list of all machine operations.</returns>
        public static IEnumerable<MachineOperation> GetMachineOperations(
            string httpRootRepository)
        {
            //load the model context
            var dataContext = ModelContextFactory.CreateModelContext<ManagementModelEntities>(
                ModelContextFactory.GetModelDataUri(typeof(ManagementModelEntities).Name, httpRootRepository));

            // The query is returned without being run; it is sent to the service when the caller
            // enumerates it.
            return dataContext.MachineOperations;
        }

        /// <summary>
        /// Deletes an operation from the database after asking for confirmation.
        /// </summary>
        /// <param name="operationName">The name corresponding to an existing operation in the database.</param>
        /// <param name="forceYes">Indicates if a Yes answer should be assumed without asking the user.</param>
        /// <remarks>
        /// Assumption: the OData service is installed on the local machine.
        /// </remarks>
        public static void DeleteOperation(string operationName, bool forceYes)
        {
            DeleteOperation(operationName, forceYes, null);
        }



        /// <summary>
        /// Deletes an operation from the database after asking for confirmation.
        /// </summary>
        /// <param name="operationName">The name corresponding to an existing operation in the database.</param>
        /// <param name="forceYes">Indicates if a Yes answer should be assumed without asking the user.</param>
        /// <param name="httpRootRepository">
        /// The root URL (http:// or https://) of the OData service.
        /// </param>
        public static void DeleteOperation(string operationName, bool forceYes,
            string httpRootRepository)
        {
            //load the model context
            var dataContext = ModelContextFactory.CreateModelContext<ManagementModelEntities>(
                ModelContextFactory.GetModelDataUri(typeof(ManagementModelEntities).Name, httpRootRepository));
            // VirtualMachineTemplates is expanded so the prompt can show how many templates use
            // this operation without a further request.
            var operation = dataContext.MachineOperations.Expand(mo => mo.VirtualMachineTemplates).Where(mo => mo.Name == operationName).FirstOrDefault();
            if (operation == null)
            {
                // An unknown name is an error rather than a silent no-op, so a caller can tell
                // nothing was deleted.
                throw Diagnostics.InvalidOperationException(ToolStrings.ErrorOperationDoesNotExist, operationName);
            }
            var answer = ToolStrings.Yes;
            if (!forceYes)
            {
                Console.WriteLine(String.Format(CultureInfo.InvariantCulture, ToolStrings.ConfirmDeleteOperation, operation.VirtualMachineTemplates.Count()));
                Console.WriteLine(String.Format(CultureInfo.InvariantCulture, ToolStrings.YesNo, ToolStrings.Yes, ToolStrings.No));
                // ReadLine returns null when input is redirected and exhausted; the empty string
                // keeps the comparison below from failing.
                answer = Console.ReadLine() ?? string.Empty;
            }
            // Accepts either the full Yes word or its first letter alone, compared
            // case-insensitively. Empty input, including end of input from a closed console,
            // matches neither and leaves the operation in place.
            if (answer.ToUpperInvariant() == ToolStrings.Yes.ToUpperInvariant() || 
                (answer.Length == 1 && answer.ToUpperInvariant()[0] == ToolStrings.Yes.ToUpperInvariant()[0]))
            {
                dataContext.DeleteObject(operation);
                dataContext.SaveChanges();
                Console.WriteLine(ToolStrings.OperationRemoved);
            }
        }



        static System.Xml.Schema.ValidationEventHandler eh;
        /// <summary>
        /// Runs every check before anything is saved, so a bad operation anywhere in the file stops
        /// the whole install.
        /// </summary>
        private static customOperations LoadAndValidateOperationConfiguration(string fileName, ManagementModelEntities dataContext)
        {
            //Load schema configuration from embedded schema file and perform xml validation
            ValidateOperationConfig(fileName);
            
            customOperations loadedOperation = null;

            //Load object from configuration file
            var serializer = new XmlSerializer(typeof(customOperations));
            using (XmlReader r = XmlReader.Create(fileName))
            {
                // The cast yields null if the root element does not deserialize to
                // customOperations. The schema check above is relied on to keep that from
                // happening.
                loadedOperation = serializer.Deserialize(r) as customOperations;
            }

            // An empty file passes through as an error here instead of saving nothing.
            if (loadedOperation.operation == null || loadedOperation.operation.Length == 0)
            {
                throw Diagnostics.InvalidOperationException(ToolStrings.ErrorMustHaveOperations);
            }
            foreach (var operation in loadedOperation.operation)
            {
                if (operation.authorizedTasks == null || operation.authorizedTasks.Length == 0)
                {
                    throw Diagnostics.InvalidOperationException(string.Format(CultureInfo.CurrentCulture, ToolStrings.ErrorOperationMustHaveTasks, operation.name));
                }

                //Check if operation has already been loaded
                if (dataContext.MachineOperations.Where(m => m.Name == operation.name).Count() > 0)
                {
                    throw Diagnostics.InvalidOperationException(string.Format(CultureInfo.CurrentCulture, ToolStrings.ErrorOperationAlreadyExists, operation.name));
                }
            }
            return loadedOperation;
        }
   

        /// <summary>
        /// Turns each loaded definition into a MachineOperation with a new Guid and adds it to the
        /// context.
        /// </summary>
        private static void SaveLoadedOperation(customOperations operations, ManagementModelEntities dataContext)
        {
            foreach (var operation in operations.operation)
            {
                var machineStates = string.Empty;
                var authorizedRoles = string.Empty;
                if (operation.machineStates != null)
                {
                    foreach (var state in operation.machineStates)
                    {
                        // Each state is wrapped in brackets and the results are joined, e.g.
                        // states A and B give "[A][B]". No states gives an empty string.
                        machineStates += string.Format(CultureInfo.InvariantCulture, "[{0}]", state);
                    }
                }
                foreach (var task in operation.authorizedTasks)
                {
                    // Tasks use the same bracket form and are stored in TaskName. authorizedTasks
                    // is known to be non-empty here because loading rejected any operation without
                    // tasks.
                    authorizedRoles += string.Format(CultureInfo.InvariantCulture, "[{0}]", task);
                }
                dataContext.AddToMachineOperations(new MachineOperation
                {
                    Id = Guid.NewGuid(),
                    DefaultDisplayName = operation.displayName,
                    DisplayStates = machineStates,
                    IconUri = operation.iconUri,
                    MenuOrder = operation.menuOrderIndex,
                    Name = operation.name,
                    TaskName = authorizedRoles,
                    UriTemplate = operation.uriTemplate
                });
                // Saving inside the loop sends each operation on its own, so a failure partway
                // leaves the earlier operations in the database. The duplicate check ran
                // beforehand against the database only, so two entries with the same name in one
                // file both pass it.
                dataContext.SaveChanges();
            }
        }

        /// <summary>
        /// Checks the file against the schema embedded in the assembly that defines
        /// customOperations, and throws an ArgumentException naming the first problem found.
        /// </summary>
        private static void ValidateOperationConfig(string operationFilename)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            List<string> reasons = new List<string>();

            Assembly thisAssembly = Assembly.GetAssembly(typeof(customOperations));
            Stream schemaStream = thisAssembly.GetManifestResourceStream("WellaNor.Tools.Common.Schemas.CustomOperationConfig.xsd");

            // A problem in the embedded schema itself ends the load at once with a schema-load
            // error, kept apart from errors in the user's file.
            XmlSchema schema = XmlSchema.Read(schemaStream,
                new ValidationEventHandler((object o, ValidationEventArgs e) =>
            {
                throw Diagnostics.InvalidOperationException(ToolStrings.FailedToLoadOperationConfigSchema);
            }));
            settings.Schemas.Add(schema);
            settings.ValidationType = ValidationType.Schema;
            settings.ValidationEventHandler += (object o, ValidationEventArgs args) => {reasons.Add(args.Message);};

            // Validation errors are collected rather than thrown, so the whole file is read; only
            // the first message is reported. The schema check runs before deserialization, so a
            // file that fails it never reaches the XmlSerializer.
            using (XmlReader reader = XmlReader.Create(operationFilename, settings))
            {
                //read through all the Xml, which will check file for validity
                while (reader.Read());

                if(reasons.Count > 0)
                {
                    throw Diagnostics.ArgumentException(ToolStrings.InvalidOperationConfig, reasons.First());
                }
            }
        }
    }
}
