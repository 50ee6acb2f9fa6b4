/*
 * Applies a named guest customization spec to an existing machine found by UUID. Before the
 * customize task starts it pings the static IPv4 addresses. It then waits up to 60 minutes for the
 * task. When the request data asks for it, the machine is powered on and vCenter events are polled
 * until customization succeeds or fails or the configured timeout passes.
 */
using System;
using System.Linq;
using System.Threading;
using WellaNor.Repository.Tracking;
using Evteto.VSphereInterface;
using EvteTo.vSphere;

namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VSphereCustomizeRequest : VSphereCloneRequest
    {
        public VSphereCustomizeRequest(VSphereCustomizeRequestData requestData, VSphereHypervisorData hypervisorData, VSphereServer vsphereServer)
            : base(requestData, hypervisorData, vsphereServer)
        {
        }

        private void WaitForCustomizationToComplete(ManagedObjectReference virtualMachineMoRef)
        {
            Logs.WriteInfo(string.Format("Waiting for CustomizeVM completion event for machine {0}", RequestData.Machine.Name));

            // The machine is powered on first, and the power-on task must finish, before any
            // customization event is awaited. Both calls go through RetryRequestWrapper.
            var powerOnTaskManagedObjectRef = RetryRequestWrapper.Execute(() =>
            {
                return VimService.PowerOnVM_Task(virtualMachineMoRef, null);
            });

                WaitForTaskToComplete(powerOnTaskManagedObjectRef, TimeSpan.FromMinutes(60));




            // The collector only receives CustomizationFailed and CustomizationSucceeded events
            // for this machine.
            var eventCollector = new VirtualMachineEventManager(virtualMachineMoRef, new[] {"CustomizationFailed", "CustomizationSucceeded"});

            DateTime start = DateTime.UtcNow;

            while (true)
            {
                // Elapsed and allowed time are compared in fractional minutes. The check runs
                // before each query, so with a positive timeout at least one query is made. For
                // example, with a 30-minute timeout the loop gives up on the first pass after 30
                // minutes have elapsed.
                if (DateTime.UtcNow.Subtract(start).TotalMinutes > ((VSphereCustomizeRequestData)RequestData).WaitForCustomizeToCompleteTimeout.TotalMinutes)
                {
                    bool errorIgnore = ((VSphereCustomizeRequestData)RequestData).ContinueOnTimeout;
                    var message = string.Format("{0}: {1}", string.Format(Resource.ErrorCustomizationFailedTemplate, RequestData.Machine.Name),
                        errorIgnore ? Resource.CustomizeVMCompletedEventTimeoutIgnore : Resource.CustomizeVMCompletedEventTimeout);
                    Logs.WriteError(string.Format("[{0}] [{1}] {2}", RequestData.Machine.Name, "CustomizeVM", message));

                    // With ContinueOnTimeout set, a timeout is logged as an error but the request
                    // ends normally. Otherwise it fails with ApplicationException.
                    if (errorIgnore)
                    {
                        return;
                    }

                    throw new ApplicationException(message);
                }

                var events = eventCollector.Query(VimService, ServiceContent.eventManager);

                // Events are handled in the order the query returns them, so whichever outcome
                // appears first decides the result. Null entries are skipped.
                foreach (var @event in events.Where(x => x != null))
                {
                    if (@event is CustomizationFailed)
                    {
                        var errormessage = string.Format("{0}: {1}", string.Format(Resource.ErrorCustomizationFailedTemplate, RequestData.Machine.Name), @event.fullFormattedMessage);
                        Logs.WriteError(string.Format("[{0}] [{1}] {2}", RequestData.Machine.Name, "CustomizeVM", errormessage));
                        throw new ApplicationException(errormessage);
                    }

                    if (@event is CustomizationSucceeded)
                    {
                        Logs.WriteInfo(string.Format("CustomizeVM completed successfully for machine {0}", RequestData.Machine.Name));
                        return;
                    }
                }
                Thread.Sleep(PollingInterval());
            }
        }

        protected override void ExecuteImpl()
        {
            // Check to see if there is nothing to customize.
            if (string.IsNullOrEmpty(RequestData.Machine.SysprepName))
            {
                return;
            }

            var virtualMachineMoRef = FindVirtualMachineMoRefByUuid(RequestData.Machine);
            var customizationSpecItem = GetCustomizationSpecItem(RequestData.Machine.SysprepName);
            BuildCustomizationSpecification(customizationSpecItem);

            PingStaticIPv4Addresses();

            var taskManagedObjectRef = RetryRequestWrapper.Execute(() =>
                {
                    return VimService.CustomizeVM_Task(virtualMachineMoRef, customizationSpecItem.spec);
                });

                WaitForTaskToComplete(taskManagedObjectRef, TimeSpan.FromMinutes(60));

            // Without this flag the request finishes once the customize task completes, and the
            // machine's power state is left unchanged.
            if (((VSphereCustomizeRequestData)RequestData).WaitForCustomizeToComplete)
            {
                WaitForCustomizationToComplete(virtualMachineMoRef);
            }
        }
    }
}
