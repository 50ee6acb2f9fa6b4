using System.Activities;
using System.ComponentModel;
using System.Drawing;
using WellaNor.Cdk.Activities.Presentation;
using WellaNor.ManagementModel;
using WellaNor.Repository;
namespace WellaNor.Cdk.Activities {
    /// <summary>
    /// This workflow activity supports the removal of a temporary operation that was previously created.  After cleaning up
    /// an operation, no changes may be made to the operation or be persisted to the database.
    /// </summary>
    [CdkVisible(false)]
    [Designer(typeof(CleanupOperationDesigner))]
    [ToolboxBitmap(typeof(CleanupOperation), "Presentation.Cdk_Toolbox.bmp")]
    public sealed class CleanupOperation : CodeActivity {

        /// <summary>
        /// Gets or sets the operation.
        /// </summary>
        /// <value>
        /// The operation.
        /// </value>
        public InArgument<WorkflowOperation> Operation { get; set; }

        /// <summary>
        /// Executes the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        protected override void Execute(CodeActivityContext context) {
            
            // The operation is expected to come from an earlier step; it is attached to a fresh
            // context here, so it must not already be tracked by another context this one would
            // conflict with.
            WorkflowOperation operation = Operation.Get(context);

            // load the database context
            ManagementModelEntities entities = WellaNor.Repository.ModelContextFactory.CreateModelContext<ManagementModelEntities>();
            // Attaching before deleting is required because DeleteObject only works on entities
            // the context is tracking; the entity set name must match the model's
            // "WorkflowOperations" set.
            entities.AttachTo("WorkflowOperations", operation);
            entities.DeleteObject(operation);
            entities.SaveChanges();
        }
    }
}
