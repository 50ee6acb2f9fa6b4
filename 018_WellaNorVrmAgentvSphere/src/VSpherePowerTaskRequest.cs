/*
 * Base for power operations that act on one machine found by UUID. The machine reference and its
 * runtime.powerState are each fetched on first use and then cached for the rest of the request. As
 * a result, IsPoweredOn, IsPoweredOff and IsPoweredSuspended all compare against one snapshot
 * taken before any task runs.
 */
using EvteTo.vSphere;
using Evteto.VSphereInterface;

namespace WellaNor.Vrm.Agent.vSphere
{
    internal abstract class VSpherePowerTaskRequest<TRequestData> : VSphereTaskRequest<TRequestData>
        where TRequestData : ActionRequestData<VSphereVirtualMachine>
    {
        private ManagedObjectReference _virtualMachineMoRef;
        /// <summary>
        /// Tracks whether the state was fetched, because the enum field's default value alone
        /// cannot show that.
        /// </summary>
        private bool _isVirtualMachinePowerStateSet;
        private VirtualMachinePowerState _virtualMachinePowerState;

        public VSpherePowerTaskRequest(TRequestData requestData, VSphereHypervisorData hypervisorData, VSphereServer vsphereServer)
            : base(requestData, hypervisorData, vsphereServer)
        { }

        protected ManagedObjectReference VirtualMachineMoRef
        {
            get
            {
                // A null lookup result is not kept by ??, so the UUID lookup repeats on each
                // access while the machine is not found.
                return _virtualMachineMoRef ?? (_virtualMachineMoRef = FindVirtualMachineMoRefByUuid(RequestData.Machine));
            }
        }

        protected VirtualMachinePowerState VirtualMachinePowerState
        {
            get
            {
                // Without a machine reference, the flag stays unset and the field's default value
                // is returned.
                if (!_isVirtualMachinePowerStateSet && VirtualMachineMoRef != null)
                {
                    _virtualMachinePowerState =
                        GetManagedObjectReferenceProperty<VirtualMachinePowerState>(VirtualMachineMoRef,
                            "runtime.powerState");
                    _isVirtualMachinePowerStateSet = true;
                }
                return _virtualMachinePowerState;
            }
        }

        protected bool IsPoweredOn()
        {
            return VirtualMachinePowerState == VirtualMachinePowerState.poweredOn;
        }

        protected bool IsPoweredOff()
        {
            return VirtualMachinePowerState == VirtualMachinePowerState.poweredOff;
        }

        protected bool IsPoweredSuspended()
        {
            return VirtualMachinePowerState == VirtualMachinePowerState.suspended;
        }
    }
}
