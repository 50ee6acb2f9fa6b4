/*
 * Names a host and interface type for creating data collection schedules.
 */
namespace WellaNor.ManagementModel.Common.Requests
{
    using System;

    public class CreateDataCollectionSchedulesRequest
    {
        public Guid HostId { get; set; }

        public string InterfaceType { get; set; }
    }
}
