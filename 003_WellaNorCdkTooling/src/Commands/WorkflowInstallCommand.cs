/*
 * Installs a workflow from a .xaml file under a given name. Execute gathers the arguments and
 * rejects any file whose extension is not exactly .xaml. It reads the whole file into a string,
 * queues a WorkflowHelpers.InstallWorkflow call carrying the definition, flags, description and
 * skills, and then commits. Any failure, from a bad file name to an error in Commit, is caught,
 * reported as a warning and returns 1.
 */
using System;
using System.Linq;
using WellaNor.Cdk.Tooling.Repositories;
using WellaNor.Common.Parsing;
using WellaNor.Repository.RepositoryModel;
using Unity;
using WellaNor.Tools.Common;
using System.IO;

namespace WellaNor.Cdk.Tooling.Commands
{
    public class WorkflowInstallCommand
    {
        // Members
        private IUnityContainer container;

        #region Constructor

        public WorkflowInstallCommand(IUnityContainer container)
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
                    IndexName = "Workflow-Install",
                    HelpMessage = ApplicationResources.Command_Help_WorkflowInstall,
                    ExecuteCommand = Execute,
                    CommandLineArguments =
                    {          
                        Arguments.FileName(ApplicationResources.Argument_Help_WorkflowInstall_FileName, true, true),
                        Arguments.Name(ApplicationResources.Argument_Help_WorkflowInstall_Name, true, true),                        
                        Arguments.Description(ApplicationResources.Argument_Help_WorkflowCommands_Description, false, true),
                        Arguments.Skills(ApplicationResources.Argument_Help_WorkflowAddSkills_Skills, false, true),
                        Arguments.RunOneOnly(ApplicationResources.Argument_Help_WorkflowInstall_RunOneOnly),
                        Arguments.Force(ApplicationResources.Argument_Help_WorkflowInstall_Force),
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
                string workflowName = parser.GetArgument(Arguments.NameIndex);
                string repositoryLocation = parser.GetArgument(Arguments.RepositoryRootUriIndex);

                string filename = parser.GetArgument(Arguments.FileNameIndex);
                // No argument sets this flag, so this command always passes the workflow as not
                // protected.
                bool isProtected = false;
                // A missing description becomes an empty string, so the helper never receives null
                // here. Skills, by contrast, stay null when absent.
                string description = parser.GetArgument(Arguments.DescriptionIndex) ?? string.Empty;
                string skillsRawString = parser.GetArgument(Arguments.SkillsIndex);
                bool runOneOnly = parser.IsArgumentSet(Arguments.RunOneOnlyIndex);
                // This is the inverse of the force switch: without the switch checkDefinition is
                // true, and with it false is passed to the helper.
                bool checkDefinition = !parser.IsArgumentSet(Arguments.ForceIndex);

                // Parse skill names provided as a comma-separated string
                var skills = !String.IsNullOrEmpty(skillsRawString) ?
                                  from s in skillsRawString.Split(',') select s.Trim() :
                                  null;

                // Let's get the extension to check the type of the workflow
                string fileExtension = new FileInfo(filename).Extension;

                // Workflow UOW
                using (IUnitOfWork<RepositoryModelEntities> uow = new UnitOfWorkFactory(container).CreateUnitOfWork<RepositoryModelEntities>(repositoryLocation))
                {
                    // FileInfo.Extension includes the dot, and this comparison is ordinal and
                    // case-sensitive. So "flow.xaml" passes, while "flow.XAML", "flow.xml" or a
                    // name with no extension reach the throw below.
                    if (fileExtension == ".xaml")
                    {
                        string xamlDefinition = string.Empty;

                        // The file is read completely and closed before anything is queued, so a
                        // missing or unreadable file fails here with nothing added to the unit of
                        // work.
                        using (var reader = new StreamReader(filename))
                        {
                            xamlDefinition = reader.ReadToEnd();
                        }

                        uow.ManagedActions.Enqueue(() =>
                            WorkflowHelpers.InstallWorkflow(workflowName, xamlDefinition, isProtected, runOneOnly, description, skills, checkDefinition, repositoryLocation));
                    }
                    else
                    {
                        // Throwing inside the using block disposes the unit of work without
                        // reaching Commit. The catch below turns this into a warning and a return
                        // value of 1.
                        throw new InvalidOperationException("File does not contain an workflow definition.");
                    }
                    uow.Commit();
                }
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
