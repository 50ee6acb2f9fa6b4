namespace WellaNor.Cdk.Tooling.Commands
{
    using System;
    using System.Globalization;
    using System.Linq;

    using WellaNor.Cdk.Tooling.Repositories;
    using WellaNor.Common.Parsing;
    using WellaNor.Repository.RepositoryModel;
    using WellaNor.Tools.Common;
    using Unity;

    /// <summary>
    /// Encapsulate the Package-Export command
    /// </summary>
    public class PackageExportCommand
    {
        /// <summary>
        /// Dependency Container
        /// </summary>
        private IUnityContainer container;

        /// <summary>
        /// Initializes a new instance of the PackageExportCommand class
        /// </summary>
        /// <param name="container">Dependency container</param>
        public PackageExportCommand(IUnityContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            this.container = container;
        }

        /// <summary>
        /// Gets the Command Line Sub-Command
        /// </summary>
        public CommandLineSubCommand CommandDefinition
        {
            get
            {
                return new CommandLineSubCommand()
                           {
                               IndexName = "Package-Export",
                               HelpMessage = ApplicationResources.Command_Help_PackageExport,
                               ExecuteCommand = Execute,
                               CommandLineArguments =
                   {
                                       Arguments.FileName(ApplicationResources.Argument_Help_PackageExport_FileName, required: true),
                       Arguments.OutputFile(ApplicationResources.Argument_Help_PackageExport_Output, false, true),
                       Arguments.RepositoryRootUri(), 
                       Arguments.Verbose()
                   }
                           };
            }
        }

        /// <summary>
        /// Validate that the config file is valid and doesn't include any core workflows or assemblies.
        /// </summary>
        /// <param name="configFilePath">The xml configuration file fullName for the package.</param>
        private static void Validate(string configFilePath)
        {
            // Whitespace-only paths are rejected as well as null and empty ones, before any file
            // access.
            if (string.IsNullOrWhiteSpace(configFilePath))
            {
                throw new ArgumentNullException("configFilePath");
            }

            packageExport config = PackageHelpers.LoadPackageCreationConfigFile(configFilePath);


            // Walk through the tree and make sure no core assemblies are present
            var invalidAssemblies =
                config.packagedAssemblies.Where(
                    a => PreInstalled.Assemblies.Any(pre => string.CompareOrdinal(pre, a.Value) == 0));

            // The query is lazy and is evaluated again when the names are joined into the message.
            if (invalidAssemblies.Any())
            {
                throw new InvalidOperationException(
                    string.Format(
                        CultureInfo.CurrentUICulture,
                        ApplicationResources.Command_Exception_PackageExport_CoreAssemblies,
                        string.Join(", ", invalidAssemblies.Select(a => a.Value))));
            }

            // Walk through and make sure no core workflows are present.

            var invalidWorkflows =
                config.packagedWorkflows.workflow.Where(
                    wf => PreInstalled.AllWorkflows.Any(pre => string.CompareOrdinal(pre, wf.Value) == 0));

            // Assemblies are checked first, so a package containing both kinds of core items
            // reports only the assemblies.
            if (invalidWorkflows.Any())
            {
                throw new InvalidOperationException(
                    string.Format(
                        CultureInfo.CurrentUICulture,
                        ApplicationResources.Command_Exception_PackageExport_CoreWorkflows,
                        string.Join(", ", invalidWorkflows.Select(wf => wf.Value))));
            }
        }

        /// <summary>
        /// Executes the Package-Export command
        /// </summary>
        /// <param name="parser">Parser with all the command line args that control this execution</param>
        /// <returns>Return Code</returns>
        private int Execute(CommandLineParser parser)
        {
            try
            {
                string uri = parser.GetArgument(Arguments.RepositoryRootUriIndex);
                string configFilePath = parser.GetArgument(Arguments.FileNameIndex);
                string outputPath = parser.GetArgument(Arguments.OutputFileIndex);

                // Validate - this will throw an excpetion if the files are not valid
                Validate(configFilePath);

                // No validation errors were thrown let's create the package.
                using (IUnitOfWork<RepositoryModelEntities> uow = new UnitOfWorkFactory(container).CreateUnitOfWork<RepositoryModelEntities>(uri))
                {
                    // Package creation is deferred until the commit below runs the queued action.
                    uow.ManagedActions.Enqueue(() => PackageHelpers.CreatePackage(configFilePath, outputPath, uri));

                    uow.Commit();
                }
            }
            catch (Exception exception)
            {
                if (parser.IsArgumentSet(Arguments.VerboseIndex))
                {
                    parser.WriteWarning(exception);
                }
                else
                {
                    parser.WriteWarning(exception.Message);
                }

                return 1;
            }

            return 0;
        }
    }
}
