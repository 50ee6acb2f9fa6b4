/*
 * Clones a template into a new machine and provisions it. It then applies the requested
 * description, processor count and memory size, and copies the new machine's uuid and parent back
 * into the request's machine. Each maximum is raised before the matching startup or dynamic value
 * is set, then set to the exact request.
 */
using System;
using XenAPI;

namespace WellaNor.Vrm.Agent.Xen
{
    public class XenCloneRequest : XenActionRequest<XenCloneRequestData>
    {
        public XenCloneRequest(XenCloneRequestData requestData, XenHypervisorData hypervisorData)
            : base(requestData, hypervisorData)
        {

        }

        protected override void ExecuteImpl()
        {
            string templateIdentity = RequestData.Template.Identity;
            var template = GetReferenceByIdentity(templateIdentity);
            var templateRecord = GetRecordByIdentity(templateIdentity);
            // Only templates may be cloned. Any other machine is rejected with an
            // ArgumentException that has no message.
            if (templateRecord.is_a_template == false)
            {
                throw new ArgumentException();
            }

            var virtualMachine = VM.clone(Session, template, RequestData.Machine.Name);

            VM.provision(Session, virtualMachine);

            VM.set_name_description(Session, virtualMachine, RequestData.Machine.Description);

            // Raising the maximum first keeps the startup count within the maximum in force. For
            // example, with template max 2 and a request for 4, the calls set max 4, then startup
            // 4, then max 4.
            if (RequestData.Machine.NumberOfProcessors > templateRecord.VCPUs_max)
            {
                VM.set_VCPUs_max(Session, virtualMachine, RequestData.Machine.NumberOfProcessors);
            }
            VM.set_VCPUs_at_startup(Session, virtualMachine, RequestData.Machine.NumberOfProcessors);
            VM.set_VCPUs_max(Session, virtualMachine, RequestData.Machine.NumberOfProcessors);

            // Memory follows the same pattern, and all four limits end equal to the requested byte
            // count.
            if ((long)RequestData.Machine.MemoryInBytes > templateRecord.memory_static_max)
            {
                VM.set_memory_static_max(Session, virtualMachine, (long)RequestData.Machine.MemoryInBytes);
            }
            VM.set_memory_dynamic_max(Session, virtualMachine, (long)RequestData.Machine.MemoryInBytes);
            VM.set_memory_dynamic_min(Session, virtualMachine, (long)RequestData.Machine.MemoryInBytes);
            VM.set_memory_static_max(Session, virtualMachine, (long)RequestData.Machine.MemoryInBytes);
            VM.set_memory_static_min(Session, virtualMachine, (long)RequestData.Machine.MemoryInBytes);

            // Retrieve new virtual machine record; after these changes
            var vmRecord = VM.get_record(Session, virtualMachine);

            // Parent identity comes from the pool or host lookup. Identity and ExternalReferenceId
            // both get the new machine's uuid.
            SetMachineParentIdentity(RequestData.Machine, vmRecord);
            RequestData.Machine.Identity = vmRecord.uuid;
            SetMachineExternalReferenceId(RequestData.Machine, vmRecord);
        }
    }
}
