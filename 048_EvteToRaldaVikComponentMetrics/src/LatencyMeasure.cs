/*
 * Result of one latency probe: component type and host are fixed at creation, while Status and the
 * ping round-trip time are set later within this assembly.
 */
namespace EvteTo.RaldaVik.Component.Metrics
{
   public class LatencyMeasure
   {
      internal LatencyMeasure(string componentType, string host)
      {
         this.ComponentType = componentType;
         this.Host = host;
      }

      public string ComponentType { get; private set; }

      public string Host { get; private set; }

      public string Status { get; internal set; }

      public long Ping { get; internal set; }
   }
}
