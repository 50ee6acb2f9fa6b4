/*
 * Brings a Xen machine to the running state by choosing the call from its current power state:
 * start for Halted, unpause for Paused, resume for Suspended. A Running machine needs nothing, and
 * the unknown state throws with the machine's name.
 */
using System;
using XenAPI;

namespace WellaNor.Vrm.Agent.Xen
{
    public class XenPowerOnRequest : XenActionRequest<XenPowerOnRequestData>
    {
        public XenPowerOnRequest(XenPowerOnRequestData requestData, XenHypervisorData hypervisorData) : base(requestData, hypervisorData)
        { }

        private void PowerOn()
        {
            // The two false arguments start the VM neither paused nor forced.
            VM.start(Session, GetReferenceByIdentity(), false, false);
        }

        private void Resume()
        {
            // Same flag meaning as start: not paused, not forced.
            VM.resume(Session, GetReferenceByIdentity(), false, false);
        }

        private void Unpause()
        {
            VM.unpause(Session, GetReferenceByIdentity());
        }

        protected override void ExecuteImpl()
        {
            var recordByIdentity = GetRecordByIdentity();
            switch(recordByIdentity.power_state)
            {
                case vm_power_state.Halted:
                    PowerOn();
                    break;
                case vm_power_state.Paused:
                    Unpause();
                    break;
                case vm_power_state.Suspended:
                    Resume();
                    break;
                case vm_power_state.unknown:
                    var message = string.Format(Resource.PowerOnUnknownPowerStateTemplate, recordByIdentity.name_label);
                    throw new ArgumentException(message);
                case vm_power_state.Running:
                default:
                    break;
            }
        }
    }
}
