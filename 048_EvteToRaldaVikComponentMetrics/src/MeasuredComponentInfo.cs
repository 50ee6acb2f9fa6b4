/*
 * Extends a component description with its process id and two performance snapshots taken some
 * time apart. CPU share and private memory are derived from these snapshots, and both read 0 until
 * the snapshots they need exist.
 */
using System;
using EvteTo.RaldaVik.ComponentHelper;

namespace EvteTo.RaldaVik.Component.Metrics
{
   public sealed class MeasuredComponentInfo : ComponentInfo
   {
      internal MeasuredComponentInfo(ComponentInfo component)
         : base(component)
      {
      }

      private MeasuredComponentInfo()
         : base()
      {
      }

      public double CpuPercentage
      {
         get
         {
            if (this.SnapshotA == null || this.SnapshotB == null || this.SnapshotB.Timestamp - this.SnapshotA.Timestamp == 0)
            {
               return 0;
            }

            // Example: processor time rising by 5,000,000 over a timestamp gap of 10,000,000 on 4
            // processors gives 5e6 × 100 / 1e7 / 4 = 12.5 percent.
            return (this.SnapshotB.PercentProcessorTime - this.SnapshotA.PercentProcessorTime) * 100d / (this.SnapshotB.Timestamp - this.SnapshotA.Timestamp) / Environment.ProcessorCount;
         }
      }

      public long Memory
      {
         get
         {
            if (this.SnapshotB == null)
            {
               return 0;
            }

            return (long)this.SnapshotB.WorkingSetPrivate;
         }
      }

      internal int ProcessId { get; set; }

      internal PerformanceSnapshot SnapshotA { get; set; }

      internal PerformanceSnapshot SnapshotB { get; set; }
   }
}
