/*
 * Pairs a virtual machine id with the task name to set as current.
 */
using System;

namespace WellaNor.ManagementModel.Common.Requests
{
    public class SetMachineCurrentTaskRequest
    {
        public Guid VirtualMachineId { get; set; }

        public string TaskName { get; set; }
    }
}
