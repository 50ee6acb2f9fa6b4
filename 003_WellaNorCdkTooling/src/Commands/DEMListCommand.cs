/*
 * Prints every agent in the repository as a table with name, role and skills columns. Execute
 * opens a unit of work on the root URI, loads all agents with their skills, sorts them by friendly
 * name and draws the table. Any exception becomes a warning and exit code 1.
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

    public class DEMListCommand
    {
        public DEMListCommand(IUnityContainer container)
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
                // The only inputs are the repository root URI and the verbose flag; no agent is
                // named.
                return new CommandLineSubCommand()
                {
                    IndexName = "DEM-List",
                    HelpMessage = Tooling.ApplicationResources.Command_Help_AgentList,
                    ExecuteCommand = Execute,
                    CommandLineArguments = 
                    {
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
                string repositoryUri = parser.GetArgument(Arguments.RepositoryRootUriIndex);

                using (var unitOfWork = new WellaNor.Cdk.Tooling.Repositories.UnitOfWorkFactory(this.container).CreateUnitOfWork<RepositoryModelEntities>(repositoryUri))
                {
                    // Expand asks for each agent's Skills together with the agent, and the skills
                    // column reads them. ToList runs the query while the unit of work is still
                    // open.
                    var agents = unitOfWork.GetRepository<DEM>().GetAll()
                        .Expand(agent => agent.Skills)
                        .OrderBy(a => a.FriendlyName)
                        .ToList();

                    Table<DEM> table = new Table<DEM>();
                    table.Columns.Add(new Column<DEM>(ApplicationResources.Table_Header_AgentName, a => a.FriendlyName));
                    // When IsOrchestrator is true, the orchestrator text is shown; otherwise the
                    // worker text. No third role can appear.
                    table.Columns.Add(new Column<DEM>(ApplicationResources.Table_Header_AgentRole, a => a.IsOrchestrator ? ApplicationResources.Table_Content_AgentRole_Orchestrator : ApplicationResources.Table_Content_AgentRole_Worker));
                    // Skill names are joined with a bare comma in the order they come back, for
                    // example "gpu,fast". An agent with no skills shows an empty cell.
                    table.Columns.Add(new Column<DEM>(ApplicationResources.Table_Header_Skills, a => string.Join(",", a.Skills.Select(s => s.Name).ToList())));

                    table.Draw(agents);
                }
            }
            catch (Exception ex)
            {
                // With the verbose flag set, the full exception is written; otherwise only its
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
