/*
 * Registers the "Assembly-Install" subcommand and, when run, installs one assembly file into the
 * repository at the given root URI. CommandDefinition links the argument list to Execute, and the
 * parser passes the parsed arguments to Execute. Execute opens a unit of work for the repository,
 * queues the install call on it and commits. Any exception becomes a warning and exit code 1.
 */
namespace WellaNor.Cdk.Tooling.Commands
{
    using System;
    using WellaNor.Tools.Common;
    using WellaNor.Common.Parsing;
    using WellaNor.Common.Utils;
    using WellaNor.Repository.RepositoryModel;
    using Unity;

    public class AssemblyInstallCommand
    {
        /// <summary>
        /// Throws ArgumentNullException for a null container, so Execute can rely on the field
        /// being set.
        /// </summary>
        public AssemblyInstallCommand(IUnityContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            this.container = container;
        }

        private IUnityContainer container;

        public CommandLineSubCommand CommandDefinition
        {
            // A new definition is built on each read. The file name is marked required; the root
            // URI and verbose flag are passed no such setting.
            get
            {
                return new CommandLineSubCommand()
                {
                    IndexName = "Assembly-Install",
                    HelpMessage = ApplicationResources.Command_Help_AssemblyInstall,
                    ExecuteCommand = Execute,
                    CommandLineArguments = 
                    {
                        Arguments.FileName(ApplicationResources.Argument_Help_AssemblyInstall_FileName, required: true),
                        Arguments.RepositoryRootUri(),
                        Arguments.Verbose()
                    }
                };
            }
        }

        private int Execute(CommandLineParser parser)
        {
            try
            {
                string assemblyFilename = parser.GetArgument(Arguments.FileNameIndex);
                string uri = parser.GetArgument(Arguments.RepositoryRootUriIndex);

                using (var unitOfWork = new WellaNor.Cdk.Tooling.Repositories.UnitOfWorkFactory(this.container).CreateUnitOfWork<RepositoryModelEntities>(uri))
                {
                    // The install is queued on ManagedActions instead of being called directly,
                    // and Commit follows. The using block disposes the unit of work whether Commit
                    // succeeds or throws.
                    unitOfWork.ManagedActions.Enqueue(
                        () =>
                        {
                            Tools.Common.AssemblyHelpers.InstallAssembly(assemblyFilename, uri);
                        });

                    unitOfWork.Commit();
                }
            }
            catch (Exception ex)
            {
                // With the verbose flag set, the whole exception is written; otherwise only its
                // message. The command returns 1 either way.
                if (parser.IsArgumentSet(Arguments.VerboseIndex))
                {
                    parser.WriteWarning(ex);
                }
                else
                {
                    parser.WriteWarning(ex.Message);
                }

                return 1;
            }

            return 0;
        }
    }
}
