/*
 * Holds the settings for a VM performance-metrics query: the sampling interval in seconds, how far
 * back to look, and the counter names, which start with four defaults. It inherits the endpoint
 * from VSphereGetMachinesRequestData.
 */
using System;
using System.Collections.Generic;

namespace WellaNor.Vrm.Agent.vSphere
{
    [Serializable]
    internal class VSphereGetMachinePerfMetricsRequestData : VSphereGetMachinesRequestData
    {
        public TimeSpan StatsHistoryTimeSpan { get; set; }
        public Int32 Interval { get; set; }
        private List<string> _counters = new List<string> { "cpu.usage.average", "mem.usage.average", "net.usage.average", "disk.usage.average" };

        public List<string> Counters { get { return _counters; } set { _counters = value; } }

        public VSphereGetMachinePerfMetricsRequestData(ManagementEndpoint managementEndpoint) : base(managementEndpoint)
        {
            Interval = 86400; //default 1 day
            StatsHistoryTimeSpan = TimeSpan.FromDays(30); // default 30 days
        }

        /// <summary>
        /// Appends to the defaults rather than replacing them, with no trimming, so a space after a
        /// comma stays in the name. Adding a default name again duplicates it, and then
        /// GetPerfCounterIDs throws.
        /// </summary>
        public void AddCounters(string counterNames)
        {
            _counters.AddRange(counterNames.Split(','));
        }
    }
}
