/*
 * Describes the Log Insight Agent Updater as a service component, controlled through the Windows
 * service LogInsightAgentUpdaterService.
 */
namespace EvteTo.RaldaVik.ComponentHelper
{
   public class LogInsightUpdaterComponent : ThirdPartyServiceComponent
   {
      public LogInsightUpdaterComponent()
      {
         this.Name = "Log Insight Agent Updater";
         this.ComponentType = ComponentTypes.LogInsightUpdater;
      }

      public override string ServiceName => "LogInsightAgentUpdaterService";
   }
}
