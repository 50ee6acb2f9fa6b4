/*
 * Reads every host record from the Xen session and turns each into a Host object. It fills in CPU
 * count, memory totals and the pool identity from the request data. The results build up in Hosts,
 * which callers read after the base query runs ExecuteImpl.
 */
namespace WellaNor.Vrm.Agent.Xen
{
    using System;
    using _VRM = XenAPI;

    public class XenGetHostsRequest : XenQueryRequest<XenGetHostsRequestData>
    {
        #region Accessors

        public ManagementObjectCollection<Host> Hosts
        {
            get
            {
                return _hosts;
            }
        }
        /// <summary>
        /// Created along with the request, so Hosts is never null and is empty before ExecuteImpl
        /// runs.
        /// </summary>
        private readonly ManagementObjectCollection<Host> _hosts = new ManagementObjectCollection<Host>();

        #endregion

        #region Constructors

        public XenGetHostsRequest(XenGetHostsRequestData requestData, XenHypervisorData hypervisorData) : base(requestData, hypervisorData) { }

        #endregion

        #region Overrides

        protected override void ExecuteImpl()
        {
            foreach (var record in _VRM.Host.get_all_records(Session))
            {
                // CPU is the number of CPU references listed on the host record.
                Host host = new Host(record.Value.name_label, record.Value.name_description)
                {
                    Identity = record.Value.uuid,
                    ParentIdentity = RequestData.PoolIdentity,
                    CPU = record.Value.host_CPUs.Count
                };

                // Get host metrics
                _VRM.Host_metrics host_metrics = _VRM.Host_metrics.get_record(Session, record.Value.metrics);
                host.Memory = host_metrics.memory_total;
                // Used memory is total minus free, e.g. 16 GiB total with 4 GiB free gives 12 GiB
                // used.
                host.MemoryUsed = host_metrics.memory_total - host_metrics.memory_free;

                Hosts.Add(host);
            }
        }

        #endregion
    }
}
