/*
 * Lists every skill in the repository as a one-column table of names, sorted by name.
 * CommandDefinition wires Execute in as the command's action. Execute opens a unit of work on the
 * given repository location, reads the skills and draws the table, then returns 0. If anything
 * fails, it reports the exception as a warning and returns 1. The Unity container given to the
 * constructor is used only to build the unit-of-work factory.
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
    public class SkillListCommand
    {
        // Members
        private IUnityContainer container;

        #region Constructor

        public SkillListCommand(IUnityContainer container)
        {
            // Every Execute call builds its UnitOfWorkFactory from this container, so a null
            // container is refused here rather than failing later inside Execute.
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            this.container = container;
        }

        #endregion

        /// <summary>
        /// Each read of this property builds a new definition object. The command accepts only the
        /// repository root and verbose arguments.
        /// </summary>
        public CommandLineSubCommand CommandDefinition
        {
            get
            {
                return new CommandLineSubCommand()
                {
                    IndexName = "Skill-List",
                    HelpMessage = ApplicationResources.Command_Help_SkillList,
                    ExecuteCommand = Execute,                    
                    CommandLineArguments = { 
                        Arguments.RepositoryRootUri(),                         
                        Arguments.Verbose()
                    }
                };
            }
        }

        private int Execute(CommandLineParser parser)
        {
            if (parser == null)
            {
                throw new ArgumentNullException("parser");
            }

            try
            {   
                // Retrieve repository location (if not set, the repository root uri will be taken from app settings)
                string repositoryLocation = parser.GetArgument(Arguments.RepositoryRootUriIndex);

                using (IUnitOfWork<RepositoryModelEntities> uow = new UnitOfWorkFactory(container).CreateUnitOfWork<RepositoryModelEntities>(repositoryLocation))
                {
                    // ToList runs the query once and sorts by name while the unit of work is still
                    // open. The command only reads, so unlike the workflow commands it never calls
                    // Commit.
                    List<Skill> skills = uow.GetRepository<Skill>().GetAll().OrderBy(s => s.Name).ToList();

                    // Create table and draw it on the screen
                    Table<Skill> table = new Table<Skill>()
                        {
                            Columns =
                            {                           
                                new Column<Skill>(ApplicationResources.Table_Header_SkillName, s => s.Name)
                            }
                        };

                    table.Draw(skills);
                }
            }
            catch (Exception exception)
            {
                // With the verbose switch the whole exception goes to WriteWarning, otherwise only
                // its Message. Either way the command returns 1.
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
