/*
 * Reads the integration switch once from the core model's global properties into a static flag,
 * which stays false until Initialize runs.
 */
namespace WellaNor.Repository.Runtime
{
    #region


    using WellaNor.Common.Entity;
    using WellaNor.Repository.Runtime.Common;
    using WellaNor.Repository.Runtime.CoreModel;

    using EvteTo.Cafe;

    #endregion

    internal static class EventBrokerConfig
    {
        private static CoreModelEntities coreModelContext;

        public static bool EnableIntegration { get; private set; }

        public static void Initialize()
        {
            string connectionString = ConnectionFactory.GetAdoConnectionString();
            coreModelContext = new CoreModelEntities(
                ConnectionFactory.GetEntityFrameworkConnectionString(
                    "CoreModel.CoreModelEntities", connectionString));
            bool disableIntegration = true;
            // Integration is on only when the stored value parses as a boolean and is false:
            // "False" enables it, while "True" or any text that isn't a boolean leaves it off.
            EnableIntegration = bool.TryParse(
                GlobalPropertyHelper.GetGlobalPropertyItemValue(coreModelContext, "Extensibility.DisableIntegration", false), out disableIntegration) && !disableIntegration;

        }
    }
}
