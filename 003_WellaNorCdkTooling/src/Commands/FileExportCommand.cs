/*
 * Defines the File-Export sub-command, which writes a stored file out to a local path. Execute
 * reads the file name, the iteration value, the output path and the repository root URI. It then
 * queues FileHelpers.ExportFile with those values on a unit of work over the management model and
 * commits it. Any exception is reported as a warning, in full when the verbose flag is set and as
 * its message otherwise, and yields exit code 1.
 */
using System;
using System.IO;
using WellaNor.Common.Parsing;

namespace WellaNor.Cdk.Tooling.Commands
{
    using WellaNor.Cdk.Tooling.Repositories;
    using WellaNor.ManagementModel;
    using WellaNor.Repository.RepositoryModel;
    using WellaNor.Tools.Common;
    using Unity;

    public class FileExportCommand
    {
        private IUnityContainer container;

        public FileExportCommand(IUnityContainer container)
        {
            if(container == null)
                throw new ArgumentNullException("container");

            this.container = container;
        }

        public CommandLineSubCommand CommandDefinition
        {
            get
            {
                return new CommandLineSubCommand
                {
                    CommandLineArguments =
                        {
                            Arguments.Name(ApplicationResources.Argument_Help_FileCommands_Name, true, true),
                            Arguments.OutputFile(ApplicationResources.Argument_Help_Common_Output, true, true), 
                            Arguments.Iteration(ApplicationResources.Argument_Help_FileCommands_Iteration, false, true), 
                            Arguments.RepositoryRootUri(),
                            Arguments.Verbose(), 
                        },
                        ExecuteCommand = Execute,
                        HelpMessage = ApplicationResources.Command_Help_FileExport,
                        IndexName = "File-Export",
                };
            }
        }

        private int Execute(CommandLineParser parser)
        {
            try
            {
                var name = parser.GetArgument(Arguments.NameIndex);
                // The Iteration argument is passed to the helper as the version.
                var version = parser.GetArgument(Arguments.IterationIndex);
                var outputPath = parser.GetArgument(Arguments.OutputFileIndex);
                var uri = parser.GetArgument(Arguments.RepositoryRootUriIndex);

                var unitOfWorkFactory = new UnitOfWorkFactory(this.container);

                // Unlike the event commands, the unit of work is typed on ManagementModelEntities,
                // the same model that File-List reads.
                using(var unitOfWork = unitOfWorkFactory.CreateUnitOfWork<ManagementModelEntities>(uri))
                {
                    // The lambda captures the four values, and the export is not performed at this
                    // line; it is only queued before Commit.
                    unitOfWork.ManagedActions.Enqueue(() => FileHelpers.ExportFile(name, version, outputPath, uri));
                    unitOfWork.Commit();
                }
            }
            catch(Exception e)
            {
                if (parser.IsArgumentSet(Arguments.VerboseIndex))
                    parser.WriteWarning(e);
                else
                    parser.WriteWarning(e.Message);

                return 1;
            }
            return 0;
        }
    }
}
