/*
 * Removes one assembly file from the repository and refuses names that appear in
 * PreInstalled.Assemblies. Execute validates the name first, then opens a unit of work, queues the
 * uninstall call and commits. An exception at any step, including the refusal itself, is reported
 * as a warning and gives exit code 1.
 */
namespace WellaNor.Cdk.Tooling.Commands
{
    using System;
    using System.Linq;
    using WellaNor.Tools.Common;
    using WellaNor.Common.Parsing;
    using WellaNor.Common.Utils;
    using WellaNor.Repository.RepositoryModel;
    using Unity;

    public class AssemblyUninstallCommand
    {
        public AssemblyUninstallCommand(IUnityContainer container)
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
            get
            {
                return new CommandLineSubCommand()
                {
                    IndexName = "Assembly-Uninstall",
                    HelpMessage = ApplicationResources.Command_Help_AssemblyUninstall,
                    ExecuteCommand = Execute,
                    CommandLineArguments = 
                    {
                        Arguments.FileName(ApplicationResources.Argument_Help_AssemblyUninstall_FileName, required: true),
                        Arguments.RepositoryRootUri(),
                        Arguments.Verbose()
                    }
                };
            }
        }

        /// <summary>
        /// Uses String.CompareOrdinal, so the match is exact and case-sensitive. If the list holds
        /// "Core.dll", then "core.dll" passes the check. A match throws InvalidOperationException
        /// with the not-allowed message.
        /// </summary>
        private static void Validate(string assemblyName)
        {
            if (PreInstalled.Assemblies.Any(assembly => String.CompareOrdinal(assembly, assemblyName) == 0))
            {
                throw new InvalidOperationException(ApplicationResources.Command_Exception_ActionNotAllowedOnAssembly);
            }
        }

        private int Execute(CommandLineParser parser)
        {
            try
            {
                string uri = parser.GetArgument(Arguments.RepositoryRootUriIndex);
                string assemblyFilename = parser.GetArgument(Arguments.FileNameIndex);

                // Validation runs before the unit of work is created, so a refused name never
                // opens the repository.
                Validate(assemblyFilename);

                using (var unitOfWork = new WellaNor.Cdk.Tooling.Repositories.UnitOfWorkFactory(this.container).CreateUnitOfWork<RepositoryModelEntities>(uri))
                {
                    // The uninstall is queued on ManagedActions and followed by Commit. The using
                    // block disposes the unit of work even when Commit throws.
                    unitOfWork.ManagedActions.Enqueue(
                        () =>
                        {
                            Tools.Common.AssemblyHelpers.UninstallAssemblyFile(assemblyFilename, uri);
                        });

                    unitOfWork.Commit();
                }
            }
            catch (Exception ex)
            {
                // With the verbose flag set, the full exception is printed; otherwise only its
                // message.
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
