/*
 * Defines the Events-Install sub-command, which takes an event configuration file and a repository
 * root URI and installs that configuration into the repository model. Execute reads both arguments
 * and runs Validate to reject configurations that name pre-installed workflows. It then builds a
 * unit of work from the injected container, queues the install helper on it and commits. Any
 * exception along that path is printed as a warning and returns exit code 1, and a clean run
 * returns 0.
 */
using System;
using System.Linq;
using WellaNor.Common.Parsing;

namespace WellaNor.Cdk.Tooling.Commands
{
    using WellaNor.Cdk.Tooling.Repositories;
    using WellaNor.Repository.RepositoryModel;
    using WellaNor.Tools.Common;
    using Unity;
    using System.Globalization;

    public class EventsInstallCommand
    {
        /// <summary>
        /// This is the only state kept between calls, and each Execute builds a fresh
        /// UnitOfWorkFactory from it.
        /// </summary>
        private IUnityContainer container;

        public EventsInstallCommand(IUnityContainer container)
        {
            if(container == null)
                throw new ArgumentNullException("container");

            this.container = container;
        }

        public CommandLineSubCommand CommandDefinition
        {
            get
            {
                // A new definition object is built on every read, and ExecuteCommand binds the
                // parser callback to the private Execute below.
                return new CommandLineSubCommand
                {
                    IndexName = "Events-Install",
                    HelpMessage = ApplicationResources.Command_Help_EventsInstall,
                    ExecuteCommand = Execute,
                    CommandLineArguments =
                        {
                            Arguments.EventConfigFile(ApplicationResources.Argument_Help_EventsInstall_EventConfigFile,
                                                           true, true),
                            Arguments.RepositoryRootUri(),
                            Arguments.Verbose()
                        }
                };
            }
        }

        private static void Validate(string eventConfig)
        {
            var config = EventsHelpers.LoadEventConfig(eventConfig);

            // Workflow matching ignores case, so an entry whose workflow differs from a
            // pre-installed one only by letter case is still rejected. The query is lazy and is
            // enumerated by both Any and string.Join.
            var names =
                config.entityEvent.Where(
                    entityEvent =>
                    PreInstalled.AllWorkflows.Contains(entityEvent.workflow, StringComparer.OrdinalIgnoreCase)).Select(e => e.workflow);

            if(names.Any())
            {
                // Every offending workflow is listed, one per line, and a workflow named by
                // several entries appears once for each entry.
                throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, 
                    ApplicationResources.Command_Exception_ActionNotAllowedOnFollowingWorkflows,
                    string.Join(Environment.NewLine, names)));
            }
        }

        private int Execute(CommandLineParser parser)
        {
            try
            {
                var eventConfigFilename = parser.GetArgument(Arguments.EventConfigFileIndex);
                var uri = parser.GetArgument(Arguments.RepositoryRootUriIndex);

                Validate(eventConfigFilename);

                var unitOfWorkFactory = new UnitOfWorkFactory(this.container);

                using (var unitOfWork = unitOfWorkFactory.CreateUnitOfWork<RepositoryModelEntities>(uri))
                {
                    // The lambda defers the install, so it is only queued here, and Commit is
                    // called next while the unit of work is still inside the using block.
                    unitOfWork.ManagedActions.Enqueue(() => EventsHelpers.InstallEventConfig(eventConfigFilename, uri));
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
