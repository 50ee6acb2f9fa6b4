/*
 * Defines the File-Remove-All sub-command, which deletes a named file through
 * FileHelpers.DeleteFile and passes along the iteration value given on the command line. Execute
 * reads the name, the iteration and the repository root URI, queues the delete on a new unit of
 * work and commits it. Exceptions are reported as warnings and return exit code 1.
 */
using System;
using System.IO;
using WellaNor.Common.Parsing;

namespace WellaNor.Cdk.Tooling.Commands
{
    using WellaNor.Cdk.Tooling.Repositories;
    using WellaNor.ManagementModel;
    using WellaNor.Tools.Common;
    using Unity;

    public class FileRemoveAllCommand
    {
        private IUnityContainer container;

        public FileRemoveAllCommand(IUnityContainer container)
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
                            Arguments.Iteration(ApplicationResources.Argument_Help_FileCommands_Iteration, false, true),
                            Arguments.RepositoryRootUri(),
                            Arguments.Verbose()
                        },
                        ExecuteCommand = Execute,
                        HelpMessage = ApplicationResources.Command_Help_FileRemoveAll,
                        IndexName = "File-Remove-All"
                };
            }
        }

        private int Execute(CommandLineParser parser)
        {
            try
            {
                var name = parser.GetArgument(Arguments.NameIndex);
                // The Iteration argument becomes the version passed to the helper. Unlike
                // File-Remove-Rev, no revision is given, so DeleteFile receives only the name, the
                // version and the URI.
                var version = parser.GetArgument(Arguments.IterationIndex);
                var uri = parser.GetArgument(Arguments.RepositoryRootUriIndex);

                var unitOfWorkFactory = new UnitOfWorkFactory(this.container);

                using(var unitOfWork = unitOfWorkFactory.CreateUnitOfWork<ManagementModelEntities>(uri))
                {
                    // The delete is queued, not run here. The unit of work is committed next and
                    // disposed when the using block ends, even on failure.
                    unitOfWork.ManagedActions.Enqueue(() => FileHelpers.DeleteFile(name, version, uri));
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
