/*
 * Copies the host-registered DEMWorkflowExtension into an output argument. If none is registered,
 * GetExtension yields null and null is written.
 */
using System.Activities;

namespace WellaNor.Repository.Activities.Internal
{
    [CdkVisible(false)]
    public sealed class GetDEMExtensionObject : CodeActivity
    {
        public OutArgument<DEMWorkflowExtension> ExtensionObject { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
            this.ExtensionObject.Set(context, context.GetExtension<DEMWorkflowExtension>());
        }
    }
}
