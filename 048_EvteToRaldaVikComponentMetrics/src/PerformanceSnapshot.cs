/*
 * Raw processor-time, private working set and timestamp values from one WMI process query.
 */
namespace EvteTo.RaldaVik.Component.Metrics
{
   internal sealed class PerformanceSnapshot
   {
      public ulong PercentProcessorTime { get; set; }

      public ulong WorkingSetPrivate { get; set; }

      public ulong Timestamp { get; set; }
   }
}
