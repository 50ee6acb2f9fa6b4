/*
 * Defines the File-Import sub-command, which stores a local file in the repository under a name,
 * with a description and an iteration value taken from optional arguments. Execute gathers five
 * argument values, queues FileHelpers.ImportFile on a unit of work over the management model and
 * then commits. Exit code 0 means no exception escaped, and 1 means one was caught and printed as
 * a warning.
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

    public class FileImportCommand
    {
        private IUnityContainer container;

        public FileImportCommand(IUnityContainer container)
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
                            Arguments.Name(ApplicationResources.Argument_Help_FileImport_Name, true, true),
                            Arguments.FileName(ApplicationResources.Argument_Help_FileImport_FileName, true, true), 
                            Arguments.Description(ApplicationResources.Argument_Help_FileImport_Description, false, true), 
                            Arguments.Iteration(ApplicationResources.Argument_Help_FileImport_Iteration, false, true), 
                            Arguments.RepositoryRootUri(),
                            Arguments.Verbose(), 
                        },
                        ExecuteCommand = Execute,
                        HelpMessage = ApplicationResources.Command_Help_FileImport,
                        IndexName = "File-Import",
                };
            }
        }

        private int Execute(CommandLineParser parser)
        {
            try
            {
                // The read order here differs from the helper's parameter order. The call below
                // passes path, name, iteration, description and URI in that order, so swapping
                // them would mix up the name and the path.
                var filePath = parser.GetArgument(Arguments.FileNameIndex);
                var name = parser.GetArgument(Arguments.NameIndex);
                var version = parser.GetArgument(Arguments.IterationIndex);
                var desc = parser.GetArgument(Arguments.DescriptionIndex);
                var uri = parser.GetArgument(Arguments.RepositoryRootUriIndex);

                var unitOfWorkFactory = new UnitOfWorkFactory(this.container);

                using(var unitOfWork = unitOfWorkFactory.CreateUnitOfWork<ManagementModelEntities>(uri))
                {
                    // The import is only queued here. Commit on the next line runs while the unit
                    // of work is still open, and the unit of work is disposed when the using block
                    // exits, including when Commit throws.
                    unitOfWork.ManagedActions.Enqueue(() => FileHelpers.ImportFile(filePath, name, version, desc, uri));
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
