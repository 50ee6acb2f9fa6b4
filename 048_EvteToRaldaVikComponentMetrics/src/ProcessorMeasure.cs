/*
 * Read-only whole-number CPU usage percentage, created only within this assembly.
 */
namespace EvteTo.RaldaVik.Component.Metrics
{
   public class ProcessorMeasure
   {
      internal ProcessorMeasure(int cpuUsage)
      {
         this.UsagePercent = cpuUsage;
      }

      public int UsagePercent { get; private set; }
   }
}
