using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using WellaNor.Cdk.Activities.Presentation;
using WellaNor.ManagementModel;
using WellaNor.Repository;
namespace WellaNor.Cdk.Activities {
    /// <summary>
    /// Provides the operation initialization logic required for activities to be called as part of a CDK
    /// compliant workflow.
    /// </summary>
    [CdkVisible(false)]
    [Designer(typeof(InitializeOperationDesigner))]
    [ToolboxBitmap(typeof(InitializeOperation), "Presentation.Cdk_Toolbox.bmp")]
    public sealed class InitializeOperation : CodeActivity {

        /// <summary>
        /// The operation provided to the activity.
        /// </summary>
        [RequiredArgument]
        public InArgument<WorkflowOperation> Operation { get; set; }

        /// <summary>
        /// An empty dictionary onto which the operation's workflow arguments are placed as key/value pairs for easy indexed lookup.
        /// </summary>
        [RequiredArgument]
        public OutArgument<Dictionary<string, string>> Arguments { get; set; }

        /// <summary>
        /// When overridden runs the activity's execution logic.
        /// </summary>
        /// <param name="context">The value of context.</param>
        protected override void Execute( CodeActivityContext context ) {

            // A new context is created per execution, so the operation and its argument rows are
            // attached here before any lazy load can run.
            ManagementModelEntities entities = ModelContextFactory.CreateModelContext<ManagementModelEntities>();
            WorkflowOperation operation = Operation.Get( context );
            Dictionary<string, string> arguments = Arguments.Get( context );

            entities.AttachTo( "WorkflowOperations", operation );

            // Already-materialized argument rows are attached individually so that LoadProperty
            // below merges with them instead of failing on duplicate tracking.
            if (operation.WorkflowOperationArguments.Any()) {
                foreach ( var arg in operation.WorkflowOperationArguments ) {
                    entities.AttachTo( "WorkflowOperationArguments", arg );
                }
            }

            // Loads the argument rows from the database, so the dictionary reflects stored values
            // and not only what the caller passed in.
            entities.LoadProperty( operation, o => o.WorkflowOperationArguments );

            // Distinct removes rows with identical name and value; two rows sharing a name with
            // different values still make ToDictionary throw ArgumentException.
            arguments = operation.WorkflowOperationArguments.Select( delegate( WorkflowOperationArgument arg ) {
                return new {
                    name = arg.Name,
                    value = arg.Value
                };
            } ).Distinct()
               .ToDictionary( a => a.name, a => a.value );

            // The incoming Arguments value is ignored; a new dictionary is always produced and the
            // operation is written back so later steps see the attached instance.
            Operation.Set( context, operation );
            Arguments.Set( context, arguments );
        }
    }
}
