namespace WellaNor.Vrm.Agent.Xen
{
    using System.Linq;
    using WellaNor.Generic.Messaging.Model;
    using _VRM = XenAPI;

    /// <summary>
    /// Reads each virtual machine's metrics record (templates and control domains left out) as the
    /// vSphere counters: cpu.usage.average is the mean of the VCPUs' utilisation in percent,
    /// mem.usage.average the actual memory in percent of the machine's memory, both stamped with
    /// the record's last update. A machine whose record holds neither (a halted one) has no counters.
    /// </summary>
    public class XenGetMachinePerfMetricsRequest : XenQueryRequest<XenGetMachinePerfMetricsRequestData>
    {
        #region Accessors

        public ManagementObjectCollection<BasicMachinePerfMetrics> PerfMetrics { get; private set; }

        #endregion

        #region Constructors

        public XenGetMachinePerfMetricsRequest(XenGetMachinePerfMetricsRequestData requestData, XenHypervisorData hypervisorData) : base(requestData, hypervisorData)
        {
            PerfMetrics = new ManagementObjectCollection<BasicMachinePerfMetrics>();
        }

        #endregion

        private void AddMachinePerfMetrics(_VRM.VM vm)
        {
            var metrics = _VRM.VM_metrics.get_record(Session, vm.metrics.ServerOpaqueRef);
            var perfMetric = new BasicMachinePerfMetrics { Name = vm.name_label, Identity = vm.uuid };

            if (metrics.VCPUs_utilisation.Count > 0)
            {
                // Utilisation is a fraction per VCPU, e.g. 0.25 and 0.75 give 50.
                AddMetric(perfMetric, PropertyNames.CpuUsageAverage, metrics.VCPUs_utilisation.Values.Average() * 100, metrics);
            }
            if (metrics.memory_actual > 0 && vm.memory_dynamic_max > 0)
            {
                AddMetric(perfMetric, PropertyNames.MemUsageAverage, (double)metrics.memory_actual * 100 / vm.memory_dynamic_max, metrics);
            }

            PerfMetrics.Add(perfMetric);
        }

        private static void AddMetric(BasicMachinePerfMetrics perfMetric, string counterName, double value, _VRM.VM_metrics metrics)
        {
            perfMetric.PerfMetrics.Add(new WellaNor.Common.PerfMetrics { CounterName = counterName, Value = value, TimeStamp = metrics.last_updated });
        }

        #region Overrides

        protected override void ExecuteImpl()
        {
            foreach (var record in _VRM.VM.get_all_records(Session))
            {
                if (record.Value.is_a_template) continue;

                if (record.Value.is_control_domain) continue;

                // A machine removed since the listing is skipped.
                CallActionAndIgnoreHandleInvalid(() => AddMachinePerfMetrics(record.Value));
            }
        }

        #endregion
    }
}
