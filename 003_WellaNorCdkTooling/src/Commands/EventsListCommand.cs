/*
 * Defines the Events-List sub-command, which prints every entity event definition stored under the
 * given repository root as a table. Execute loads the definitions together with their workflow,
 * entity and filters, sorts them by workflow name and draws four columns. Two of those columns are
 * rendered by the static builders BuildEventAccessString and BuildEventConditionalString. Errors
 * become a warning and exit code 1.
 */
using System;
using System.Collections.Generic;
using WellaNor.Common.Parsing;

namespace WellaNor.Cdk.Tooling.Commands
{
    using System.Linq;
    using System.Text;
    using System.Globalization;
    using WellaNor.Cdk.Tooling.Repositories;
    using WellaNor.Common.Utils;
    using WellaNor.Repository.RepositoryModel;
    using Unity;

    public class EventsListCommand
    {
        private IUnityContainer container;

        public EventsListCommand(IUnityContainer container)
        {
            if (container == null)
                throw new ArgumentNullException("container");

            this.container = container;
        }

        public CommandLineSubCommand CommandDefinition
        {
            get
            {
                return new CommandLineSubCommand
                    {
                        IndexName = "Events-List",
                        HelpMessage = ApplicationResources.Command_Help_EventsList,
                        ExecuteCommand = Execute,
                        CommandLineArguments =
                            {
                                Arguments.RepositoryRootUri(),
                                Arguments.Verbose(),
                            }
                    };
            }
        }

        /// <summary>
        /// Turns the Create, Delete and Update flags into a comma-joined list of localized labels.
        /// With no flag set the list is empty and the result is an empty string. With Create and
        /// Update set, the two labels are sorted as strings before joining, so the printed order
        /// follows the label text rather than the flag order.
        /// </summary>
        private static string BuildEventAccessString(EntityEventDefinition eventDefinition)
        {
            var accessModes = new List<string>();
            
            if(eventDefinition.Create)
                accessModes.Add(ApplicationResources.EventDefinition_Accessor_Created);

            if(eventDefinition.Delete)
                accessModes.Add(ApplicationResources.EventDefinition_Accessor_Deleted);

            if(eventDefinition.Update)
                accessModes.Add(ApplicationResources.EventDefinition_Accessor_Updated);

            accessModes.Sort();
            return String.Join(",", accessModes);
        }

        private static string BuildEventConditionalString(EntityEventDefinition eventDefinition)
        {
            var builder = new StringBuilder();
            
            // Each filter is formatted from its property name, expression and value, and the
            // separator goes between filters only. With three filters it is appended after indexes
            // 0 and 1 but not after 2, and with no filters the result is empty.
            for(int i = 0; i < eventDefinition.EntityEventFilters.Count; i++)
            {
                var filter = eventDefinition.EntityEventFilters[i];

                builder.Append(string.Format(CultureInfo.CurrentCulture, 
                    ApplicationResources.EventDefinition_EntityFilter_FormatString, filter.PropertyName, filter.Expression, filter.Value));

                if (i != eventDefinition.EntityEventFilters.Count() - 1)
                {
                    builder.Append(ApplicationResources.EventDefinition_EntityFilter_Seperator);
                }
            }
            return builder.ToString();
        }

        private int Execute(CommandLineParser parser)
        {
            try
            {
                var uri = parser.GetArgument(Arguments.RepositoryRootUriIndex);

                using (var unitOfWork = new UnitOfWorkFactory(container).CreateUnitOfWork<RepositoryModelEntities>(uri))
                {
                    // The three Expand calls name exactly the navigation properties that the
                    // ordering and the table columns read. ToList materializes the results while
                    // the unit of work is still open.
                    var eventDefinitions = unitOfWork.GetRepository<EntityEventDefinition>()
                                                     .GetAll()
                                                     .Expand(e => e.WorkflowDefinition)
                                                     .Expand(e => e.Entity)
                                                     .Expand(e => e.EntityEventFilters)
                                                     .OrderBy(e => e.WorkflowDefinition.Name).ToList();

                    // Rows are drawn in the workflow-name order produced above, and the last two
                    // columns call the string builders once per row.
                    new Table<EntityEventDefinition>()
                    {
                       Columns =
                           {
                               new Column<EntityEventDefinition>(ApplicationResources.Table_Header_EventDefinitionWorkflowName, e => e.WorkflowDefinition.Name),
                               new Column<EntityEventDefinition>(ApplicationResources.Table_Header_Entity, e => e.Entity.Name),
                               new Column<EntityEventDefinition>(ApplicationResources.Table_Header_Access, e => BuildEventAccessString(e)),
                               new Column<EntityEventDefinition>(ApplicationResources.Table_Header_EventDefinition_Conditional, e => BuildEventConditionalString(e))
                           }
                    }.Draw(eventDefinitions);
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
