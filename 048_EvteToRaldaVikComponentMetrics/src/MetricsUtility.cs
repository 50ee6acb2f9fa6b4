/*
 * Collects runtime metrics for installed components and for the host machine. Component metrics
 * run as a pipeline over one materialised list: validate, wrap, map each component type to a
 * process id, take a WMI sample, wait one second and sample again, so CPU share comes from the
 * difference. Separate helpers read drives, physical memory and total processor load, and ping the
 * database host named in a component's configuration. Sampling and ping failures become null
 * snapshots, status text or log entries rather than exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

using WellaNor.Common.Tracking;

using EvteTo.RaldaVik.ComponentHelper;
using EvteTo.RaldaVik.Installation.Common;
using EvteTo.RaldaVik.Utilities;

using Microsoft.VisualBasic.Devices;

namespace EvteTo.RaldaVik.Component.Metrics
{
   public static class MetricsUtility
   {
      public const string CimV2Namespace = @"root\CIMV2";
      /// <summary>
      /// The process id fills the WHERE clause; the selected columns must match the field-name
      /// constants below, which are used to read the returned row.
      /// </summary>
      public const string SelectProcessPerformanceDataQuery =
         @"SELECT PercentProcessorTime, WorkingSetPrivate, Timestamp_Sys100NS FROM Win32_PerfRawData_PerfProc_Process WHERE IDProcess = {0}";
      public const string PercentProcessorTimeField = "PercentProcessorTime";
      public const string WorkingSetPrivateField = "WorkingSetPrivate";
      public const string TimestampSys100NSField = "Timestamp_Sys100NS";

      public const string CpuCounterCategory = "Processor";
      public const string CpuCounterName = "% Processor Time";
      public const string CpuCounterInstance = "_Total";

      public static ICollection<MeasuredComponentInfo> CalculateComponentMetrics(this IEnumerable<ComponentInfo> components)
      {
         // ToList makes later steps mutate the same wrapper objects and forces Validate to run
         // here, so null input throws from this call. Process ids must exist before the first
         // snapshot, and the wait gives the counter differences their window; components without a
         // process keep null snapshots and report 0.
         return
            components
               .Validate()
               .Select(c => new MeasuredComponentInfo(c))
               .ToList()
               .ResolveProcess()
               .SnapshotPerformance((p, s) => p.SnapshotA = s)
               .AccumulateData(TimeSpan.FromMilliseconds(1000))
               .SnapshotPerformance((p, s) => p.SnapshotB = s);
      }

      public static ICollection<DriveMeasure> CalculateMachineDrivesMeasure()
      {
         // Only fixed or network drives that report ready are kept, since reading the sizes of a
         // drive that is not ready throws; TotalFreeSpace ignores per-user quotas.
         return DriveInfo
            .GetDrives()
            .Where(info => (info.DriveType == DriveType.Fixed || info.DriveType == DriveType.Network) && info.IsReady)
            .Select(info => new DriveMeasure(info.Name, info.TotalSize, info.TotalFreeSpace))
            .ToList();
      }

      public static MemoryMeasure CalculateMachineMemoryMeasure()
      {
         var computer = new ComputerInfo();

         MemoryMeasure memory = new MemoryMeasure((long)computer.TotalPhysicalMemory, (long)computer.AvailablePhysicalMemory);

         return memory;
      }

      public static ProcessorMeasure CalculateMachineProcessorMeasure(int samplePeriodMilliseconds)
      {
         ProcessorMeasure processor = null;

         using (var performanceCounter = new System.Diagnostics.PerformanceCounter())
         {
            performanceCounter.CategoryName = CpuCounterCategory;
            performanceCounter.CounterName = CpuCounterName;
            performanceCounter.InstanceName = CpuCounterInstance;

            // The first read of this rate counter only sets a baseline; the second read after the
            // sleep gives the average load over the sample period.
            performanceCounter.NextValue();

            Thread.Sleep(samplePeriodMilliseconds);

            dynamic usage = performanceCounter.NextValue();

            // Rounded to the nearest integer, e.g. 37.6 becomes 38.
            processor = new ProcessorMeasure((int)Math.Round(usage));
         }

         return processor;
      }

      [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
      public static IList<LatencyMeasure> CalculateLatencyMeasure(IEnumerable<ComponentInfo> installedComponents)
      {
         // The parameters installComponents does not contain the database as it is not an RaldaVik component. Therefore, we need to manually add the information about the database.
         IList<LatencyMeasure> latencyMeasures = new List<LatencyMeasure>();

         // Only the first manager-service or website component is used, as their configuration
         // names the database; with neither present, the returned list is empty.
         var databaseContainer = installedComponents.Where(ci => ci.ComponentType == ComponentTypes.ManagerService || ci.ComponentType == ComponentTypes.Website).FirstOrDefault();

         if (databaseContainer != null)
         {
            // Failures, including reading the data source from configuration, are logged with the
            // component type and leave the list empty.
            try
            {
               latencyMeasures.Add(CalculateDatabaseLatencyMeasure(databaseContainer.ComponentType));
            }
            catch (Exception ex)
            {
               Logs.WriteErrorFormatted(Messages.FailedToCalculateLatencyMeasure, databaseContainer.ComponentType, ex);
            }
         }

         return latencyMeasures;
      }

      [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
      private static LatencyMeasure CalculateDatabaseLatencyMeasure(ComponentTypes componentType)
      {
         // The host is read before the try below, so a configuration failure reaches the caller's
         // catch rather than becoming a status.
         var dbaseLatencyMeasure = new LatencyMeasure(ComponentTypes.DatabaseServer.ToString(), GetDataSourceFromConfiguration(componentType));

         try
         {
            using (Ping ping = new Ping())
            {
               // Waits up to 2000 ms; a timeout or unreachable host comes back as a reply status
               // rather than an exception.
               PingReply reply = ping.Send(dbaseLatencyMeasure.Host, 2000);

               dbaseLatencyMeasure.Ping = reply.RoundtripTime;
               dbaseLatencyMeasure.Status = reply.Status.ToString();
            }
         }
         catch (Exception ex)
         {
            // Get the root cause of the exception.
            for (; ex.InnerException != null; ex = ex.InnerException)
            {
               ;
            }

            // Assign the error (usually network error).
            dbaseLatencyMeasure.Status = ex.Message;
         }

         // If Send threw, Ping keeps its default 0 and Status carries the innermost exception's
         // message instead of a reply status name.
         return dbaseLatencyMeasure;
      }

      private static string GetDataSourceFromConfiguration(ComponentTypes componentType)
      {
         // Only website and manager-service components have a configuration path here; other types
         // throw NotSupportedException, which the caller's filter avoids.
         switch (componentType)
         {
            case ComponentTypes.Website:
               return CommonUtilityHelper.GetDataSourceFromConfiguration(CommonUtilityHelper.ExtractModelManagerWebConfigPathFromRegistry());

            case ComponentTypes.ManagerService:
               return CommonUtilityHelper.GetDataSourceFromConfiguration(CommonUtilityHelper.ExtractManagerServiceConfigPathFromRegistry());

            default:
               throw new NotSupportedException(Messages.ComponentTypeNotSupported.FormatString(componentType.ToString()));
         }
      }

      /// <summary>
      /// Runs lazily as an iterator, so checks fire only when enumerated. A null sequence or
      /// element throws; a blank name only logs a warning and the component still passes on, to be
      /// skipped by ResolveProcess.
      /// </summary>
      private static IEnumerable<ComponentInfo> Validate(this IEnumerable<ComponentInfo> components)
      {
         if (components == null)
         {
            throw new ArgumentNullException("components");
         }

         foreach (var component in components)
         {
            if (component == null)
            {
               throw new ArgumentNullException("component");
            }

            if (string.IsNullOrWhiteSpace(component.Name))
            {
               Logs.WriteWarningFormatted(Messages.ComponentNameMissing, component.ComponentType);
            }

            yield return component;
         }
      }

      private static ICollection<MeasuredComponentInfo> ResolveProcess(this ICollection<MeasuredComponentInfo> components)
      {
         // Blank-named components are skipped and unlisted types are left alone; both keep
         // ProcessId 0, which SnapshotPerformance treats as having no process.
         foreach (MeasuredComponentInfo component in components.Where(c => !string.IsNullOrWhiteSpace(c.Name)))
         {
            switch (component.ComponentType)
            {
               case ComponentTypes.DemOrchestrator:
                  // DEM service names come from a shared template filled with the role and the
                  // component name.
                  component.ProcessId = WindowsServiceHelper.GetServiceProcessId(CommandConstants.DemServiceNameTemplate.FormatString(CommandConstants.DemRoleOrchestrator, component.Name));
                  break;

               case ComponentTypes.DemWorker:
                  component.ProcessId = WindowsServiceHelper.GetServiceProcessId(CommandConstants.DemServiceNameTemplate.FormatString(CommandConstants.DemRoleWorker, component.Name));
                  break;

               case ComponentTypes.ManagementAgent:
                  // The management agent and manager service use fixed service names, independent
                  // of the component name.
                  component.ProcessId = WindowsServiceHelper.GetServiceProcessId("EvteTo vCloud Automation Center Management Agent");
                  break;

               case ComponentTypes.ManagerService:
                  component.ProcessId = WindowsServiceHelper.GetServiceProcessId("EvteTo vCloud Automation Center Service");
                  break;

               case ComponentTypes.Website:
                  // Web components resolve to the first worker process of an application pool,
                  // found by component name plus a fixed per-type string.
                  component.ProcessId = InternetInformationServiceHelper.GetAppPoolFirstWorkerProcessId(component.Name, "vcac");
                  break;

               case ComponentTypes.WAPI:
                  component.ProcessId = InternetInformationServiceHelper.GetAppPoolFirstWorkerProcessId(component.Name, "WAPI");
                  break;

               case ComponentTypes.ModelManagerWeb:
                  component.ProcessId = InternetInformationServiceHelper.GetAppPoolFirstWorkerProcessId(component.Name, "Repository");
                  break;

               case ComponentTypes.Proxy:
               case ComponentTypes.HyperVAgent:
               case ComponentTypes.VCloud:
               case ComponentTypes.VCac:
               case ComponentTypes.XenAgent:
               case ComponentTypes.vSphereAgent:
               case ComponentTypes.Physical:
               case ComponentTypes.AllAgents:
                  // All agent types share one service-name template filled with the component
                  // name.
                  component.ProcessId = WindowsServiceHelper.GetServiceProcessId(CommandConstants.AgentServiceNameTemplate.FormatString(component.Name));
                  break;
            }
         }

         return components;
      }

      private static ICollection<MeasuredComponentInfo> SnapshotPerformance(this ICollection<MeasuredComponentInfo> components, Action<MeasuredComponentInfo, PerformanceSnapshot> assignSnapshot)
      {
         // Only components with a positive process id are sampled; the callback picks SnapshotA or
         // SnapshotB, and a failed query assigns null.
         foreach (MeasuredComponentInfo component in components.Where(c => c.ProcessId > 0))
         {
            PerformanceSnapshot data = GetProcessPerformanceData(component.ProcessId);

            assignSnapshot(component, data);
         }

         return components;
      }

      private static ICollection<MeasuredComponentInfo> AccumulateData(this ICollection<MeasuredComponentInfo> components, TimeSpan interval)
      {
         // Task.Run unwraps the delay task, so the continuation runs after the interval and Result
         // blocks the caller that long before returning the same list.
         return Task
            .Run(() => Task.Delay(interval))
            .ContinueWith(t => components).Result;
      }

      [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
      private static PerformanceSnapshot GetProcessPerformanceData(int processId)
      {
         // Any failure in building, running or reading the query is swallowed; it and a query
         // returning no row both yield null.
         try
         {
            var query = SelectProcessPerformanceDataQuery.FormatString(processId);

            using (var selector = new ManagementObjectSearcher(CimV2Namespace, query))
            {
               foreach (ManagementObject instance in selector.Get())
               {
                  // Only the first returned row is read.
                  var snapshot = new PerformanceSnapshot
                  {
                     PercentProcessorTime = (ulong)(instance[PercentProcessorTimeField]),
                     WorkingSetPrivate = (ulong)(instance[WorkingSetPrivateField]),
                     Timestamp = (ulong)(instance[TimestampSys100NSField])
                  };

                  return snapshot;
               }
            }
         }
         catch
         {
         }

         return null;
      }
   }
}
