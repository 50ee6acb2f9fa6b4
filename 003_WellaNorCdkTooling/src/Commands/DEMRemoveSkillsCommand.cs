/*
 * Removes skills from a named agent in the repository and follows the same steps as adding them.
 * The comma-separated skill list is split and trimmed. The agent name, skills and root URI are
 * passed to AgentHelpers.AgentRemoveSkills through an action queued on a unit of work, which is
 * then committed. Any failure becomes a warning and exit code 1.
 */
namespace WellaNor.Cdk.Tooling.Commands
{
    using WellaNor.Common.Parsing;
    using WellaNor.Common.Utils;
    using WellaNor.Repository.RepositoryModel;
    using Unity;
    using System;
    using System.Linq;

    public class DEMRemoveSkillsCommand
    {
        public DEMRemoveSkillsCommand(IUnityContainer container)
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
                // Both the agent name and the skill list are marked required.
                return new CommandLineSubCommand()
                {
                    IndexName = "DEM-Remove-Skills",
                    HelpMessage = Tooling.ApplicationResources.Command_Help_AgentRemoveSkills,
                    ExecuteCommand = Execute,
                    CommandLineArguments = 
                    {
                        Arguments.Name(ApplicationResources.Argument_Help_AgentCommands_Name, required: true),
                        Arguments.Skills(Tooling.ApplicationResources.Argument_Help_AgentRemoveSkills_Skills, required: true),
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
                var agentName = parser.GetArgument(Arguments.NameIndex);
                var skillList = parser.GetArgument(Arguments.SkillsIndex);
                var uri = parser.GetArgument(Arguments.RepositoryRootUriIndex);

                // Split keeps empty entries, so "a,,b" gives "a", "", "b".
                var splitList = skillList.Split(',');

                // Trim strips the surrounding spaces, so " gpu ,fast" becomes "gpu" and "fast".
                // Select is lazy, so the trimming runs only when AgentRemoveSkills enumerates the
                // sequence.
                var skills = splitList.Select(s => s.Trim());

                using (var unitOfWork = new WellaNor.Cdk.Tooling.Repositories.UnitOfWorkFactory(this.container).CreateUnitOfWork<RepositoryModelEntities>(uri))
                {
                    // The removal is queued on ManagedActions and Commit follows. The using block
                    // disposes the unit of work even if Commit throws.
                    unitOfWork.ManagedActions.Enqueue(
                        () =>
                        {
                            Tools.Common.AgentHelpers.AgentRemoveSkills(agentName, skills, uri);
                        });

                    unitOfWork.Commit();
                }
            }
            catch (Exception ex)
            {
                // With the verbose flag set, the full exception is written; otherwise only its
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
