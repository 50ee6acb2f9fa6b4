/*
 * Defines the File-Remove-Rev sub-command, which deletes one revision of a named file. Execute
 * parses the revision number first, then reads the name, the iteration and the repository root
 * URI. It queues FileHelpers.DeleteRevision on a unit of work over the management model and then
 * commits. Parse errors and helper failures alike surface as a warning and exit code 1.
 */
using System;
using System.IO;
using WellaNor.Common.Parsing;

namespace WellaNor.Cdk.Tooling.Commands
{
    using System.Globalization;
    using WellaNor.Cdk.Tooling.Repositories;
    using WellaNor.ManagementModel;
    using WellaNor.Tools.Common;
    using Unity;

    public class FileRemoveRevCommand
    {
        private IUnityContainer container;

        public FileRemoveRevCommand(IUnityContainer container)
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
                            Arguments.Revision(ApplicationResources.Argument_Help_FileRemoveRev_Revision, true, true),
                            Arguments.Iteration(ApplicationResources.Argument_Help_FileCommands_Iteration, false, true),
                            Arguments.RepositoryRootUri(),
                            Arguments.Verbose(),
                        },
                        ExecuteCommand = Execute,
                        HelpMessage = ApplicationResources.Command_Help_FileRemoveRevision,
                        IndexName = "File-Remove-Rev",
                };
            }
        }

        private int Execute(CommandLineParser parser)
        {
            try
            {
                // The revision is parsed with the invariant culture before anything else, so bad
                // input fails before a unit of work exists. For example, "12" gives 12, while
                // "1.5" or "x" throws FormatException and a value beyond the Int32 range throws
                // OverflowException; both are caught below.
                var revision = Convert.ToInt32(parser.GetArgument(Arguments.RevisionIndex), CultureInfo.InvariantCulture);
                var name = parser.GetArgument(Arguments.NameIndex);
                var version = parser.GetArgument(Arguments.IterationIndex);
                var uri = parser.GetArgument(Arguments.RepositoryRootUriIndex);

                var unitOfWorkFactory = new UnitOfWorkFactory(this.container);

                using(var unitOfWork = unitOfWorkFactory.CreateUnitOfWork<ManagementModelEntities>(uri))
                {
                    // The queued lambda captures the parsed integer, not the raw argument text.
                    unitOfWork.ManagedActions.Enqueue(() => FileHelpers.DeleteRevision(name, version, revision, uri));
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
