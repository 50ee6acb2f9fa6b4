/*
 * Prints every workflow definition in the repository as a table with name, revision, skills and
 * local creation time. Execute opens a unit of work, loads the definitions together with their
 * skills and sorts them. It then builds the four columns and draws the table while the unit of
 * work is still open. The command only reads, so it makes no Commit; it returns 0 from inside the
 * try, and any exception becomes a warning and 1.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using WellaNor.Cdk.Tooling.Repositories;
using WellaNor.Common.Parsing;
using WellaNor.Common.Utils;
using WellaNor.Repository.RepositoryModel;
using Unity;

namespace WellaNor.Cdk.Tooling.Commands
{
    public class WorkflowListCommand
    {
        // Members
        private IUnityContainer container;

        #region Constructor

        public WorkflowListCommand(IUnityContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            this.container = container;
        }

        #endregion

        public CommandLineSubCommand CommandDefinition
        {
            get
            {
                return new CommandLineSubCommand()
                {
                    IndexName = "Workflow-List",
                    HelpMessage = ApplicationResources.Command_Help_WorkflowList,
                    ExecuteCommand = Execute,
                    CommandLineArguments = { Arguments.RepositoryRootUri(), Arguments.Verbose() }
                };
            }
        }

        private int Execute(CommandLineParser parser)
        {
            try
            {
                // Retrieve repository location (if not set, the repository root uri will be taken from app settings)
                string repositoryLocation = parser.GetArgument(Arguments.RepositoryRootUriIndex);

                using (IUnitOfWork<RepositoryModelEntities> uow = new UnitOfWorkFactory(container).CreateUnitOfWork<RepositoryModelEntities>(repositoryLocation))
                {
                    // Skills are expanded so the skills column can read w.Skills for each row.
                    // Sorting by name, then revision, keeps each workflow's revisions together in
                    // ascending order: A rev 3, B rev 1, A rev 1 is listed as A 1, A 3, B 1.
                    List<WorkflowDefinition> workflows = uow.GetRepository<WorkflowDefinition>()
                                                         .GetAll()
                                                         .Expand(w => w.Skills)
                                                         .OrderBy(w => w.Name)
                                                         .ThenBy(w => w.Revision)
                                                         .ToList();                    
                    
                    Table<WorkflowDefinition> table = new Table<WorkflowDefinition>();
                    table.Columns.Add(new Column<WorkflowDefinition>(ApplicationResources.Table_Header_WorkflowName, w => w.Name));
                    table.Columns.Add(new Column<WorkflowDefinition>(ApplicationResources.Table_Header_Version, w => w.Revision.ToString()));
                    // Skill names are joined with a bare comma, giving "Audit,Export" for two
                    // skills and an empty cell for a workflow with none.
                    table.Columns.Add(new Column<WorkflowDefinition>(
                            ApplicationResources.Table_Header_Skills,
                            w => string.Join(",", w.Skills.Select(s => s.Name).ToList())));

                    // The stored creation time is converted to local time and formatted with the
                    // current UI culture. The same row can therefore print differently on machines
                    // with other time zones or language settings.
                    table.Columns.Add(new Column<WorkflowDefinition>(ApplicationResources.Table_Header_CreationDateLocalTime, w => w.CreatedDatetime.ToLocalTime().ToString(System.Globalization.CultureInfo.CurrentUICulture)));

                    // Create table where each column is mapped to a list item property
                    table.Draw(workflows);
                }

                return 0;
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
        }
    }
}
