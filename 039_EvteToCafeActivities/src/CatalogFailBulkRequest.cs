/*
 * Workflow activity that fails a bulk request. It finds the request by id with its properties
 * loaded and builds a failure message from the given text and machine count. It then reports the
 * failure through the callback proxy, using the callback service id stored on the request, and
 * deletes the request. If no request matches the id, nothing is reported or deleted.
 */
#region

using System;
using System.Activities;
using System.Drawing;
using System.Globalization;
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Repository;
using WellaNor.Repository.Core;
using EvteTo.Cafe.ServiceCatalogTypes;

#endregion

namespace EvteTo.Cafe.Activities
{
    [CdkVisible(false)]
    [ToolboxBitmap(typeof (CatalogFailBulkRequest), "Presentation.Cafe_Toolbox.png")]
    public sealed class CatalogFailBulkRequest : CodeActivity
    {
        [RequiredArgument]
        public InArgument<ManagementModelEntities> MgmtContext { get; set; }

        [RequiredArgument]
        public InArgument<int> NumberOfMachinesProvisioned { get; set; }

        [RequiredArgument]
        public InArgument<CallbackProxyClient> ProxyClient { get; set; }

        [RequiredArgument]
        public InArgument<Guid> RequestId { get; set; }

        [RequiredArgument]
        public InArgument<string> FailureMessage { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
            var mgmtContext = MgmtContext.Get(context);
            var proxyClient = ProxyClient.Get(context);
            // The component registry id comes from a global property on every run, not from the
            // activity's arguments.
            var componentRegistryId = GlobalPropertyHelper.GetValue<Guid>("Installation.Cafe.ComponentRegistryId");
            var requestId = RequestId.Get(context);
            var failureMessage = FailureMessage.Get(context);
            var numberOfMachinesProvisioned = NumberOfMachinesProvisioned.Get(context);

            // Expand loads RequestProperties together with the request so the callback lookup
            // below can read them; FirstOrDefault yields null when no request has this id.
            var request = mgmtContext.Requests.Expand(r => r.RequestProperties)
                .Where(r => r.RequestID == requestId && true)
                .FirstOrDefault();

            if (request != null)
            {
                // Failure text and machine count are the first and second format arguments.
                var outputMessage = string.Format(CultureInfo.CurrentCulture,
                                                  CafeStrings.RequestFailedBulk,
                                                  failureMessage,
                                                  numberOfMachinesProvisioned);

                // SingleOrDefault gives null if the property is absent and throws if it appears
                // more than once.
                var callbackServicePropValue = (
                                                   from p in request.RequestProperties
                                                   where p.PropertyName == "Request.Cafe.Callback.Service.Id"
                                                   select p.PropertyValue).SingleOrDefault();

                proxyClient.CompleteRequest(componentRegistryId, requestId.ToString(),
                                            callbackServicePropValue, RequestCompletionState.Failed,
                                            outputMessage, null, null).Wait();

                // Reached only after the callback has completed, so a failed CompleteRequest
                // leaves the request in place; the row is removed only when SaveChanges runs.
                mgmtContext.DeleteObject(request);

                mgmtContext.SaveChanges();
            }
        }
    }
}
