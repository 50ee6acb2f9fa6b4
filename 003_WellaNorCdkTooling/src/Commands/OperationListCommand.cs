/*
 * Lists every machine operation stored in the management-model repository as a one-column console
 * table, sorted by name. CommandDefinition bundles the repository-root and verbose arguments with
 * Execute as the callback. Execute reads the root uri and opens a unit of work over
 * ManagementModelEntities through a factory built on the injected container. It then loads and
 * orders the operations and draws them. Any exception is turned into a warning and status 1
 * instead of 0.
 */
namespace WellaNor.Cdk.Tooling.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using WellaNor.Cdk.Tooling.Repositories;
    using WellaNor.Common.Parsing;
    using WellaNor.Common.Utils;
    using WellaNor.ManagementModel;

    using Unity;
    
    /// <summary>
    /// Encapsulate the Operation-List command.
    /// </summary>
    public class OperationListCommand
    {
        /// <summary>
        /// Dependency container.
        /// </summary>
        private IUnityContainer container;

        /// <summary>
        /// Initializes a new instance of the OperationListCommand class.
        /// </summary>
        /// <param name="container">Dependency container.</param>
        public OperationListCommand(IUnityContainer container)
        {
            // Rejecting null here lets Execute build its UnitOfWorkFactory from the field without
            // a check of its own.
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }
            
            this.container = container;
        }

        /// <summary>
        /// Gets the command line sub-command.
        /// </summary>
        public CommandLineSubCommand CommandDefinition
        {
            get
            {
                // A fresh definition is built on every read; ExecuteCommand binds this instance's
                // Execute, so the container captured in the constructor travels with it.
                return new CommandLineSubCommand
                           {
                               CommandLineArguments =
                                   {
                                       Arguments.RepositoryRootUri(), 
                                       Arguments.Verbose()
                                   },
                               ExecuteCommand = Execute,
                               HelpMessage = ApplicationResources.Command_Help_OperationList,
                               IndexName = "Operation-List"
                           };
            }
        }
        
        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="parser">Parser with all the command line arguments which control this execution.</param>
        /// <returns>Return status code.</returns>
        private int Execute(CommandLineParser parser)
        {
            try
            {
                string uri = parser.GetArgument(Arguments.RepositoryRootUriIndex);

                // The using block disposes the unit of work even when the query or the drawing
                // throws; Commit is never called because the command only reads.
                using (var uow = new UnitOfWorkFactory(container).CreateUnitOfWork<ManagementModelEntities>(uri))
                {
                    // ToList materialises the ordered result before drawing, so the table receives
                    // a complete list, which is empty when no operations are stored.
                    List<MachineOperation> query = uow.GetRepository<MachineOperation>().GetAll().OrderBy(mo => mo.Name).ToList();

                    Table<MachineOperation> table = new Table<MachineOperation>
                                                        {
                                                            Columns =
                                                                {
                                                                    new Column<MachineOperation>(
                                                                        ApplicationResources.Table_Header_OperationName,
                                                                        mo => mo.Name)
                                                                }
                                                        };

                    table.Draw(query);
                }
            }
            catch (Exception exception)
            {
                // With the verbose switch the whole exception object is passed to WriteWarning;
                // otherwise only its Message is shown.
                if (parser.IsArgumentSet(Arguments.VerboseIndex))
                {
                    parser.WriteWarning(exception);
                }
                else
                {
                    parser.WriteWarning(exception.Message);
                }

                // Status 1 tells the caller the listing failed; 0 below is reached only when both
                // the query and the draw finished without throwing.
                return 1;
            }

            return 0;
        }
    }
}
