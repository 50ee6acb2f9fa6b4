/*
 * Describes the Log Insight Agent as a service component, controlled through the Windows service
 * LogInsightAgentService.
 */
namespace EvteTo.RaldaVik.ComponentHelper
{
   public class LogInsightComponent : ThirdPartyServiceComponent
   {
      public LogInsightComponent()
      {
         this.Name = "Log Insight Agent";
         this.ComponentType = ComponentTypes.LogInsight;
      }

      public override string ServiceName => "LogInsightAgentService";
   }
}
