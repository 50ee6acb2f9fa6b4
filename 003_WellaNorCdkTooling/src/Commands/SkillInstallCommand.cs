namespace WellaNor.Cdk.Tooling.Commands
{
    using System;

    using WellaNor.Cdk.Tooling.Services;
    using WellaNor.Common.Parsing;

    /// <summary>
    /// Encapsulate the Skill-Install Command
    /// </summary>
    public class SkillInstallCommand
    {
        /// <summary>
        /// Skill Service
        /// </summary>
        private ISkillService skillService;

        /// <summary>
        /// Initializes a new instance of the SkillInstallCommand class
        /// </summary>
        /// <param name="skillService">Skill Service</param>
        public SkillInstallCommand(ISkillService skillService)
        {
            // The service does all the work of this command, so a null one is rejected at
            // construction.
            if (skillService == null)
            {
                throw new ArgumentNullException("skillService");
            }

            this.skillService = skillService;
        }

        /// <summary>
        /// Gets the Command Line Sub-Command Definition
        /// </summary>
        public CommandLineSubCommand CommandDefinition
        {
            get
            {
                return new CommandLineSubCommand()
                    {
                        IndexName = "Skill-Install",
                        HelpMessage = ApplicationResources.Command_Help_SkillInstall,
                        ExecuteCommand = Execute,
                        CommandLineArguments =
                       {
                           Arguments.Name(ApplicationResources.Argument_Help_SkillCommands_Name, required: true), 
                           Arguments.RepositoryRootUri(),
                           Arguments.Verbose()
                       }
                    };
            }
        }

        /// <summary>
        /// Executes the command
        /// </summary>
        /// <param name="parser">Parser with all the command line args that control this execution</param>
        /// <returns>Return Code</returns>
        private int Execute(CommandLineParser parser)
        {
            try
            {
                string skillName = parser.GetArgument(Arguments.NameIndex);
                string uri = parser.GetArgument(Arguments.RepositoryRootUriIndex);
                // No unit of work is used here; the service creates the skill directly from the
                // name and repository uri.
                skillService.CreateSkill(skillName, uri);
            }
            catch (Exception exception)
            {
                // Verbose mode writes the full exception, otherwise only its message, and either
                // way the exit code is 1.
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
