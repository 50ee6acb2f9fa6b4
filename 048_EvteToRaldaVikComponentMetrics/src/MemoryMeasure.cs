/*
 * Read-only pair of total and free physical memory, created only within this assembly and stored
 * exactly as passed.
 */
namespace EvteTo.RaldaVik.Component.Metrics
{
   public class MemoryMeasure
   {
      internal MemoryMeasure(long totalMemory, long freeMemory)
      {
         this.TotalMemory = totalMemory;
         this.FreeMemory = freeMemory;
      }

      public long TotalMemory { get; private set; }

      public long FreeMemory { get; private set; }
   }
}
