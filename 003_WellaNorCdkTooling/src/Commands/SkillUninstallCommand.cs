/*
 * Deletes a named skill from a repository by passing the name and the repository location to the
 * ISkillService given at construction. Execute reads both values from the parser, calls
 * DeleteSkill once and returns 0. Any exception is written as a warning, in full with the verbose
 * switch, and the command returns 1. Unlike the other commands here, it holds no container and
 * opens no unit of work itself.
 */
using System;
using WellaNor.Cdk.Tooling.Repositories;
using WellaNor.Cdk.Tooling.Services;
using WellaNor.Common.Parsing;
using WellaNor.Repository.RepositoryModel;

namespace WellaNor.Cdk.Tooling.Commands
{
    public class SkillUninstallCommand
    {
        // Members
        private ISkillService skillService;

        #region Constructor

        /// <summary>
        /// The service is checked once here because Execute uses it on every call without checking
        /// it again.
        /// </summary>
        public SkillUninstallCommand(ISkillService skillService)
        {
            if (skillService == null)
            {
                throw new ArgumentNullException("skillService");
            }

            this.skillService = skillService;
        }

        #endregion

        public CommandLineSubCommand CommandDefinition
        {
            get
            {
                return new CommandLineSubCommand()
                {
                    IndexName = "Skill-Uninstall",
                    HelpMessage = ApplicationResources.Command_Help_SkillUninstall,
                    ExecuteCommand = Execute,                    
                    CommandLineArguments = { 
                        Arguments.Name(ApplicationResources.Argument_Help_SkillCommands_Name, true, true),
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
                // Parse arguments                
                string name = parser.GetArgument(Arguments.NameIndex);
                string repositoryLocation = parser.GetArgument(Arguments.RepositoryRootUriIndex);
                
                // Both strings reach the service exactly as read from the parser, including a null
                // repository location when that argument is absent.
                skillService.DeleteSkill(name, repositoryLocation);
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

            return 0;
        }
   }
}
