/*
 * Workflow activity that reads a catalog client and a virtual machine template from its required
 * arguments and has the client delete that template's blueprint.
 */
#region

using System.Activities;
using System.Drawing;
using WellaNor.ManagementModel;
using WellaNor.Repository;
using EvteTo.Cafe.Client;

#endregion

namespace EvteTo.Cafe.Activities
{
    [CdkVisible(false)]
    [ToolboxBitmap(typeof (CatalogDeleteBlueprint), "Presentation.Cafe_Toolbox.png")]
    public sealed class CatalogDeleteBlueprint : CodeActivity
    {
        [RequiredArgument]
        public InArgument<ServiceCatalogClient> CatalogClient { get; set; }

        [RequiredArgument]
        public InArgument<VirtualMachineTemplate> VirtualMachineTemplate { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
            var catalogClient = CatalogClient.Get(context);
            var vmTemplate = VirtualMachineTemplate.Get(context);
            // Wait blocks until the asynchronous delete finishes, so Execute returns only after
            // the call has finished.
            catalogClient.DeleteBlueprintAsync(vmTemplate).Wait();
        }
    }
}
