/*
 * Collects per-VM performance averages from the vSphere performance manager for the machines that
 * a traversal finds. ExecuteImpl clears PerfMetrics and then builds a list of sampling intervals
 * from the manager's historical intervals. The requested interval comes first if the manager
 * offers it, followed by shorter intervals in descending order. Each starting object is traversed
 * for virtual machines, and each machine that passes IsCollectMachine goes to
 * GetVirtualMachinePerfCounters. That method tries the intervals in order and stops at the first
 * one that returns data. Counter names are mapped to counter ids through the manager's perfCounter
 * property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using WellaNor.Repository.Tracking;
using WellaNor.EvteToModel.Common;
using WellaNor.Vrm.Agent.Common.Model;
using WellaNor.Common;
using EvteTo.vSphere;
using Evteto.VSphereInterface;

namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VSphereGetMachinePerfMetricsRequest : VSphereGetMachinesRequest<VSphereGetMachinePerfMetricsRequestData>
    {
        /// <summary>
        /// These are the property names read from the performance manager through
        /// GetManagedObjectReferencePropertyCollection.
        /// </summary>
        private const string PERF_COUNTER = "perfCounter";
        private const string HISTORICAL_INTERVAL = "historicalInterval";
        /// <summary>
        /// Cleared at the start of each enumeration, so results from an earlier run do not
        /// accumulate.
        /// </summary>
        private readonly ManagementObjectCollection<BasicMachinePerfMetrics> perfMetrics;

        public ManagementObjectCollection<BasicMachinePerfMetrics> PerfMetrics { get { return perfMetrics; } }

        public VSphereGetMachinePerfMetricsRequest(VSphereGetMachinePerfMetricsRequestData requestData, VSphereHypervisorData hypervisorData, VSphereServer vsphereServer)
            : base(requestData, hypervisorData, vsphereServer)
        {
            this.perfMetrics = new ManagementObjectCollection<BasicMachinePerfMetrics>();
        }

        protected override void ExecuteImpl()
        {
            EnumerateMachinePerformance();
        }

        private void EnumerateMachinePerformance()
        {
            perfMetrics.Clear();

            // With no counters requested, nothing is queried and PerfMetrics stays empty.
            if (RequestData.Counters.Count == 0)
            {
                return;
            }

            // Zero means the requested interval was not found among the historical intervals.
            int correctInterval = 0;
            List<int> intervals = new List<int>();
            // When the property is absent this gets null, and the interval list then stays empty.
            PerfInterval[] historicalIntervals = GetHistoricalIntervalInfo(ServiceContent.perfManager);
            if (historicalIntervals != null && historicalIntervals.Length > 0)
            {
                foreach (PerfInterval interval in historicalIntervals)
                {
                    // Example: with a request of 86400 and offered periods 300, 1800, 7200 and
                    // 86400 in that order, the loop adds 300, 1800 and 7200 and then breaks. The
                    // sort and insert below give 86400, 7200, 1800, 300. Periods listed after a
                    // match, and periods longer than the request, are never added.
                    if (interval.samplingPeriod == RequestData.Interval)
                    {
                        correctInterval = RequestData.Interval;
                        break;
                    }
                    else if (interval.samplingPeriod < RequestData.Interval)
                    {
                        intervals.Add(interval.samplingPeriod);
                    }
                }
                // The comparer sorts in descending order, so longer (coarser) intervals are tried
                // before shorter ones.
                intervals.Sort((int i1, int i2) => { return i2.CompareTo(i1); });
                if (correctInterval != 0)
                {
                    intervals.Insert(0, correctInterval);
                }

                Logs.WriteDebug(Resource.AvailablePerformanceHistoricIntervals);
                foreach (PerfInterval hInterval in historicalIntervals)
                {
                    Logs.WriteDebug(string.Format(Resource.AvailablePerformanceHistoricIntervalsFormat, hInterval.name, hInterval.samplingPeriod, hInterval.length));
                }
            }

            // intervals[0] is the interval tried first for every machine.
            Logs.WriteDebug(!intervals.Any()
                ? string.Format(Resource.NoIntervalForPerformanceMetrics, String.Join(",", RequestData.Counters))
                : string.Format(Resource.CollectingPerformanceMetricsData, intervals[0], String.Join(",", RequestData.Counters), RequestData.StatsHistoryTimeSpan));

            // This flag only selects the variant of the virtual-machine traversal pattern.
            bool isVSphereVersionV5AndAbove = IsApiVersionSupported("5.0");

            // around the VI KeyNotFoundException bug
            foreach (var startingMoRef in GetStartingMoRefs())
            {
                var traverser = CreateTraverser(startingMoRef);
                DynamicPropertyCollection enumerateResult = traverser.Traverse(GetTraversalPath(), TraversalPattern.CreateVirtualMachineTraversalPattern(isVSphereVersionV5AndAbove));

                foreach (var virtualMachine in enumerateResult)
                {
                    try
                    {
                        // Machines rejected by IsCollectMachine are skipped without a metrics
                        // query.
                        if (IsCollectMachine(virtualMachine) == false)
                            continue;

                        // The "__object__" entry holds the VM's managed object reference for the
                        // performance queries.
                        BasicMachinePerfMetrics perfMetric = GetVirtualMachinePerfCounters((ManagedObjectReference)virtualMachine["__object__"], intervals, RequestData.StatsHistoryTimeSpan, RequestData.Counters);

                        if (perfMetric != null)
                        {
                            perfMetric.Name = (string)virtualMachine["name"];
                            perfMetric.Identity = (string)virtualMachine["config.instanceUuid"];
                            perfMetrics.Add(perfMetric);
                        }
                    }
                    catch (KeyNotFoundException)
                    {
                        // A failure on one machine is logged and enumeration continues. The name
                        // property may itself be missing from the map, so "unknown" stands in for
                        // it.
                        string machineName = virtualMachine.ContainsKey("name")
                            ? (string)virtualMachine["name"]
                            : "unknown";
                        string message = string.Format(Resource.ErrorEnumeratingVirtualMachineTemplate, machineName);
                        Logs.WriteWarning(message);
                    }
                    catch (Exception ex)
                    {
                        var machineName = virtualMachine.ContainsKey("name") ? (string)virtualMachine["name"] : "unknown";
                        var message = string.Format(Resource.ErrorEnumeratingVirtualMachineTemplate, machineName);
                        Logs.WriteException(message, ex);
                    }
                }
            }
        }

        public BasicMachinePerfMetrics GetVirtualMachinePerfCounters(ManagedObjectReference moRef, List<int> intervals, TimeSpan timeSpan, List<string> counterNames)
        {
            // Returning null here makes the caller skip the machine.
            if (moRef == null || counterNames.Count == 0)
            {
                return null;
            }
            BasicMachinePerfMetrics perfMetric = new BasicMachinePerfMetrics();

            ManagedObjectReference pmRef = ServiceContent.perfManager;
            // Throws ApplicationException unless every requested name resolves. The caller's
            // general catch then logs it for this machine.
            Dictionary<int, string> counterIDs = GetPerfCounterIDs(pmRef, counterNames);

            // VimService.CurrentTime(pmRef) hit a vSphere 4.1 bug  
            ManagedObjectReference _svcRef = new ManagedObjectReference() { type = "ServiceInstance", Value = "ServiceInstance" };
            // The query window ends at the server's current time and starts timeSpan earlier. With
            // the default of 30 days, that is the last 30 days.
            DateTime curTime = RetryRequestWrapper.Execute(() => VimService.CurrentTime(_svcRef));

            DateTime beginTime = curTime.Subtract(timeSpan);
            foreach (int interval in intervals)
            {
                // Asks which metrics exist for this VM within the window at this interval; null or
                // empty moves on to the next interval.
                PerfMetricId[] metrics = RetryRequestWrapper.Execute(() => VimService.QueryAvailablePerfMetric(pmRef, moRef, beginTime, false, curTime, false, interval, true));
                if (metrics != null && metrics.Length > 0)
                {
                    List<PerfMetricId> registeredMetrics = new List<PerfMetricId>();
                    foreach (var m in metrics)
                    {
                        // Only available metrics whose counter id was requested are queried.
                        if (counterIDs.ContainsKey(m.counterId))
                        {
                            registeredMetrics.Add(m);
                        }
                    }
                    // With no end time specified, the query runs from beginTime up to the latest
                    // sample.
                    PerfQuerySpec qSpec = new PerfQuerySpec();
                    qSpec.endTimeSpecified = false;
                    qSpec.entity = moRef;
                    qSpec.intervalId = interval;
                    qSpec.intervalIdSpecified = true;
                    qSpec.maxSample = 0;
                    qSpec.maxSampleSpecified = false;
                    qSpec.metricId = registeredMetrics.ToArray();
                    qSpec.startTime = beginTime;
                    qSpec.startTimeSpecified = true;
                    PerfQuerySpec[] qSpecs = new PerfQuerySpec[] { qSpec };

                    PerfEntityMetricBase[] results = null;
                    results = RetryRequestWrapper.Execute(() => VimService.QueryPerf(pmRef, qSpecs));
                    if (results != null && results.Length > 0)
                    {
                        // Output PerfEntityMetricBase contents.
                        foreach (PerfEntityMetricBase value in results)
                        {
                            // The cast assumes each result is an entity metric.
                            PerfEntityMetric perfMetricMain = (PerfEntityMetric)value;

                            // Check whether value are available, otherwise unexpected fault happen.
                            if (perfMetricMain.value != null && perfMetricMain.sampleInfo != null)
                            {
                                // The timestamp of the last sample is applied to every counter in
                                // this result.
                                DateTime sampleTime = perfMetricMain.sampleInfo.Last().timestamp;

                                foreach (PerfMetricSeries series in perfMetricMain.value)
                                {
                                    PerfMetricIntSeries ints = (PerfMetricIntSeries)series;
                                    if (counterIDs.ContainsKey(ints.id.counterId))
                                    {
                                        WellaNor.Common.PerfMetrics metric = new WellaNor.Common.PerfMetrics();
                                        metric.TimeStamp = sampleTime;
                                        metric.CounterName = counterIDs[ints.id.counterId];
                                        foreach (long v in ints.value)
                                        {
                                            metric.Value += v;
                                        }
                                        // The value is the mean of all samples, for example 1200
                                        // and 1500 give 1350. For cpu and mem counters it is then
                                        // divided by 100, giving 13.5.
                                        metric.Value /= ints.value.Length;
                                        if (metric.CounterName.StartsWith("cpu") || metric.CounterName.StartsWith("mem"))
                                        {
                                            metric.Value = (float)metric.Value / 100;
                                        }
                                        perfMetric.PerfMetrics.Add(metric);
                                    }
                                }
                            }
                        }
                        // The method returns after the first interval that produced results, so
                        // later, shorter intervals are not queried.
                        return perfMetric;
                    }
                }
            }
            // When no interval yields results, the object still comes back with no metrics added,
            // and the caller adds it to PerfMetrics.
            return perfMetric;
        }

        private Dictionary<int, string> GetPerfCounterIDs(ManagedObjectReference pmRef, List<string> counterNames)
        {
            var perfCounter = GetPerfCounterInfo(pmRef);
            Dictionary<int, string> counterIDs = new Dictionary<int, string>();
            if (perfCounter != null)
            {
                foreach (PerfCounterInfo info in perfCounter)
                {
                    // Builds names in the form group.name.rollup, for example "cpu.usage.average",
                    // to match the request's counter format.
                    string counterName = info.groupInfo.key + "." + info.nameInfo.key + "." + info.rollupType;
                    if (counterNames.Contains(counterName))
                    {
                        counterIDs[info.key] = counterName;
                    }
                }
            }
            // Every requested name must match a counter. A name listed twice also fails, because
            // the dictionary holds one entry per counter id.
            if (counterIDs.Count != counterNames.Count)
            {
                throw new System.ApplicationException(string.Format("Performance Counter Information not found {0}", String.Join(",", counterNames)));
            }
            return counterIDs;
        }

        private PerfCounterInfo[] GetPerfCounterInfo(ManagedObjectReference pmRef)
        {
            var properties = GetManagedObjectReferencePropertyCollection(pmRef, new[] { PERF_COUNTER });
            // Only the first returned property map is read. An absent property leads to null
            // below.
            var pmMap = properties.GetFirstItem();

            if (pmMap.ContainsKey(PERF_COUNTER))
            {
                return (PerfCounterInfo[])pmMap[PERF_COUNTER];
            }

            // Null makes GetPerfCounterIDs find no counters and throw.
            return null;
        }

        private PerfInterval[] GetHistoricalIntervalInfo(ManagedObjectReference pmRef)
        {
            var properties = GetManagedObjectReferencePropertyCollection(pmRef, new[] { HISTORICAL_INTERVAL });
            var pmMap = properties.GetFirstItem();

            if (pmMap.ContainsKey(HISTORICAL_INTERVAL))
            {
                return (PerfInterval[])pmMap[HISTORICAL_INTERVAL];
            }

            // Null leaves the interval list empty, so no metrics are queried.
            return null;
        }
    }
}
