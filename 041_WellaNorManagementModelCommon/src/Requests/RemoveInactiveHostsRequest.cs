/*
 * Carries a DryRun flag and a HostName for removing inactive hosts.
 */
using System;

namespace WellaNor.ManagementModel.Common.Requests
{
    public class RemoveInactiveHostsRequest
    {
        public Boolean DryRun { get; set; }

        public string HostName { get; set; }
    }
}
