/*
 * Names an event, the machine it applies to, and the requesting user.
 */
namespace WellaNor.ManagementModel.Common.Requests
{
    using System;

    public class MachineEventRequest
    {
        public Guid VirtualMachineId { get; set; }
        public string EventName { get; set; }
        public string RequestingUser { get; set; }
    }
}
